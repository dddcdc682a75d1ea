namespace TcpServerLib
{
	/// <summary>
	/// Raised when a message is refused because its user is over the mailbox size limit
	/// </summary>
	public delegate void UserSizeLimitExceededDelegate(string userName);
}
