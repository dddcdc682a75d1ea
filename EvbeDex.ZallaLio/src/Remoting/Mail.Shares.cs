/*
 * Handles sharing for a user's mailbox folders, address book, calendar, task list and notes. The
 * Share methods add share entries to an owner's item and save it, and the RemoveShareusers methods
 * delete them. Each of those paths ends by refreshing the domain's sharing information for the
 * owner. GetUsersShareConnectors checks a user's saved connectors against the owners' current
 * share lists and keeps only those that still grant access, using the strongest permission found.
 * GetSharesAvailableToUser scans every sharing owner in the domain for shares the caller may open,
 * and ConnectToShare records a connector on the caller and then saves the caller.
 */
namespace EvbeDex.ZallaLio.Remoting
{
    using EvbeDex.Common;
    using EvbeDex.ZallaLio.MailStore.Calendaring;
    using EvbeDex.ZallaLio.MailStore.Sharing;
    using EvbeDex.ZallaLio.Remoting.Sharing;
    using System;
    using System.Collections;
    using System.Globalization;
    using System.Runtime.Remoting.Lifetime;
    using System.Text.RegularExpressions;
    using System.Timers;

    public partial class Mail : MarshalByRefObject, IMail
    {
        #region Shares

        /// <summary>
        /// Reads the existing share list of the owner's mailbox named shareID, adds one share per
        /// ShareUser, writes the share XML, and then refreshes domain sharing info. A user is keyed
        /// as "username@domainname" and a group by its Guid, which are the same keys
        /// RemoveShareusersFromSharedFolder removes.
        /// </summary>
        private void ShareMailbox(UserData itemOwner, global::EvbeDex.ZallaLio.MailStore.Domain domain, string shareID, ShareUser[] shareusers)
        {
            MailStore.MailboxManager mb;
            // The mailbox manager is found by the owner's full email address, and this method
            // throws if it is absent.
            if (!mailman.GetMailboxManager(itemOwner.EmailAddress, out mb))
                throw new Exception("Failed to list folders in mailbox. Mailbox not found.");

            MailStore.Mailbox mailobj = mb.GetMailbox(shareID);
            // The mailbox's current shares are loaded against the domain before any are added, and
            // the folder removal path loads them the same way before removing.
            mailobj.LoadShares(domain);

            MailStore.Sharing.Share share;
            MailStore.User ussr = null;
            MailStore.UserGroup ug;
            foreach (ShareUser u in shareusers)
            {
                // Share is reset on each pass. A ShareUser with neither User nor Group set reaches
                // AddShare with null.
                share = null;
                if (u.User != null)
                {
                    // The user is looked up in the domain by name, and the stored UserName from
                    // that record forms the key rather than the name sent by the caller.
                    mailman.GetUser(domain.name, u.User.userName, ref ussr);
                    share = new MailStore.Sharing.Share(ussr.UserName + "@" + domain.name, false, ObjectTranslator.ToMailstoreSharingPermission(u.Access));
                }
                else if (u.Group != null)
                {
                    // Groups are resolved by guid through the domain's group list, and the stored
                    // Guid becomes the key with the group flag set to true.
                    ug = domain.UserGroups.GetUserGroup(u.Group.guid);
                    share = new MailStore.Sharing.Share(ug.Guid, true, ObjectTranslator.ToMailstoreSharingPermission(u.Access));
                }
                mailobj.AddShare(share);
            }

            // The share XML is saved before the domain sharing info is updated, so the update runs
            // against the saved share list.
            mailobj.SaveShareXml();
            this.UpdateDomainSharingInfo(domain, itemOwner);
        }

