/*
 * Keeps a named contact group as a list of contact ID strings, with a new upper-case GUID as its
 * default ID.
 */
using EvbeDex.Common;
using System;
using System.Collections;
using System.Collections.Generic;

namespace EvbeDex.ZallaLio.Remoting
{
	[Serializable()]
	public class ContactGroupData
	{
		private string m_id;
		private string m_name;
		private ArrayList m_ContactIDs;

		public ContactGroupData()
		{
			m_id = System.Guid.NewGuid().ToString().ToUpperInvariant();
			m_ContactIDs = new ArrayList();
		}

		public string ID
		{
			get
			{
				return m_id;
			}
			set
			{
				m_id = value;
			}
		}

		public string Name
		{
			get
			{
				return m_name;
			}
			set
			{
				m_name = value;
			}
		}

		public string[] ContactIDs
		{
			get
			{
				// Returns a copy, so changing the returned array does not alter the group; the
				// setter likewise copies the given array.
				return (string[])m_ContactIDs.ToArray(typeof(string));
			}
			set
			{
				m_ContactIDs = new ArrayList(value);
			}
		}

		public void AddContact(ContactData contact)
		{
			// Removing first keeps IDs unique and moves a re-added contact to the end of the list.
			RemoveContact(contact);
			m_ContactIDs.Add(contact.guid);
		}

		public void AddContact(string id)
		{
			RemoveContact(id);
			m_ContactIDs.Add(id);
		}

		public void RemoveContact(ContactData contact)
		{
			if (contact == null)
			{
				return;
			}
			RemoveContact(contact.guid);
		}

		public void RemoveContact(string id)
		{
			// Removes only the first entry that is equal under ordinal, case-sensitive string
			// equality; an absent ID is ignored.
			m_ContactIDs.Remove(id);
		}

		public void Rename(string newName)
		{
			m_name = newName;
		}
	} // end ContactGroupData
}
