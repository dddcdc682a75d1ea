namespace TcpServerLib.IMAP
{
	/// <summary>
	/// The state of an IMAP connection (RFC 3501, 3)
	/// </summary>
	public enum ServerStateType
	{
		NonAuthenticated,
		Authenticated,
		Selected,
		Logout
	}
}