        /// <summary>
        /// Adds shares to the owner's task list named "default" and saves it. Unlike mailbox
        /// shares, a user here is keyed by the bare userName sent by the caller, with no domain
        /// suffix and no lookup.
        /// </summary>
        private void ShareTask(UserData itemOwner, global::EvbeDex.ZallaLio.MailStore.Domain domain, string shareID, ShareUser[] shareusers)
        {
            MailStore.User ownr = null;
            domain.GetUser(itemOwner.userName, ref ownr);
            MailStore.TaskData tasks = ownr.GetTaskList("default");
            MailStore.Sharing.Share share;
            bool isGroup;
            string shareUnique;
            foreach (ShareUser u in shareusers)
            {
                // When Group is set it takes precedence, and its guid becomes the key even if User
                // is also set.
                isGroup = u.Group == null ? false : true;
                shareUnique = isGroup ? u.Group.guid : u.User.userName;
                share = new MailStore.Sharing.Share(shareUnique, isGroup, ObjectTranslator.ToMailstoreSharingPermission(u.Access));
                tasks.AddShare(share);
            }

            tasks.Save();
            this.UpdateDomainSharingInfo(domain, itemOwner);
        }

        /// <summary>
        /// Same pattern as ShareTask for the owner's "default" notes collection. The notes are
        /// persisted through the owner's SaveNotes rather than through the collection itself.
        /// </summary>
        private void ShareNotes(UserData itemOwner, global::EvbeDex.ZallaLio.MailStore.Domain domain, string shareID, ShareUser[] shareusers)
        {
            MailStore.User ownr = null;
            domain.GetUser(itemOwner.userName, ref ownr);
            MailStore.NoteCollection notes = ownr.GetNotes("default");
            MailStore.Sharing.Share share;
            bool isGroup;
            string shareUnique;
            foreach (ShareUser u in shareusers)
            {
                isGroup = u.Group == null ? false : true;
                shareUnique = isGroup ? u.Group.guid : u.User.userName;
                share = new MailStore.Sharing.Share(shareUnique, isGroup, ObjectTranslator.ToMailstoreSharingPermission(u.Access));
                notes.AddShare(share);
            }

            ownr.SaveNotes();
            this.UpdateDomainSharingInfo(domain, itemOwner);
        }

        /// <summary>
        /// Checks the session, resolves the share user once as either a group or a user in the
        /// owner's domain, and then dispatches by item kind. Only one of group and user is filled
        /// in, and an item value outside the switch changes nothing.
        /// </summary>
        public void RemoveShareuserFromShare(UserData owner, SharingItem item, string shareID, bool shareuserIsUserGroup, string shareuserID)
        {
            if (!RemoteSecurity.IsSessionValid(owner.sessionStr))
                throw new SessionTimeOutException();

            global::EvbeDex.ZallaLio.MailStore.Domain domain;
            mailman.GetDomain(owner.domain, out domain);
            MailStore.User user = null;
            MailStore.UserGroup group = null;
            // When the flag is set, shareuserID is read as a group guid, and otherwise as a
            // username.
            if (shareuserIsUserGroup)
                group = domain.UserGroups.GetUserGroup(shareuserID);
            else
                domain.GetUser(shareuserID, ref user);

            switch (item)
            {
                case SharingItem.AddressBook:
                    this.RemoveShareusersFromSharedAddressBook(owner, shareID, group, user, domain);
                    break;
                case SharingItem.Calendar:
                    this.RemoveShareusersFromSharedCalendar(owner, shareID, group, user, domain);
                    break;
                case SharingItem.Folder:
                    this.RemoveShareusersFromSharedFolder(owner, shareID, group, user, domain);
                    break;
                case SharingItem.Task:
                    this.RemoveShareusersFromSharedTasks(owner, shareID, group, user, domain);
                    break;
                case SharingItem.Notes:
                    this.RemoveShareUsersFromSharedNotes(owner, shareID, group, user, domain);
                    break;
            }
        }

        /// <summary>
        /// Removes the group's Guid and the user's bare UserName from the owner's address book
        /// shares, then saves the address book and refreshes domain sharing info. Both removals run
        /// if both arguments are non-null.
        /// </summary>
        private void RemoveShareusersFromSharedAddressBook(UserData owner, string folderName, global::EvbeDex.ZallaLio.MailStore.UserGroup group, global::EvbeDex.ZallaLio.MailStore.User user, global::EvbeDex.ZallaLio.MailStore.Domain domain)
        {
            MailStore.User ustore = null;
            domain.GetUser(owner.userName, ref ustore);
            if (group != null)
                ustore.AddressBook.RemoveShare(group.Guid);
            if (user != null)
                ustore.AddressBook.RemoveShare(user.UserName);
            ustore.SaveAddressBook();
            this.UpdateDomainSharingInfo(domain, owner);
        }

