namespace TcpServerLib
{
	/// <summary>
	/// Raised by a session when its client connection is opened or closed
	/// </summary>
	public delegate void SessionIDDelegate(string sessionID);
}
