using System;

namespace EvbeDex.DNS
{
	/// <summary>
	/// Finds a domain's SPF policy among its TXT records.
	/// </summary>
	public class SPFLookup
	{
		/// <summary>
		/// The first TXT record starting with "v=spf1", or "" when the domain publishes none.
		/// </summary>
		public static string Lookup(string domain)
		{
			foreach (string txt in TXTLookup.Lookup(domain))
			{
				string t = txt.Trim();
				if (t.Equals("v=spf1", StringComparison.OrdinalIgnoreCase) || t.StartsWith("v=spf1 ", StringComparison.OrdinalIgnoreCase))
					return t;
			}
			return "";
		}
	}
}
