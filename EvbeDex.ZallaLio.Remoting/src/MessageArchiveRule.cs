/*
 * Maps a domain to an archive path with incoming and outgoing switches.
 */
using System;
using EvbeDex.Common;

namespace EvbeDex.ZallaLio.Remoting
{
	[Serializable()]
	public class MessageArchiveRule : IComparable
	{
		public string domain = "";

		public string archivePath = "";

		public bool incoming = false;

		public bool outgoing = false;

		public int CompareTo(object obj)
		{
			// Sorts by domain using culture-sensitive string comparison; obj must be a
			// MessageArchiveRule or the cast throws.
			return this.domain.CompareTo( ((MessageArchiveRule)obj).domain);
		} // end method
	} // end MessageArchiveRule

} // end namespace Remoting
