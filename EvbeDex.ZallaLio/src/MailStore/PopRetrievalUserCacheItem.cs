using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// A user with the number of POP retrieval accounts the user has.
	/// </summary>
	public class PopRetrievalUserCacheItem
	{
		public string userName;
		public string domainName;
		public int count;

		public PopRetrievalUserCacheItem(string userName, string domainName, int count)
		{
			this.userName = userName;
			this.domainName = domainName;
			this.count = count;
		}
	}
}