        /// <summary>
        /// Works on the owner's calendar fetched under an empty name, using the same keys as the
        /// address book: the group Guid and the bare username.
        /// </summary>
        private void RemoveShareusersFromSharedCalendar(UserData owner, string folderName, global::EvbeDex.ZallaLio.MailStore.UserGroup group, global::EvbeDex.ZallaLio.MailStore.User user, global::EvbeDex.ZallaLio.MailStore.Domain domain)
        {
            MailStore.User ownr = null;
            domain.GetUser(owner.userName, ref ownr);

            MailStore.Calendaring.CalendarData cal = ownr.GetCalendarEventList("");
            if (group != null)
                cal.RemoveShare(group.Guid);
            if (user != null)
                cal.RemoveShare(user.UserName);
            cal.Save();
            this.UpdateDomainSharingInfo(domain, owner);
        }

        /// <summary>
        /// Removes shares from the mailbox named folderName. The user key is rebuilt as
        /// "username@domainname" to match the form ShareMailbox stores.
        /// </summary>
        private void RemoveShareusersFromSharedFolder(UserData owner, string folderName, global::EvbeDex.ZallaLio.MailStore.UserGroup group, global::EvbeDex.ZallaLio.MailStore.User user, global::EvbeDex.ZallaLio.MailStore.Domain domain)
        {
            MailStore.MailboxManager mb;
            if (!mailman.GetMailboxManager(owner.EmailAddress, out mb))
                throw new Exception("Failed to list folders in mailbox. Mailbox not found.");

            MailStore.Mailbox mailobj = mb.GetMailbox(folderName);
            // Existing shares are loaded first so that RemoveShare works on the stored list before
            // the XML is written back.
            mailobj.LoadShares(domain);

            if (user != null)
                mailobj.RemoveShare(user.UserName + "@" + domain.name);
            if (group != null)
                mailobj.RemoveShare(group.Guid);

            mailobj.SaveShareXml();
            this.UpdateDomainSharingInfo(domain, owner);
        }

        /// <summary>
        /// Task list removal. The list is fetched under an empty name and saved through the list
        /// itself.
        /// </summary>
        private void RemoveShareusersFromSharedTasks(UserData owner, string folderName, global::EvbeDex.ZallaLio.MailStore.UserGroup group, global::EvbeDex.ZallaLio.MailStore.User user, global::EvbeDex.ZallaLio.MailStore.Domain domain)
        {
            MailStore.User ownr = null;
            domain.GetUser(owner.userName, ref ownr);
            MailStore.TaskData tasks = ownr.GetTaskList("");
            if (group != null)
                tasks.RemoveShare(group.Guid);
            if (user != null)
                tasks.RemoveShare(user.UserName);
            tasks.Save();
            this.UpdateDomainSharingInfo(domain, owner);
        }

        /// <summary>
        /// Notes removal. The collection is fetched under an empty name and saved through the
        /// owner's SaveNotes.
        /// </summary>
        private void RemoveShareUsersFromSharedNotes(UserData owner, string folderName, global::EvbeDex.ZallaLio.MailStore.UserGroup group, global::EvbeDex.ZallaLio.MailStore.User user, global::EvbeDex.ZallaLio.MailStore.Domain domain)
        {
            MailStore.User ownr = null;
            domain.GetUser(owner.userName, ref ownr);
            MailStore.NoteCollection notes = ownr.GetNotes("");
            if (group != null)
                notes.RemoveShare(group.Guid);
            if (user != null)
                notes.RemoveShare(user.UserName);
            ownr.SaveNotes();
            this.UpdateDomainSharingInfo(domain, owner);
        }

