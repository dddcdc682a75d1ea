using System;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// An LDAP group: its name, password, comment and the domains it may read.
	/// </summary>
	[Serializable]
	public class LDAP_Group
	{
		public string ID;
		public string Name;
		public string Password;
		public string[] Domains;
		public string Comment;

		public LDAP_Group(string id, string name, string password, string[] domains, string comment)
		{
			ID = id;
			Name = name;
			Password = password;
			Domains = domains;
			Comment = comment;
		}
	}
}
