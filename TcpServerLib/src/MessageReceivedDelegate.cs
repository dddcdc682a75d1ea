namespace TcpServerLib
{
	/// <summary>
	/// Raised by an SMTP session when a message has been received
	/// </summary>
	public delegate void MessageReceivedDelegate();
}
