using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// One record of a mailbox index as FolderInfo reads it. Records sort by uid.
	/// </summary>
	[Serializable]
	public class MailMessageInfo : IComparable
	{
		public uint uid;
		public int size;
		public DateTime internalDate;
		public MessageFlags flags = new MessageFlags();

		public int CompareTo(object obj)
		{
			return uid.CompareTo(((MailMessageInfo)obj).uid);
		}
	}
}
