namespace TcpServerLib
{
	/// <summary>
	/// Raised by a session for each command read from the client or response sent to it
	/// </summary>
	public delegate void ClientCommandDelegate(string sessionID, string text);
}