        /// <summary>
        /// Splits the email address into user and domain and throws if either does not exist. For
        /// each connector the user has saved, it loads the owner's current shares for that item
        /// kind and keeps the one allowed share with the highest Permission. Connectors whose owner
        /// is missing, whose type is unknown, or for which no allowed share remains are left out of
        /// the result.
        /// </summary>
        public ShareConnectorData[] GetUsersShareConnectors(string sessionStr, string emailAddress)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            string domain = Parser.StripDomain(emailAddress);
            string username = Parser.StripUserName(emailAddress);

            global::EvbeDex.ZallaLio.MailStore.Domain dom = null;
            if (!mailman.GetDomain(domain, out dom))
                throw new Exception(String.Format("The domain '{0}' does not exist", domain));

            MailStore.User usr = null;
            if (!dom.GetUser(username, ref usr))
                throw new Exception(String.Format("The user '{0}' does not exist", emailAddress));

            ArrayList connectors = new ArrayList();
            // The owner variable lives outside the loop and is refilled by reference on each
            // connector, and the null check below guards its use.
            MailStore.User ownr = null;

            foreach (MailStore.Sharing.ShareConnector conn in usr.ShareConnectors)
            {
                // The remoting item kind is computed before the switch because both the access
                // check and the returned data use it.
                SharingItem shareType = ObjectTranslator.ToRemotingSharingItem(conn.Type);
                MailStore.Sharing.Share[] allOwnerShares = null;

                dom.GetUser(conn.OwnerUsername, ref ownr);

                if (ownr != null)
                {
                    switch (conn.Type)
                    {
                        case MailStore.Sharing.ShareType.AddressBook:
                            allOwnerShares = this.GetAddressBookShares(dom, ownr, conn);
                            break;
                        case ShareType.Calendar:
                            allOwnerShares = this.GetCalendarShares(dom, ownr, conn);
                            break;
                        case ShareType.Folder:
                            allOwnerShares = this.GetFolderShares(dom, ownr, conn);
                            break;
                        case ShareType.Task:
                            allOwnerShares = this.GetTasksShares(dom, ownr, conn);
                            break;
                        case ShareType.Notes:
                            allOwnerShares = this.GetNotesShares(dom, ownr, conn);
                            break;
                        // An unknown connector type skips the connector entirely.
                        default:
                            continue;
                    }

                    // Among the allowed shares, the highest permission value wins. For example,
                    // allowed shares with permission values 1 and 3 leave userShare holding the
                    // one with 3, in either order. Ties keep the first share seen.
                    MailStore.Sharing.Share userShare = null;
                    foreach (MailStore.Sharing.Share tShare in allOwnerShares)
                    {
                        // gather all available shares to the user (for permission reasons)
                        if (this.IsUserAllowedAccessToShare(usr, tShare, shareType, dom))
                            if (userShare == null)
                                userShare = tShare;
                            else if (userShare.Permission < tShare.Permission)
                                userShare = tShare;
                    }

                    if (userShare != null)
                        connectors.Add(
                            ObjectTranslator.ToShareConnectorData(
                            conn, 
                            userShare, 
                            ownr.UserName, 
                            shareType,
                            conn.ItemOriginalName));
                }
            }

            // The untyped list becomes a typed array, which is empty when no connector qualified.
            return connectors.ToArray(typeof(ShareConnectorData)) as ShareConnectorData[];
        }

        /// <summary>
        /// The address book has one share list per owner, so the connector's details are not needed
        /// to pick it.
        /// </summary>
        private global::EvbeDex.ZallaLio.MailStore.Sharing.Share[] GetAddressBookShares(MailStore.Domain domain, MailStore.User owner, MailStore.Sharing.ShareConnector conn)
        {
            return owner.AddressBook.Shares;
        }

        /// <summary>
        /// Calendar, task and notes shares are read from the owner's list fetched under an empty
        /// name, so the connector's item name plays no part for those kinds.
        /// </summary>
        private MailStore.Sharing.Share[] GetCalendarShares(MailStore.Domain domain, MailStore.User owner, MailStore.Sharing.ShareConnector conn)
        {
            MailStore.Calendaring.CalendarData cal = owner.GetCalendarEventList(string.Empty);
            return cal.Shares;
        }

