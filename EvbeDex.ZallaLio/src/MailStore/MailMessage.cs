using System;
using System.Collections.Generic;

using EvbeDex.ZallaLio.GroupFileAccess;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// A message of a mailbox: its uid, date, size and flags, and through MimeReader its content
	/// in the group file of its date. Messages sort by uid.
	/// </summary>
	public class MailMessage : MimeReader, IComparable
	{
		private DateTime internalDate;
		private MessageFlags flags;
		private bool hasChanged = true;

		public MailMessage(GroupFile groupFile, uint uid, DateTime internalDate, int size, MessageFlags flags)
			: base(groupFile, uid, size)
		{
			this.internalDate = internalDate;
			this.flags = flags == null ? new MessageFlags() : flags;
		}

		public uint Uid
		{
			get { return uid; }
		}

		public DateTime InternalDate
		{
			get { return internalDate; }
		}

		public MessageFlags Flags
		{
			get { return flags; }
		}

		/// <summary>
		/// True until the mailbox index has been written with this message's record.
		/// </summary>
		public bool HasChanged
		{
			get { return hasChanged; }
			set { hasChanged = value; }
		}

		/// <summary>
		/// The key of the mailbox's uid table.
		/// </summary>
		public uint GetHashKey()
		{
			return uid;
		}

		/// <summary>
		/// Points the message at its group file after the file was rewritten.
		/// </summary>
		public void SetGroupFile(GroupFile groupFile)
		{
			this.groupFile = groupFile;
			FreeMemory();
		}

		public int CompareTo(object obj)
		{
			return uid.CompareTo(((MailMessage)obj).uid);
		}

		/// <summary>
		/// The addresses of an address header value, each as "local@domain".
		/// </summary>
		public static string[] GetRecipients(string addressLine)
		{
			List<string> recipients = new List<string>();
			foreach (RFC2822Address address in new RFC2822AddressLine(addressLine).Addresses)
			{
				if (address.domain == "NIL")
					recipients.Add(address.localPart);
				else
					recipients.Add(address.localPart + "@" + address.domain);
			}
			return recipients.ToArray();
		}
	}
}
