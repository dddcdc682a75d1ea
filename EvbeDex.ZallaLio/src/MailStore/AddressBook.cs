using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using EvbeDex.ZallaLio.MailStore.Sharing;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// A user's contacts, contact groups and the shares of the address book, kept in the user's
	/// addressBook.xml. Shares are stored as "G|id|permission" (group) or "U|id|permission" (user).
	/// </summary>
	public class AddressBook
	{
		public string emailAddress = "";
		public List<ContactInfo> contacts = new List<ContactInfo>();
		public List<ContactGroup> groups = new List<ContactGroup>();
		public List<string> shareList = new List<string>();

		public AddressBook() { }

		public AddressBook(string emailAddress)
		{
			this.emailAddress = emailAddress;
		}

		public void Add(ContactInfo contact)
		{
			lock (contacts)
				contacts.Add(contact);
		}

		public ContactInfo[] GetContacts()
		{
			lock (contacts)
				return contacts.ToArray();
		}

		/// <summary>
		/// The contact with the id (without regard to case), or null.
		/// </summary>
		public ContactInfo GetContact(string id)
		{
			lock (contacts)
				foreach (ContactInfo contact in contacts)
					if (string.Equals(contact.ID, id, StringComparison.OrdinalIgnoreCase))
						return contact;
			return null;
		}

		public void Delete(string id)
		{
			lock (contacts)
				contacts.RemoveAll(delegate(ContactInfo c) { return string.Equals(c.ID, id, StringComparison.OrdinalIgnoreCase); });
		}

		[XmlIgnore]
		public ContactGroup[] ContactGroups
		{
			get { lock (groups) return groups.ToArray(); }
		}

		[XmlIgnore]
		public Share[] Shares
		{
			get
			{
				List<Share> shares = new List<Share>();
				lock (shareList)
					foreach (string entry in shareList)
					{
						string[] parts = entry.Split(new char[] { '|' }, 3);
						if (parts.Length == 3)
							shares.Add(new Share(parts[1], parts[0] == "G", (SharingPermission)Enum.Parse(typeof(SharingPermission), parts[2])));
					}
				return shares.ToArray();
			}
		}

		/// <summary>
		/// Adds a share, replacing one with the same id.
		/// </summary>
		public void AddShare(Share share)
		{
			RemoveShare(share.ID);
			lock (shareList)
				shareList.Add((share.IsShareuserUserGroup ? "G|" : "U|") + share.ID + "|" + share.Permission);
		}

		public void RemoveShare(string id)
		{
			lock (shareList)
				shareList.RemoveAll(delegate(string entry) { string[] parts = entry.Split('|'); return parts.Length == 3 && string.Equals(parts[1], id, StringComparison.OrdinalIgnoreCase); });
		}
	}
}
