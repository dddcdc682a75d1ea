namespace TcpServerLib
{
	/// <summary>
	/// Raised by an SMTP session when a connection is blocked or allowed by a spam check
	/// </summary>
	public delegate void SpamBlockHandler(string sessionID);
}