        private MailStore.Sharing.Share[] GetFolderShares(MailStore.Domain domain, MailStore.User owner, MailStore.Sharing.ShareConnector conn)
        {
            // Folder shares depend on the connector's original item name, because the owner can
            // share several mailboxes.
            MailStore.Mailbox mail = this.GetSharedMailbox(domain, owner, conn.ItemOriginalName);

            // A missing mailbox yields an empty array, so the caller's loop finds no share and
            // drops the connector.
            if (mail == null)
                return new MailStore.Sharing.Share[0];
            return mail.Shares;
        }

        private MailStore.Sharing.Share[] GetTasksShares(MailStore.Domain domain, MailStore.User owner, MailStore.Sharing.ShareConnector conn)
        {
            MailStore.TaskData task = owner.GetTaskList(string.Empty);
            return task.Shares;
        }

        private MailStore.Sharing.Share[] GetNotesShares(MailStore.Domain domain, MailStore.User owner, MailStore.Sharing.ShareConnector conn)
        {
            MailStore.NoteCollection notes = owner.GetNotes(string.Empty);
            return notes.Shares;
        }

        /// <summary>
        /// Checks the session, then gathers shares the caller may open from each user in the
        /// domain's SharingUsers list, across all five item kinds.
        /// </summary>
        public ShareConnectorData[] GetSharesAvailableToUser(UserData smUser)
        {
            if (!RemoteSecurity.IsSessionValid(smUser.sessionStr))
                throw new SessionTimeOutException();

            ArrayList connectors = new ArrayList();
            MailStore.Domain domain;
            mailman.GetDomain(smUser.domain, out domain);

            MailStore.User shareuser = null;
            domain.GetUser(smUser.userName, ref shareuser);
            foreach (MailStore.User owner in domain.SharingUsers)
            {
                // Any exception for one owner is swallowed and the loop moves on. Entries already
                // added for that owner stay, and the later kinds are skipped. For example, if the
                // calendar step throws, that owner's address book entries remain, but none of the
                // owner's mailboxes, tasks or notes are added.
                try
                {
                    connectors.AddRange(this.GetSharedAddressBook(domain, shareuser, owner));
                    connectors.AddRange(this.GetSharedCalendar(domain, shareuser, owner));
                    connectors.AddRange(this.GetSharedMailboxes(domain, shareuser, owner));
                    connectors.AddRange(this.GetSharedTasks(domain, shareuser, owner));
                    connectors.AddRange(this.GetSharedNotes(domain, shareuser, owner));
                }
                catch { /* ignore */ }
            }

            return connectors.ToArray(typeof(ShareConnectorData)) as ShareConnectorData[];
        }

        /// <summary>
        /// Builds at most one address book entry per owner for the share user, choosing the allowed
        /// share with the highest Access. The connector is looked up by the key BuildKey(owner,
        /// "AddressBook_"), the same item name ConnectToSharedAddressBook stores.
        /// </summary>
        private ShareConnectorData[] GetSharedAddressBook(MailStore.Domain domain, MailStore.User shareuser, MailStore.User owner)
        {
            Hashtable dict = new Hashtable();
            
            // get connector info if it exists
            foreach (MailStore.Sharing.Share share in owner.AddressBook.Shares)
            {
                if(this.IsUserAllowedAccessToShare(shareuser, share, SharingItem.AddressBook, domain))
                {
                    MailStore.Sharing.ShareConnector conn = shareuser.GetShareConnector(MailStore.Sharing.ShareConnector.BuildKey(owner.UserName, "AddressBook_"));
                    UserData ownr = ObjectTranslator.ToUserData(owner, domain.name);
                    ShareConnectorData data = ObjectTranslator.ToShareConnectorData(conn, share, ownr.userName, SharingItem.AddressBook, "AddressBook_");
                    // The key is the share user's lowercased name, which is the same for every
                    // share in this loop, so the table keeps a single entry.
                    string key = shareuser.UserName.ToLowerInvariant();
                    ShareConnectorData tdata = dict[key] as ShareConnectorData;

                    // A missing entry is added. A higher Access replaces the stored entry by
                    // removing and re-adding it, while an equal or lower Access keeps the first
                    // one.
                    if (tdata == null)
                        dict.Add(key, data);
                    else if (tdata.Access < data.Access)
                    {
                        dict.Remove(key);
                        dict.Add(key, data);
                    }
                }
            }

            return new ArrayList(dict.Values).ToArray(typeof(ShareConnectorData)) as ShareConnectorData[];
        }

