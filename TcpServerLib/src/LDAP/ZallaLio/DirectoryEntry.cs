using System.Collections;

namespace TcpServerLib.LDAP.ZallaLio
{
	/// <summary>
	/// One entry of the address book the LDAP server searches: its DN and its attribute values by
	/// lower case attribute name
	/// </summary>
	internal class DirectoryEntry
	{
		private string _dn;
		private Hashtable _attributes = new Hashtable();

		public DirectoryEntry(string dn)
		{
			_dn = dn;
		}

		public string DN
		{
			get { return _dn; }
		}

		public void Set(string attribute, string value)
		{
			_attributes[attribute.ToLowerInvariant()] = value;
		}

		/// <summary>
		/// The value of the attribute, or null; cn, sn and displayname answer to their long names too
		/// </summary>
		public string Get(string attribute)
		{
			string name = attribute.ToLowerInvariant();
			switch (name)
			{
				case "commonname": name = "cn"; break;
				case "surname": name = "sn"; break;
				case "display-name": name = "displayname"; break;
			}
			return _attributes[name] as string;
		}
	}
}
