using System.Collections.Generic;
using EvbeDex.ZallaLio.MailStore;

namespace TcpServerLib.LDAP.ZallaLio
{
	/// <summary>
	/// What the LDAP server reads from the mail store: user logins, domains, and the address book of
	/// a domain (its users)
	/// </summary>
	internal class DataProvider
	{
		private DataProvider()
		{
		}

		public static bool AuthenticateUser(string emailAddress, string password)
		{
			return Mailman.Get().Login(emailAddress, password);
		}

		/// <summary>
		/// The domain, or null when there is none of that name
		/// </summary>
		public static Domain GetDomain(string domainName)
		{
			Domain domain;
			if (Mailman.Get().GetDomain(domainName, out domain))
				return domain;
			return null;
		}

		/// <summary>
		/// One entry per user of the bound user's domain, with the DN cn=address,dc=domain
		/// </summary>
		public static DirectoryEntry[] GetEntries(string emailAddress)
		{
			List<DirectoryEntry> entries = new List<DirectoryEntry>();
			int at = emailAddress.IndexOf('@');
			Domain domain = GetDomain(emailAddress.Substring(at + 1));
			if (domain == null)
				return entries.ToArray();
			foreach (User user in domain.UsersArr)
			{
				string address = user.UserName + "@" + domain.name;
				DirectoryEntry entry = new DirectoryEntry("cn=" + address + ",dc=" + domain.name);
				entry.Set("objectclass", "person");
				string name = user.fullName.Length > 0 ? user.fullName : user.UserName;
				entry.Set("cn", name);
				entry.Set("displayname", name);
				entry.Set("mail", address);
				entries.Add(entry);
			}
			return entries.ToArray();
		}
	}
}
