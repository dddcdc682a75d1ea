namespace TcpServerLib
{
	/// <summary>
	/// Raised by a session when its client has logged in
	/// </summary>
	public delegate void ClientConnectionLoginDelegate(string sessionID, string userName, string clientIP);
}
