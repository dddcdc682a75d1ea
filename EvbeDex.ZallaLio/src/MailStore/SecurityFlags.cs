using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// A user's rights and how the user authenticates.
	/// </summary>
	[Serializable]
	public class SecurityFlags
	{
		public bool isSystemAdmin;
		public bool isDomainAdmin;
		public string AuthenticatingWindowsDomain = "";
		public AuthenticationType AuthType = AuthenticationType.SMTPAuth;

		public SecurityFlags() { }

		public SecurityFlags(bool isSystemAdmin, bool isDomainAdmin)
		{
			this.isSystemAdmin = isSystemAdmin;
			this.isDomainAdmin = isDomainAdmin;
		}
	}
}
