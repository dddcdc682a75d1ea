using System;

namespace EvbeDex.DNS
{
	/// <summary>
	/// A mail exchanger of a domain with the addresses it resolves to.
	/// </summary>
	[Serializable]
	public class MXRecord
	{
		public string Host = "";
		public int Preference;
		public string[] IPs = new string[0];

		/// <summary>
		/// The first address, or "".
		/// </summary>
		public string IP
		{
			get { return IPs.Length > 0 ? IPs[0] : ""; }
		}
	}
}
