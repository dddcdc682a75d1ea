using System;

namespace EvbeDex.DNS
{
	/// <summary>
	/// One resource record from a DNS answer section.
	/// </summary>
	public class DnsAnswer
	{
		public string Name = "";
		public int Type;
		public int Ttl;
		/// <summary>
		/// The record's data as text: an address (A), a host name (MX, PTR, CNAME) or the joined strings (TXT).
		/// </summary>
		public string Data = "";
		/// <summary>
		/// The MX preference.
		/// </summary>
		public int Preference;
	}
}