        /// <summary>
        /// Same selection as the address book, applied to the owner's calendar. The item ID is
        /// "Calendar_" plus the calendar's name, which matches the name ConnectToSharedCalendar
        /// stores.
        /// </summary>
        private ShareConnectorData[] GetSharedCalendar(MailStore.Domain domain, MailStore.User shareuser, MailStore.User owner)
        {
            MailStore.Calendaring.CalendarData cal = owner.GetCalendarEventList("");
            Hashtable dict = new Hashtable();

            // get connector info if it exists
            foreach (MailStore.Sharing.Share share in cal.Shares)
            {
                if (this.IsUserAllowedAccessToShare(shareuser, share, SharingItem.Calendar, domain))
                {
                    MailStore.Sharing.ShareConnector conn = shareuser.GetShareConnector(MailStore.Sharing.ShareConnector.BuildKey(owner.UserName, "Calendar_" + cal.Name));
                    UserData ownr = ObjectTranslator.ToUserData(owner, domain.name);
                    ShareConnectorData data = ObjectTranslator.ToShareConnectorData(conn, share, ownr.userName, SharingItem.Calendar, "Calendar_" + cal.Name);
                    string key = shareuser.UserName.ToLowerInvariant();

                    ShareConnectorData tdata = dict[key] as ShareConnectorData;
                    if (tdata == null)
                        dict.Add(key, data);
                    else if (tdata.Access < data.Access)
                    {
                        dict.Remove(key);
                        dict.Add(key, data);
                    }
                }
            }

            return new ArrayList(dict.Values).ToArray(typeof(ShareConnectorData)) as ShareConnectorData[];
        }

        /// <summary>
        /// Walks every mailbox of the owner and, for each, keeps the allowed share with the highest
        /// Access. The key adds the item ID, so each mailbox gives its own entry. For example, two
        /// shared mailboxes give two entries, and two shares on one mailbox give one.
        /// </summary>
        private ShareConnectorData[] GetSharedMailboxes(MailStore.Domain domain, MailStore.User shareuser, MailStore.User owner)
        {
            Hashtable dict = new Hashtable();
            
            MailStore.MailboxManager mbmgr;
            // Here the mailbox manager is found by domain and username, whereas the share and
            // remove paths look it up by email address.
            mailman.GetMailboxManager(domain.name, owner.UserName, out mbmgr);

            foreach (MailStore.MailboxInfo minfo in mbmgr.MailboxNames)
            {
                MailStore.Mailbox mail = mbmgr.GetMailbox(minfo.name);
                // Shares must be loaded before the Shares list is read, as in ShareMailbox.
                mail.LoadShares(domain);

                foreach (MailStore.Sharing.Share share in mail.Shares)
                {
                    if (this.IsUserAllowedAccessToShare(shareuser, share, SharingItem.Folder, domain))
                    {
                        MailStore.Sharing.ShareConnector conn = shareuser.GetShareConnector(MailStore.Sharing.ShareConnector.BuildKey(owner.UserName, mail.Name));
                        UserData ownr = ObjectTranslator.ToUserData(owner, domain.name);
                        ShareConnectorData data = ObjectTranslator.ToShareConnectorData(conn, share, ownr.userName, SharingItem.Folder, mail.Name);
                        // The item ID is lowercased so that mailbox names differing only in case
                        // fall under one key.
                        string key = shareuser.UserName.ToLowerInvariant() + data.ItemID.ToLowerInvariant();

                        ShareConnectorData tdata = dict[key] as ShareConnectorData;
                        if (tdata == null)
                            dict.Add(key, data);
                        else if (tdata.Access < data.Access)
                        {
                            dict.Remove(key);
                            dict.Add(key, data);
                        }
                    }
                }
            }

            return new ArrayList(dict.Values).ToArray(typeof(ShareConnectorData)) as ShareConnectorData[];
        }

