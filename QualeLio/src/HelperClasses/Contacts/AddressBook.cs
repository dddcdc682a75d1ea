using System;
using System.Collections;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.ZallaLio.Remoting.Switches;
using System.Collections.Generic;

namespace QualeLio.HelperClasses.Contacts
{
    /// <summary>
    /// The object that holds all of the contacts for a user or domain.
    /// </summary>
    public class AddressBook : IRename, IShare, IDelete
    {
        #region Variables
        //the owner of these contacts, either a user address or a domain, for a domain addressbook
        string m_owner;

        //the hashtable of GUID/contact pairs that represent all of the contacts in the addressbook
        Hashtable objects_ContactData;

        //the hashtable of GUID/groupID pairs that represent all of the contacts groups in the addressbook
        Hashtable objects_ContactGroupData;

        //the count of the total contacts for this addressbook
        public int TotalCount;
        private bool m_ownerIsUser;
        #endregion

        #region Constructor
        /// <summary>
        /// Constructs a new addressbook.
        /// </summary>
        internal AddressBook(string owner, bool ownerIsUser)
        {
            //the owner of these contacts, either a user address or a domain, for a domain addressbook
            m_owner = owner;
            //the array of contacts that represent all of the contacts in the addressbook
            objects_ContactData = new Hashtable();
            //the array of all of the contact groupnames
            objects_ContactGroupData = new Hashtable();
            m_ownerIsUser = ownerIsUser;
        }
        #endregion

        #region Get Methods
        /// <summary>
        /// Returns the contact that matches this ID.  Null if none exist. 
        /// </summary>
        /// <param name="id">ID to search for</param>
        /// <returns>A ContactData object that matches this ID</returns>
        public ContactData GetContact(string id)
        {
            // Keys are stored lower-cased, so the lookup lower-cases the ID too; a null ID throws
            // rather than returning null.
            lock (objects_ContactData)
            {
                if (objects_ContactData.Contains(id.ToLowerInvariant()))
                    return objects_ContactData[id.ToLowerInvariant()] as ContactData;
                return null;
            }
        }

        /// <summary>
        /// Returns all contacts in the group for this ContactGroupData object
        /// </summary>
        /// <param name="group">The ContactGroupData object for the group</param>
        /// <returns>An ArrayList with contactData in it.</returns>
        public ContactData[] GetContacts(ContactGroupData group)
        {
            ArrayList listContacts = new ArrayList();
            // Group member IDs are matched exactly against the lower-cased keys, so a member ID
            // stored with upper-case letters is skipped rather than found.
            lock (objects_ContactData)
            {
                foreach (string id in group.ContactIDs)
                {
                    if (objects_ContactData.Contains(id))
                        listContacts.Add(objects_ContactData[id]);
                }
            }
            return listContacts.ToArray(typeof(ContactData)) as ContactData[];
        }

        /// <summary>
        /// Returns all contacts in this group.
        /// </summary>
        /// <param name="groupID"></param>
        /// <returns>All ContactData objects whose groupID matches this String</returns>
        public ContactData[] GetContacts(string groupID)
        {
            // A null ID or an ID with no matching group gives an empty array.
            if (groupID == null)
                return new ContactData[0];
            ContactGroupData group = GetGroup(groupID);
            if (group == null)
                return new ContactData[0];
            return GetContacts(group);
        }

        /// <summary>
        /// Gets all of the contacts in the addressbook
        /// </summary>
        /// <returns></returns>
        public ContactData[] GetContacts()
        {
            lock (objects_ContactData)
            {
                // Copies the values under the lock so callers can iterate the array while other
                // threads add or remove contacts.
                return (new ArrayList(objects_ContactData.Values).ToArray(typeof(ContactData)) as ContactData[]);
            }
        }

        /// <summary>
        /// Gets the contact groups in the addressbook
        /// </summary>
        /// <returns></returns>
        public ContactGroupData[] GetGroups()
        {
            lock (objects_ContactGroupData)
            {
                return (new ArrayList(objects_ContactGroupData.Values).ToArray(typeof(ContactGroupData)) as ContactGroupData[]);
            }
        }

