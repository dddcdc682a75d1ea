using System;
using System.Collections.Generic;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// A named group of an address book's contacts (their ids).
	/// </summary>
	public class ContactGroup
	{
		public string id = Guid.NewGuid().ToString("N");
		public string name = "";
		public List<string> contactIds = new List<string>();

		public ContactGroup() { }

		public ContactGroup(string name)
		{
			this.name = name;
		}

		public string ID { get { return id; } }
		public string Name { get { return name; } }
		public string[] ContactIDs { get { return contactIds.ToArray(); } }

		public void RewriteUniqueContactGroupID(string newId)
		{
			id = newId;
		}

		public void RewriteContactIDs(string[] ids)
		{
			contactIds = new List<string>(ids ?? new string[0]);
		}
	}
}
