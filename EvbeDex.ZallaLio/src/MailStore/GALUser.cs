using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// One entry of a domain's global address list.
	/// </summary>
	public class GALUser
	{
		public string FullName = "";
		public string DisplayAs = "";
		public string email = "";
		public string guid = "";
		public bool HideFromLdap;
	}
}
