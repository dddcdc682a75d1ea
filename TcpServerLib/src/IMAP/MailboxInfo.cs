namespace TcpServerLib.IMAP
{
	/// <summary>
	/// What SELECT and EXAMINE report of the mailbox they open
	/// </summary>
	public class MailboxInfo
	{
		public int numExists;
		public int numRecent;
		public int firstUnseen;
		public string uidValidityStr = "";
		public string flagsStr = "";
		public string permanentFlagsStr = "";
	}
}