        /// <summary>
        /// Gets every contact group in the addressbook.
        /// </summary>
        /// <returns></returns>
        public ContactGroupData[] GetAllGroups()
        {
            ArrayList returnList = new ArrayList();
            lock (objects_ContactGroupData)
            {
                returnList.AddRange(objects_ContactGroupData.Values);
                return returnList.ToArray(typeof(ContactGroupData)) as ContactGroupData[];
            }
        }

        /// <summary>
        /// Returns the groups that the given person is in.
        /// </summary>
        /// <param name="contact">The contact to find the groups for</param>
        /// <returns>An array of groups that the contact is in</returns>
        public ContactGroupData[] GetGroups(ContactData contact)
        {
            if (contact == null)
                return null;

            // The contact's guid is lower-cased before matching, so a group whose member IDs keep
            // upper-case letters will not report this contact.
            return GetGroups(contact.guid.ToLowerInvariant());
        }

        /// <summary>
        /// Returns the groups that the given person is in.
        /// </summary>
        /// <param name="contactID">The ID of the contact to find the groups for</param>
        /// <returns>An array of groups that the contact is in</returns>
        public ContactGroupData[] GetGroups(string contactID)
        {
            ArrayList groups = new ArrayList();
            lock (objects_ContactGroupData)
            {
                foreach (ContactGroupData group in objects_ContactGroupData.Values)
                {
                    foreach (string id in group.ContactIDs)
                    {
                        // Case-sensitive comparison; the break stops after the first hit, so a
                        // group is listed once even if it holds the ID twice.
                        if (id == contactID)
                        {
                            groups.Add(group);
                            break;
                        }
                    }
                }
            }
            return groups.ToArray(typeof(ContactGroupData)) as ContactGroupData[];
        }

        /// <summary>
        /// Returns the ContactGroupData with this ID
        /// </summary>
        /// <param name="id">The ID to check for</param>
        /// <returns>The ContactGroupData for it, null if it does not exist</returns>
        public ContactGroupData GetGroup(string id)
        {
            // A Hashtable indexer returns null for a missing key, so an unknown group ID gives
            // null instead of throwing.
            lock (objects_ContactGroupData)
                return (ContactGroupData)objects_ContactGroupData[id.ToLowerInvariant()];
        }

        /// <summary>
        /// Returns the ContactGroupData object for a group that has the given name
        /// </summary>
        /// <param name="name">Name to search for</param>
        /// <returns></returns>
        public ContactGroupData GetFirstGroupByName(string name)
        {
            lock (objects_ContactGroupData)
            {
                foreach (ContactGroupData cd in objects_ContactGroupData.Values)
                {
                    // The first match in Hashtable order wins, and that order is not defined, so
                    // with duplicate names the result can differ between runs.
                    if (Compare(cd.Name, name))
                        return cd;
                }
            }

            return null;
        }
        #endregion

        #region Add/Delete Methods
        /// <summary>
        /// Adds the given contact to the addresssbook.
        /// </summary>
        public void AddContact(ContactData contact)
        {
            // if a contact currently exists with the given guid, we remove the old one first
            DeleteContact(contact);

            // Hashtable.Add throws on a duplicate key, which the DeleteContact call above
            // prevents; the two steps are separate locks, so a concurrent add between them can
            // still throw.
            lock (objects_ContactData)
            {
                objects_ContactData.Add(contact.guid.ToLowerInvariant(), contact);
            }
        }

        /// <summary>
        /// Deletes the contact with this ContactData object
        /// </summary>
        /// <param name="contact">The ContactData object for the contact</param>
        public void DeleteContact(ContactData contact)
        {
            DeleteContact(contact.guid.ToLowerInvariant());
        }

        /// <summary>
        /// Deletes the contact with this ID
        /// </summary>
        /// <param name="id">ID to search for</param>
        public void DeleteContact(string id)
        {
            lock (objects_ContactData)
                objects_ContactData.Remove(id.ToLowerInvariant());
        }