        /// <summary>
        /// Task list entries use the item ID "Tasks_" plus the list's name and keep one entry, the
        /// one with the highest Access.
        /// </summary>
        private ShareConnectorData[] GetSharedTasks(MailStore.Domain domain, MailStore.User shareuser, MailStore.User owner)
        {
            MailStore.TaskData tas = owner.GetTaskList("");
            Hashtable dict = new Hashtable();

            // get connector info if it exists
            foreach (MailStore.Sharing.Share share in tas.Shares)
            {
                if (this.IsUserAllowedAccessToShare(shareuser, share, SharingItem.Task, domain))
                {
                    MailStore.Sharing.ShareConnector conn = shareuser.GetShareConnector(MailStore.Sharing.ShareConnector.BuildKey(owner.UserName, "Tasks_" + tas.Name));
                    UserData ownr = ObjectTranslator.ToUserData(owner, domain.name);
                    ShareConnectorData data = ObjectTranslator.ToShareConnectorData(conn, share, ownr.userName, SharingItem.Task, "Tasks_" + tas.Name);
                    string key = shareuser.UserName.ToLowerInvariant();
                    ShareConnectorData tdata = dict[key] as ShareConnectorData;

                    if (tdata == null)
                        dict.Add(key, data);
                    else if (tdata.Access < data.Access)
                    {
                        dict.Remove(key);
                        dict.Add(key, data);
                    }
                }
            }

            return new ArrayList(dict.Values).ToArray(typeof(ShareConnectorData)) as ShareConnectorData[];
        }

        /// <summary>
        /// Notes entries use the fixed item ID "Notes_" and keep one entry, the one with the
        /// highest Access.
        /// </summary>
        private ShareConnectorData[] GetSharedNotes(MailStore.Domain domain, MailStore.User shareuser, MailStore.User owner)
        {
            MailStore.NoteCollection not = owner.GetNotes("");
            Hashtable dict = new Hashtable();

            foreach (MailStore.Sharing.Share share in not.Shares)
            {
                if (this.IsUserAllowedAccessToShare(shareuser, share, SharingItem.Notes, domain))
                {
                    MailStore.Sharing.ShareConnector conn = shareuser.GetShareConnector(MailStore.Sharing.ShareConnector.BuildKey(owner.UserName, "Notes_"));
                    UserData ownr = ObjectTranslator.ToUserData(owner, domain.name);
                    ShareConnectorData data = ObjectTranslator.ToShareConnectorData(conn, share, ownr.userName, SharingItem.Notes, "Notes_");
                    string key = shareuser.UserName.ToLowerInvariant();
                    ShareConnectorData tdata = dict[key] as ShareConnectorData;

                    if (tdata == null)
                        dict.Add(key, data);
                    else if (tdata.Access < data.Access)
                    {
                        dict.Remove(key);
                        dict.Add(key, data);
                    }
                }
            }

            return new ArrayList(dict.Values).ToArray(typeof(ShareConnectorData)) as ShareConnectorData[];
        }

        /// <summary>
        /// Rebuilds the caller's full list of available shares and returns the first entry whose
        /// owner and item ID match case-insensitively and whose type matches exactly. Returns null
        /// when nothing matches.
        /// </summary>
        public ShareConnectorData GetAvailableShare(UserData user, string ownerUsername, SharingItem item, string itemID)
        {
            if (!RemoteSecurity.IsSessionValid(user.sessionStr))
                throw new SessionTimeOutException();

            // This call checks the session again and scans every sharing owner in the domain.
            ShareConnectorData[] allShares = this.GetSharesAvailableToUser(user);

            foreach (ShareConnectorData share in allShares)
            {
                if(share.OwnerUsername.ToLowerInvariant() == ownerUsername.ToLowerInvariant()
                    && share.ShareType == item
                    && share.ItemID.ToLowerInvariant() == itemID.ToLowerInvariant())
                    return share;
            }

            return null;
        }

