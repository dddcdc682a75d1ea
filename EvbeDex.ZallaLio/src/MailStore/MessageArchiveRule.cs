using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// Archiving of a domain's incoming and/or outgoing mail into a folder.
	/// </summary>
	[Serializable]
	public class MessageArchiveRule : IComparable
	{
		public string domain = "";
		public string archivePath = "";
		public bool incoming = false;
		public bool outgoing = false;

		public int CompareTo(object obj)
		{
			return this.domain.CompareTo(((MessageArchiveRule)obj).domain);
		}

		/// <summary>
		/// Rules are looked up by domain name without regard to case.
		/// </summary>
		public static string GetHashKey(string domain)
		{
			return (domain ?? "").Trim().ToUpperInvariant();
		}
	}
}
