using System.Collections.Generic;

namespace EvbeDex.DNS
{
	/// <summary>
	/// TXT record lookups.
	/// </summary>
	public class TXTLookup
	{
		/// <summary>
		/// The text of every TXT record of the name (the strings of one record joined).
		/// </summary>
		public static string[] Lookup(string name)
		{
			List<string> list = new List<string>();
			foreach (DnsAnswer a in DnsManager.Query(name, DnsManager.TypeTXT))
				list.Add(a.Data);
			return list.ToArray();
		}
	}
}
