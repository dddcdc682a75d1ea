using System;
using System.Net;

namespace EvbeDex.ZallaLio.MailStore.Spam1
{
	/// <summary>
	/// A host lookup result kept by AsyncSpamChecker, with when it was first made and how often it was used.
	/// </summary>
	public class CachedLookup
	{
		public string lookupItem = "";
		public IPHostEntry result;
		public int hits;
		public DateTime firstHit;
	}
}
