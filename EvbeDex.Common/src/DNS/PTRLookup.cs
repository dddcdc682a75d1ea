using System;
using System.Collections.Generic;
using System.Net;

namespace EvbeDex.DNS
{
	/// <summary>
	/// Reverse (PTR) lookups of IPv4 addresses.
	/// </summary>
	public class PTRLookup
	{
		private static string ReverseName(string ip)
		{
			string[] parts = ip.Trim().Split('.');
			if (parts.Length != 4)
				throw new ArgumentException("Not an IPv4 address: " + ip);
			return string.Format("{0}.{1}.{2}.{3}.in-addr.arpa", parts[3], parts[2], parts[1], parts[0]);
		}

		/// <summary>
		/// The host name the address points back to; throws when it has none.
		/// </summary>
		public static string HostByAddress(string ip)
		{
			List<DnsAnswer> answers = DnsManager.Query(ReverseName(ip), DnsManager.TypePTR);
			if (answers.Count == 0)
				throw new Exception("No PTR record for " + ip);
			return answers[0].Data;
		}

		/// <summary>
		/// The host name the address points back to, or the address itself when it has none.
		/// </summary>
		public static string ReverseLookup(string ip)
		{
			List<DnsAnswer> answers = DnsManager.Query(ReverseName(ip), DnsManager.TypePTR);
			return answers.Count > 0 ? answers[0].Data : ip;
		}
	}
}