        /// <summary>
        /// Add a group to the addressbook
        /// </summary>
        /// <param name="group"></param>
        public void AddGroup(ContactGroupData group)
        {
            // Removes any group with the same ID first so that Add below does not throw on a
            // duplicate key.
            DeleteGroup(group);
            lock (objects_ContactGroupData)
            {
                objects_ContactGroupData.Add(group.ID.ToLowerInvariant(), group);
            }
        }

        /// <summary>
        /// Deletes a group from the addressbook
        /// </summary>
        /// <param name="group"></param>
        public void DeleteGroup(ContactGroupData group)
        {
            // DeleteGroup(string) lower-cases the ID, so groups are matched whatever the case of
            // group.ID.
            DeleteGroup(group.ID);
        }

        /// <summary>
        /// Deletes a group from the addressbook
        /// </summary>
        /// <param name="id"></param>
        public void DeleteGroup(string id)
        {
            lock (objects_ContactGroupData)
                objects_ContactGroupData.Remove(id.ToLowerInvariant());
        }
        #endregion

        /// <summary>
        /// Loads the UserAB from the server
        /// </summary>
        /// <param name="email"></param>
        public static AddressBook LoadUserAB(string email, int startIndex, int endIndex, string category)
        {
            // Fills only the range startIndex to endIndex for the given category, while TotalCount
            // receives the full count from the server so callers can page.
            AddressBook ab;
            ContactData[] contacts;
            ContactGroupData[] groups;
            ContactGroupData dynamicGroup;

            try
            {
                ab = new AddressBook(email, true);

                // TotalCount is written straight into the new instance through the out parameter.
                RemoteWrapper.GetAddressBook(Global.CurrentUser, ab.m_owner, out contacts, out groups, out dynamicGroup, startIndex, endIndex, category, out ab.TotalCount);

                lock (ab.objects_ContactData)
                {
                    foreach (ContactData data in contacts)
                    {
                        ab.objects_ContactData.Add(data.guid.ToLowerInvariant(), data);
                    }
                }
                lock (ab.objects_ContactGroupData)
                {
                    foreach (ContactGroupData data in groups)
                    {
                        ab.objects_ContactGroupData.Add(data.ID.ToLowerInvariant(), data);
                    }
                }
            }
            catch
            {
                // Any failure, including a duplicate guid from the server making Add throw, yields
                // an empty book with TotalCount 0 instead of an exception.
                ab = new AddressBook(email, true);
            }
            return ab;
        }

        public static AddressBook LoadUserAB(string email)
        {
            AddressBook ab;
            ContactData[] contacts;
            ContactGroupData[] groups;
            ContactGroupData dynamicGroup;

            try
            {
                ab = new AddressBook(email, true);

                // Loads every contact; TotalCount is never set here and stays 0.
                RemoteWrapper.GetAddressBook(Global.CurrentUser, ab.m_owner, out contacts, out groups, out dynamicGroup);

                lock (ab.objects_ContactData)
                {
                    foreach (ContactData data in contacts)
                    {
                        ab.objects_ContactData.Add(data.guid.ToLowerInvariant(), data);
                    }
                }
                lock (ab.objects_ContactGroupData)
                {
                    foreach (ContactGroupData data in groups)
                    {
                        ab.objects_ContactGroupData.Add(data.ID.ToLowerInvariant(), data);
                    }
                }
            }
            catch
            {
                // Any failure yields an empty address book, so callers cannot tell a load error
                // from an empty book.
                ab = new AddressBook(email, true);
            }
            return ab;
        }

        /// <summary>
        /// Loads the DomainAB from the server
        /// </summary>
        /// <param name="domain">The domain which to load</param>
        /// <returns></returns>
        public static AddressBook LoadDomainAB(string domain)
        {
            // Unlike the user loaders, this one has no catch, so a remote failure or a duplicate
            // guid reaches the caller.
            AddressBook ab = new AddressBook(domain, false);

            ContactData[] cd;
            ContactGroupData[] groupData;
            RemoteWrapper.GetDomainAddressBook(Global.CurrentUser, ab.m_owner, out cd, out groupData);
            lock (ab.objects_ContactData)
            {
                foreach (ContactData data in cd)
                {
                    ab.objects_ContactData.Add(data.guid.ToLowerInvariant(), data);
                }
            }
            lock (ab.objects_ContactGroupData)
            {
                foreach (ContactGroupData data in groupData)
                {
                    ab.objects_ContactGroupData.Add(data.ID.ToLowerInvariant(), data);
                }
            }

            return ab;
        }

