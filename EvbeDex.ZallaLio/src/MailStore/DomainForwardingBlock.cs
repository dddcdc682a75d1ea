using System;
using System.Collections;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// Domains whose mail is handed to one target host, with or without greylisting.
	/// </summary>
	public class DomainForwardingBlock
	{
		public int id;
		public string targetAddress = "";
		public bool bypassGreylist;

		/// <summary>
		/// The block's domains, lowercased, as keys.
		/// </summary>
		public Hashtable domainsHT = new Hashtable();

		public DomainForwardingBlock(int id, string targetAddress, ICollection domains, bool bypassGreylist)
		{
			this.id = id;
			this.targetAddress = targetAddress;
			this.bypassGreylist = bypassGreylist;
			SetDomains(domains);
		}

		public void SetDomains(ICollection domains)
		{
			Hashtable table = new Hashtable();
			if (domains != null)
				foreach (string domain in domains)
					if (domain != null && domain.Trim().Length > 0)
						table[domain.Trim().ToLowerInvariant()] = true;
			domainsHT = table;
		}

		public bool Contains(string domain)
		{
			return domain != null && domainsHT.ContainsKey(domain.Trim().ToLowerInvariant());
		}
	}
}
