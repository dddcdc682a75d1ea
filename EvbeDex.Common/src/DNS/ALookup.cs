using System;
using System.Collections.Generic;
using System.Net;

namespace EvbeDex.DNS
{
	/// <summary>
	/// Address (A record) lookups.
	/// </summary>
	public class ALookup
	{
		/// <summary>
		/// Every IPv4 address of the host; an address given as the host is returned as it is.
		/// </summary>
		public static string[] Lookup(string host)
		{
			IPAddress ip;
			if (IPAddress.TryParse(host, out ip))
				return new string[] { host };
			List<string> list = new List<string>();
			foreach (DnsAnswer a in DnsManager.Query(host, DnsManager.TypeA))
				list.Add(a.Data);
			return list.ToArray();
		}

		/// <summary>
		/// The first address of the host (the hosts file first, then DNS), or "" when it has none or the lookup fails.
		/// </summary>
		public static string LookupSingle(string host)
		{
			try
			{
				IPAddress ip;
				if (IPAddress.TryParse(host, out ip))
					return host;
				string fromHosts = DnsManager.HostsFileLookup(host);
				if (fromHosts != null)
					return fromHosts;
				string[] all = Lookup(host);
				return all.Length > 0 ? all[0] : "";
			}
			catch
			{
				return "";
			}
		}
	}
}
