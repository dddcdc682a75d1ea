using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// An LDAP login (name and password) that may search the address books of its domains.
	/// </summary>
	public class LdapGroup
	{
		public string UniqueID;
		public string Name;
		public string Password;
		public Domain[] Domains;
		public string Comment;

		/// <summary>
		/// A null id gets a new one.
		/// </summary>
		public LdapGroup(string uniqueID, string name, string password, Domain[] domains, string comment)
		{
			UniqueID = string.IsNullOrEmpty(uniqueID) ? Guid.NewGuid().ToString("N") : uniqueID;
			Name = name ?? "";
			Password = password ?? "";
			Domains = domains ?? new Domain[0];
			Comment = comment ?? "";
		}
	}
}
