using System;
using System.Collections.Generic;

namespace EvbeDex.DNS
{
	/// <summary>
	/// Finds the mail exchangers of a domain, lowest preference first, with their addresses.
	/// </summary>
	public class MXLookup
	{
		public static DnsLookupOption dnsLookupType = DnsLookupOption.byPassHostFile;

		/// <summary>
		/// The domain's MX hosts sorted by preference; without MX records (unless mxOnly) the domain itself
		/// stands as its one exchanger. Hosts that resolve to no address are left out.
		/// </summary>
		public static MXRecord[] Lookup(string domain)
		{
			List<MXRecord> list = new List<MXRecord>();
			List<DnsAnswer> answers = DnsManager.Query(domain, DnsManager.TypeMX);
			answers.Sort(delegate(DnsAnswer a, DnsAnswer b) { return a.Preference.CompareTo(b.Preference); });
			foreach (DnsAnswer a in answers)
			{
				MXRecord r = new MXRecord();
				r.Host = a.Data;
				r.Preference = a.Preference;
				r.IPs = Resolve(a.Data);
				if (r.IPs.Length > 0)
					list.Add(r);
			}
			if (answers.Count == 0 && dnsLookupType != DnsLookupOption.mxOnly)
			{
				MXRecord r = new MXRecord();
				r.Host = domain;
				r.IPs = Resolve(domain);
				if (r.IPs.Length > 0)
					list.Add(r);
			}
			return list.ToArray();
		}

		private static string[] Resolve(string host)
		{
			if (dnsLookupType == DnsLookupOption.normal)
			{
				string fromHosts = DnsManager.HostsFileLookup(host);
				if (fromHosts != null)
					return new string[] { fromHosts };
			}
			try
			{
				return ALookup.Lookup(host);
			}
			catch
			{
				return new string[0];
			}
		}
	}
}
