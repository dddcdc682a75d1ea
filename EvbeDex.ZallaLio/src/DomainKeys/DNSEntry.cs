using System;
using EvbeDex.DNS;

namespace EvbeDex.ZallaLio.DomainKeys
{
	/// <summary>
	/// A DomainKeys TXT record read from DNS: a selector's key record (k=, p=, t=) or a domain's
	/// signing policy record (o=, t=, r=).
	/// </summary>
	public class DNSEntry
	{
		public string public_key_data = "";
		public string key_type = "rsa";
		public bool testing_mode = false;
		public string reporting_email_address = "";

		/// <summary>
		/// '~' signs some mail, '-' signs all mail.
		/// </summary>
		public char outbound_signing_policy = '~';

		public bool buildFromDns(string domain)
		{
			return buildFromDns(domain, true);
		}

		/// <summary>
		/// Reads the TXT record of domain. A key record without key data (revoked) or a missing
		/// record returns false.
		/// </summary>
		public bool buildFromDns(string domain, bool isKeyRecord)
		{
			string[] records = TXTLookup.Lookup(domain);
			if (records == null || records.Length == 0)
			{
				Logger.LogEvent(Logger.DomainKeysLogFile, "No DomainKeys record found for " + domain);
				return false;
			}

			foreach (string tag in records[0].Split(';'))
			{
				string s = tag.Trim();
				int eq = s.IndexOf('=');
				if (eq < 1)
					continue;
				string value = s.Substring(eq + 1).Trim();
				switch (s.Substring(0, eq).Trim())
				{
					case "p":
						public_key_data = value;
						break;
					case "k":
						key_type = value;
						break;
					case "t":
						testing_mode = value == "y";
						break;
					case "r":
						reporting_email_address = value;
						break;
					case "o":
						if (value.Length > 0)
							outbound_signing_policy = value[0];
						break;
				}
			}

			if (isKeyRecord && public_key_data.Length == 0)
				return false;
			return true;
		}
	}
}
