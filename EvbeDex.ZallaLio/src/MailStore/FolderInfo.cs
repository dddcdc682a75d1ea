using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// A mailbox index read without opening the mailbox: its header values and its records.
	/// </summary>
	[Serializable]
	public class FolderInfo
	{
		public uint uidValidityValue;
		public uint lastUid;
		public bool noSelect;
		public long size;
		public MailMessageInfo[] messages = new MailMessageInfo[0];
	}
}
