using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// An entry of an IP access list: one address or a "low-high" range.
	/// </summary>
	[Serializable]
	public class IPAccess
	{
		public string ip = "";
		public string description = "";
		public IPAccessType type = IPAccessType.Allow;

		public IPAccess() { }

		public IPAccess(string ip, string description, IPAccessType type)
		{
			this.ip = ip;
			this.description = description;
			this.type = type;
		}

		/// <summary>
		/// True when the address is this entry's address or lies in its range.
		/// </summary>
		public bool Matches(string address)
		{
			if (ip == null || address == null)
				return false;
			string[] range = ip.Trim(' ', '-').Split('-');
			if (range.Length == 2)
				return new IPRange(range[0].Trim(), range[1].Trim()).CheckIP(address.Trim());
			return ip.Trim() == address.Trim();
		}
	}
}
