namespace TcpServerLib.IMAP
{
	/// <summary>
	/// The status an IMAP command completes with
	/// </summary>
	public enum CommandReplyType
	{
		OK,
		NO,
		BAD
	}
}