        /// <summary>
        /// Checks the session, resolves the caller, and delegates to the connect method for the
        /// connector's kind. A kind outside the switch returns false.
        /// </summary>
        public bool ConnectToShare(UserData smUser, ShareConnectorData connector)
        {
            if (!RemoteSecurity.IsSessionValid(smUser.sessionStr))
                throw new SessionTimeOutException();

            MailStore.Domain domain;
            mailman.GetDomain(smUser.domain, out domain);
            MailStore.User shareuser = null;
            domain.GetUser(smUser.userName, ref shareuser);

            try
            {
                switch (connector.ShareType)
                {
                    case SharingItem.AddressBook:
                        return this.ConnectToSharedAddressBook(domain, shareuser, connector);
                    case SharingItem.Calendar:
                        return this.ConnectToSharedCalendar(domain, shareuser, connector);
                    case SharingItem.Folder:
                        return this.ConnectToSharedFolder(domain, shareuser, connector);
                    case SharingItem.Task:
                        return this.ConnectToSharedTasks(domain, shareuser, connector);
                    case SharingItem.Notes:
                        return this.ConnectToSharedNotes(domain, shareuser, connector);
                    default:
                        return false;
                }
            }
            finally
            {
                // The finally block runs whether the connect method returns true or false or
                // throws, so the caller's notes and user record are saved on each call that enters
                // the try. The connect methods only add the connector in memory, and these saves
                // persist it.
                shareuser.SaveNotes();
                shareuser.Save();
            }
        }

        /// <summary>
        /// Adds an address book connector on the first share the user may access and returns true.
        /// It returns false when no share allows access. The original item name "AddressBook_" is
        /// the same suffix GetSharedAddressBook passes to BuildKey, so later lookups find this
        /// connector.
        /// </summary>
        private bool ConnectToSharedAddressBook(MailStore.Domain domain, MailStore.User user, ShareConnectorData connector)
        {
            MailStore.User owner = null;
            domain.GetUser(connector.OwnerUsername, ref owner);
            foreach (MailStore.Sharing.Share share in owner.AddressBook.Shares)
            {
                if (this.IsUserAllowedAccessToShare(user, share, SharingItem.AddressBook, domain))
                {
                    // add connector
                    MailStore.Sharing.ShareConnector conn = new EvbeDex.ZallaLio.MailStore.Sharing.ShareConnector();
                    conn.ItemOriginalName = "AddressBook_";
                    conn.ItemFriendlyName = connector.FriendlyName;
                    conn.OwnerUsername = owner.UserName;
                    conn.Type = MailStore.Sharing.ShareType.AddressBook;
                    // The connector is only added to the user here. ConnectToShare saves it
                    // afterwards.
                    user.AddShareConnector(conn);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Calendar counterpart of the address book connect method. The original item name is
        /// "Calendar_" plus the owner's calendar name, which matches the key GetSharedCalendar
        /// builds. It returns true on the first share the user may access.
        /// </summary>
        private bool ConnectToSharedCalendar(MailStore.Domain domain, MailStore.User user, ShareConnectorData connector)
        {
            MailStore.User owner = null;
            domain.GetUser(connector.OwnerUsername, ref owner);
            MailStore.Calendaring.CalendarData cal = owner.GetCalendarEventList("");
            foreach (MailStore.Sharing.Share share in cal.Shares)
            {
                if (this.IsUserAllowedAccessToShare(user, share, SharingItem.Calendar, domain))
                {
                    MailStore.Sharing.ShareConnector conn = new EvbeDex.ZallaLio.MailStore.Sharing.ShareConnector();
                    // The calendar is fetched under an empty name, so the stored name is whatever
                    // that default calendar reports.
                    conn.ItemOriginalName = "Calendar_" + cal.Name;
                    conn.ItemFriendlyName = connector.FriendlyName;
                    conn.OwnerUsername = owner.UserName;
                    conn.Type = MailStore.Sharing.ShareType.Calendar;
                    user.AddShareConnector(conn);
                    return true;
                }
            }

            return false;
        }
        #endregion
    }
}