        /// <summary>
        /// Saves this addressbook to the server
        /// </summary>
        public void Save()
        {
            ContactData[] contacts;
            ContactGroupData[] groups;
            // Snapshots each table under its own lock, so a change made between the two locks can
            // leave contacts and groups out of step.
            lock (objects_ContactData)
                contacts = (new ArrayList(objects_ContactData.Values).ToArray(typeof(ContactData)) as ContactData[]);
            lock (objects_ContactGroupData)
                groups = (new ArrayList(objects_ContactGroupData.Values).ToArray(typeof(ContactGroupData)) as ContactGroupData[]);
            if (m_ownerIsUser)
            {
                RemoteWrapper.SetAddressBook(Global.CurrentUser, m_owner, contacts, groups, null);
                // Clears the cached book for the signed-in user so it is read again after this
                // save; books saved for other owners leave the cache alone.
                if (Global.CurrentUser.userName.ToLowerInvariant() == m_owner.ToLowerInvariant())
                    Global.UserAddressBook = null;
            }
            else
            {
                RemoteWrapper.SetDomainAddressBook(Global.CurrentUser, m_owner, contacts, groups);
            }
        }

        /// <summary>
        /// Looks up a contact by its email address rather than by UID.
        /// </summary>
        /// <param name="email"></param>
        /// <returns></returns>
        public string GetUIDFromEmail(string email)
        {
            // Compare trims and lower-cases both sides; an empty or whitespace email never
            // matches, and a null email on either side throws.
            foreach (ContactData theData in GetContacts())
            {
                if (Compare(email, theData.email))
                {
                    return theData.guid.ToLowerInvariant();
                }
            }

            // Returns an empty string rather than null when no contact has this address.
            return "";
        }

        /// <summary>
        /// Simply a way to comapre two contacts, looks at display as, email, full name, and first/last name for matches
        /// </summary>
        /// <returns></returns>
        public ContactData[] GetSimilarContacts(ContactData contact)
        {
            ArrayList similarContacts = new ArrayList();
            foreach (ContactData theData in GetContacts())
            {
                // The else-if chain adds each contact at most once; first and last name must both
                // match, so a shared first name alone is not enough.
                if (Compare(contact.DisplayAs, theData.DisplayAs))
                    similarContacts.Add(theData);
                else if (Compare(contact.email, theData.email))
                    similarContacts.Add(theData);
                else if (Compare(contact.fullName, theData.fullName))
                    similarContacts.Add(theData);
                else if (Compare(contact.FirstName, theData.FirstName) && Compare(contact.LastName, theData.LastName))
                    similarContacts.Add(theData);
            }
            return similarContacts.ToArray(typeof(ContactData)) as ContactData[];
        }

        /// <summary>
        /// Compares two contact attributes.
        /// Converts both to Lower case and trims the spaces before doing the comparison.
        /// </summary>
        /// <param name="first"></param>
        /// <param name="second"></param>
        /// <returns></returns>
        private bool Compare(string first, string second)
        {
            // Null arguments throw here; callers must pass non-null strings.
            first = first.Trim().ToLowerInvariant();
            second = second.Trim().ToLowerInvariant();

            // Two blank values are not a match, so contacts with empty fields are not reported as
            // similar.
            if (first.Length > 0 && first == second)
                return true;

            return false;
        }

        #region SharingSwitches
        /// <summary>
        /// Only sharing is on for address books; renaming and deleting stay off, and nothing in
        /// this class changes these flags.
        /// </summary>
        bool m_RenamingEnabled = false;
        bool m_SharingEnabled = true;
        bool m_DeletingEnabled = false;

        public bool RenamingEnabled
        {
            get
            {
                return m_RenamingEnabled;
            }
        }
        public bool SharingEnabled
        {
            get
            {
                return m_SharingEnabled;
            }
        }
        public bool DeletingEnabled
        {
            get
            {
                return m_DeletingEnabled;
            }
        }
        #endregion
    }
}
