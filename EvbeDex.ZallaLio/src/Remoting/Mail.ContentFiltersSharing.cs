/*
 * Exposes remote operations that read and replace content filter groups on domains and users,
 * start memory and cache maintenance, and list or add shares on a user's address book, calendar,
 * mailbox, tasks and notes. It also holds the enum mappings between the remoting types and the
 * mail store types. Most remote calls first check the caller's session with
 * RemoteSecurity.IsSessionValid and throw SessionTimeOutException when it fails. They then resolve
 * the domain, user or mailbox through mailman, translate objects in one direction or the other,
 * and save. Share lookups branch on SharingItem to one helper per item kind, and each helper turns
 * stored share IDs back into groups or users.
 */
namespace EvbeDex.ZallaLio.Remoting
{
    using System;
    using System.Collections;
    using System.Runtime.Remoting;
    using System.Runtime.Remoting.Channels;
    using System.Runtime.Remoting.Channels.Tcp;
    using System.Runtime.Remoting.Channels.Http;

    using EvbeDex.ZallaLio.MailStore;
    using EvbeDex.ZallaLio.Remoting.Sharing;

    using EvbeDex.Licensing;

    //interface for remotely editing mail domains and users
    public partial class Mail : MarshalByRefObject, IMail
    {
        /// <summary>
        /// Maps each digest send type to the list enum value with the same name. Any value without
        /// a case, such as an out-of-range integer cast by a client, falls back to Both, so the
        /// list always gets a usable setting.
        /// </summary>
        private MailListDigestSendType GetListSendType(DigestSendType triggerType)
        {
            switch (triggerType)
            {
                case DigestSendType.Both:
                    return MailListDigestSendType.Both;

                case DigestSendType.OriginalsOnly:
                    return MailListDigestSendType.OriginalsOnly;

                case DigestSendType.ResponsesOnly:
                    return MailListDigestSendType.ResponsesOnly;

                default:
                    return MailListDigestSendType.Both;
            }
        }

        /// <summary>
        /// Maps the digest trigger to the list trigger of the same name. Receipt is the fallback,
        /// so an unrecognised trigger makes the list send on each receipt rather than throw.
        /// </summary>
        private MailListDigestSendTriggerType GetListTriggerType(DigestSendTriggerType triggerType)
        {
            switch (triggerType)
            {
                case DigestSendTriggerType.DateTime:
                    return MailListDigestSendTriggerType.DateTime;

                case DigestSendTriggerType.Disabled:
                    return MailListDigestSendTriggerType.Disabled;

                case DigestSendTriggerType.EmailSize:
                    return MailListDigestSendTriggerType.EmailSize;

                case DigestSendTriggerType.HourInterval:
                    return MailListDigestSendTriggerType.HourInterval;

                case DigestSendTriggerType.MessageCount:
                    return MailListDigestSendTriggerType.MessageCount;

                case DigestSendTriggerType.MinuteInterval:
                    return MailListDigestSendTriggerType.MinuteInterval;

                case DigestSendTriggerType.Receipt:
                    return MailListDigestSendTriggerType.Receipt;

                default:
                    return MailListDigestSendTriggerType.Receipt;
            }
        }

        /// <summary>
        /// Maps the remoting file type to the store file type. Seven types have explicit cases. Any
        /// other value is converted by name, so Enum.Parse throws ArgumentException when the store
        /// enum has no member with that exact name.
        /// </summary>
        private MailStore.ListFileType ConvertListFileType(MailListFileType fileType)
        {
            switch (fileType)
            {
                case MailListFileType.Both:
                    return MailStore.ListFileType.Both;

                case MailListFileType.Subscribers:
                    return MailStore.ListFileType.Subscribers;

                case MailListFileType.Moderators:
                    return MailStore.ListFileType.Moderators;

                case MailListFileType.BannedSenders:
                    return MailStore.ListFileType.BannedSenders;

                case MailListFileType.HexFile:
                    return MailStore.ListFileType.HexFile;

                case MailListFileType.BannedIPs:
                    return MailStore.ListFileType.BannedIPs;

                case MailListFileType.BannedHosts:
                    return MailStore.ListFileType.BannedHosts;

                default:
                    // the list's text files (header, footer, digest parts, responses) carry the same names in the store
                    return (MailStore.ListFileType)Enum.Parse(typeof(MailStore.ListFileType), fileType.ToString());
            }
        }

        /// <summary>
        /// Reverse mapping, limited to the same seven explicit types. Unlike the forward direction,
        /// any other store type throws here instead of being converted by name, so a round trip
        /// only works for those seven.
        /// </summary>
        private MailListFileType ConvertListFileType(MailStore.ListFileType fileType)
        {
            switch (fileType)
            {
                case MailStore.ListFileType.Both:
                    return MailListFileType.Both;

                case MailStore.ListFileType.Subscribers:
                    return MailListFileType.Subscribers;

                case MailStore.ListFileType.Moderators:
                    return MailListFileType.Moderators;

                case MailStore.ListFileType.BannedSenders:
                    return MailListFileType.BannedSenders;

                case MailStore.ListFileType.HexFile:
                    return MailListFileType.HexFile;

                case MailStore.ListFileType.BannedIPs:
                    return MailListFileType.BannedIPs;

                case MailStore.ListFileType.BannedHosts:
                    return MailListFileType.BannedHosts;

                default:
                    throw new Exception(string.Format("Unsupported file type: {0}.", fileType.ToString()));
            }
        }

        #region AutoResponse Restriction Options
        /// <summary>
        /// Converts the remote restriction to the store option. The two overloads differ only in
        /// parameter type, so the compiler picks one by argument type. OncePerDayPerSender maps to
        /// the store's allowLimited. An unknown value becomes All.
        /// </summary>
        public EvbeDex.ZallaLio.MailStore.AutoResponseRestrictionOptions GetAutoResponseRestriction(AutoResponseRestrictionType restriction)
        {
            switch (restriction)
            {
                case AutoResponseRestrictionType.All:
                    return MailStore.AutoResponseRestrictionOptions.All;
                case AutoResponseRestrictionType.Internal:
                    return MailStore.AutoResponseRestrictionOptions.Internal;
                case AutoResponseRestrictionType.OncePerDayPerSender:
                    return MailStore.AutoResponseRestrictionOptions.allowLimited;
                default:
                    return MailStore.AutoResponseRestrictionOptions.All;
            }
        }

        /// <summary>
        /// Inverse of the overload above. For example, allowLimited comes back as
        /// OncePerDayPerSender, and any unlisted store value reads as All.
        /// </summary>
        public AutoResponseRestrictionType GetAutoResponseRestriction(EvbeDex.ZallaLio.MailStore.AutoResponseRestrictionOptions restriction)
        {
            switch (restriction)
            {
                case MailStore.AutoResponseRestrictionOptions.All:
                    return AutoResponseRestrictionType.All;
                case MailStore.AutoResponseRestrictionOptions.Internal:
                    return AutoResponseRestrictionType.Internal;
                case MailStore.AutoResponseRestrictionOptions.allowLimited:
                    return AutoResponseRestrictionType.OncePerDayPerSender;
                default:
                    return AutoResponseRestrictionType.All;
            }
        }
        #endregion


        /// <summary>
        /// Reports whether at least one MX record of the domain resolves to an address in the
        /// server's local IP list. Any exception during the lookup or the loop makes the method
        /// return true, so a failed lookup counts as confirmed.
        /// </summary>
        private bool ConfirmMXRecordsForDomainAlias(string domainName)
        {
            bool foundCorrectMX = false;
            try
            {
                // One DNS query returns all MX records. Each record is then compared against every
                // local address.
                EvbeDex.DNS.MXRecord[] mxRecords = EvbeDex.DNS.MXLookup.Lookup(domainName);

                //only have to find one MX Record that points to this server
                for (int i = 0; i < mxRecords.Length; i++)
                {
                    foreach (System.Net.IPAddress address in mailman.settings.LocalIpList)
                    {
                        // The comparison is on the textual IP form, so the two sides match only
                        // when both render the address the same way.
                        if (address.ToString() == mxRecords[i].IP)
                        {
                            foundCorrectMX = true;
                            // The break leaves only the inner address loop. The outer loop keeps
                            // scanning the remaining records, but the flag cannot go back to
                            // false.
                            break;
                        }
                    }
                }

                return foundCorrectMX;
            }
            catch { return true; }
        }

        /// <summary>
        /// Session-checked pass-through to mailman; the session test must come first so an expired
        /// caller never starts the collection.
        /// </summary>
        public void ForceGarbageCollection(string sessionStr)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            mailman.ForceGarbageCollection();
        }

        /// <summary>
        /// Returns a domain's content filter groups converted to remoting objects. An unknown
        /// domain throws instead of returning an empty list.
        /// </summary>
        public ContentFilterGroup[] GetDomainContentFilters(string sessionStr, string domainName)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            // This empty array is only a placeholder. Every path that returns replaces it with the
            // converted groups.
            ContentFilterGroup[] list = new ContentFilterGroup[0];
            Domain d = null;

            if (!mailman.GetDomain(domainName, out d))
                throw new Exception(string.Format("Domain '{0}' not found.", domainName));

            list = GetContentFilterGroups(d.settings.contentFilterGroups);

            return list;
        }

        /// <summary>
        /// Replaces the domain's whole filter group set with the converted input; groups missing
        /// from the input are gone afterwards.
        /// </summary>
        public void SetDomainContentFilters(string sessionStr, string domainName, ContentFilterGroup[] filterGroups)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            Domain d = null;

            if (!mailman.GetDomain(domainName, out d))
                throw new Exception(string.Format("Domain '{0}' not found.", domainName));

            d.settings.contentFilterGroups = GetContentFilterGroups(filterGroups);
            // The new groups live only in memory until SaveSettings runs, so the assignment must
            // come before it.
            d.SaveSettings();
        }

        /// <summary>
        /// User-level counterpart of GetDomainContentFilters. The user is found by full email
        /// address through mailman.
        /// </summary>
        public ContentFilterGroup[] GetUserContentFilters(string sessionStr, string emailAddress)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            ContentFilterGroup[] list = new ContentFilterGroup[0];
            User u = null;

            // GetUser reports success by its return value and fills u by ref. A false result
            // throws with the address in the message.
            if (!mailman.GetUser(emailAddress, ref u))
                throw new Exception(string.Format("User '{0}' not found.", emailAddress));

            list = GetContentFilterGroups(u.Settings.contentFilterGroups);

            return list;
        }

        public void SetUserContentFilters(string sessionStr, string emailAddress, ContentFilterGroup[] filterGroups)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            User u = null;

            if (!mailman.GetUser(emailAddress, ref u))
                throw new Exception(string.Format("User '{0}' not found.", emailAddress));

            // Like the domain setter, this overwrites the entire group list. Save then persists
            // the user's settings.
            u.Settings.contentFilterGroups = GetContentFilterGroups(filterGroups);
            u.Save();
        }

        /// <summary>
        /// Builds store filter groups from remoting groups, copying id, title, match type, each
        /// filter and each action. An empty input gives an empty array. A null input, or a group
        /// with null filters or actions, throws when foreach runs.
        /// </summary>
        private MailStore.ContentFilterGroup[] GetContentFilterGroups(ContentFilterGroup[] filterGroups)
        {
            ArrayList filterGroupList = new ArrayList();
            ArrayList filterList = new ArrayList();
            ArrayList actionList = new ArrayList();
            MailStore.ContentFilterGroup filterGroup;
            MailStore.ContentFilter2 filter;
            MailStore.ContentFilterAction2 action;

            foreach (ContentFilterGroup filterGroupInfo in filterGroups)
            {
                filterGroup = new MailStore.ContentFilterGroup(filterGroupInfo.id, filterGroupInfo.title);
                // Only Or is carried over explicitly. Every other match type becomes And.
                switch (filterGroupInfo.matchType)
                {
                    case ContentFilterGroupMatchType.Or:
                        filterGroup.matchType = MailStore.ContentFilterGroupMatchType.Or;
                        break;
                    default:
                        filterGroup.matchType = MailStore.ContentFilterGroupMatchType.And;
                        break;
                }
                // The two lists are reused for each group. This is safe because ArrayList.ToArray
                // copies the items into a new array before Clear runs for the next group.
                filterList.Clear();
                foreach (ContentFilter2 filterInfo in filterGroupInfo.filters)
                {
                    // Field and type are passed as their enum names, so the store constructor must
                    // accept these exact names.
                    filter = new MailStore.ContentFilter2(filterInfo.searchArguments, filterInfo.field.ToString(), filterInfo.type.ToString());
                    filter.wildCard = filterInfo.wildcard;
                    filter.ApplyLogicalNot = filterInfo.ApplyLogicalNot;
                    filterList.Add(filter);
                }
                // The typed ToArray produces a MailStore.ContentFilter2[], so the as cast always
                // succeeds here.
                filterGroup.filters = filterList.ToArray(typeof(MailStore.ContentFilter2)) as MailStore.ContentFilter2[];
                actionList.Clear();
                foreach (ContentFilterAction2 actionInfo in filterGroupInfo.actions)
                {
                    // Store actions take a leading boolean that the remoting action has no
                    // counterpart for; false is always passed.
                    action = new MailStore.ContentFilterAction2(false, actionInfo.type.ToString(), actionInfo.argument);
                    actionList.Add(action);
                }
                filterGroup.actions = actionList.ToArray(typeof(MailStore.ContentFilterAction2)) as MailStore.ContentFilterAction2[];

                filterGroupList.Add(filterGroup);
            }

            return filterGroupList.ToArray(typeof(MailStore.ContentFilterGroup)) as MailStore.ContentFilterGroup[];
        }

        /// <summary>
        /// Mirror of the method above, from store groups to remoting groups. Here the wildCard flag
        /// is copied to wildcard, and actions keep only type name and argument.
        /// </summary>
        private ContentFilterGroup[] GetContentFilterGroups(MailStore.ContentFilterGroup[] filterGroups)
        {
            ArrayList filterGroupList = new ArrayList();
            ArrayList filterList = new ArrayList();
            ArrayList actionList = new ArrayList();
            ContentFilterGroup filterGroup;
            ContentFilter2 filter;
            ContentFilterAction2 action;

            foreach (MailStore.ContentFilterGroup filterGroupInfo in filterGroups)
            {
                filterGroup = new ContentFilterGroup(filterGroupInfo.id, filterGroupInfo.title);
                // As in the other direction, any store match type other than Or is reported as
                // And.
                switch (filterGroupInfo.matchType)
                {
                    case MailStore.ContentFilterGroupMatchType.Or:
                        filterGroup.matchType = ContentFilterGroupMatchType.Or;
                        break;
                    default:
                        filterGroup.matchType = ContentFilterGroupMatchType.And;
                        break;
                }
                // Same reuse of the lists as above. Each group gets its own arrays because ToArray
                // copies.
                filterList.Clear();
                foreach (MailStore.ContentFilter2 filterInfo in filterGroupInfo.filters)
                {
                    filter = new ContentFilter2(filterInfo.searchArguments, filterInfo.field.ToString(), filterInfo.type.ToString());
                    filter.wildcard = filterInfo.wildCard;
                    filter.ApplyLogicalNot = filterInfo.ApplyLogicalNot;
                    filterList.Add(filter);
                }
                filterGroup.filters = filterList.ToArray(typeof(ContentFilter2)) as ContentFilter2[];
                actionList.Clear();
                foreach (MailStore.ContentFilterAction2 actionInfo in filterGroupInfo.actions)
                {
                    action = new ContentFilterAction2(actionInfo.type.ToString(), actionInfo.argument);
                    actionList.Add(action);
                }
                filterGroup.actions = actionList.ToArray(typeof(ContentFilterAction2)) as ContentFilterAction2[];

                filterGroupList.Add(filterGroup);
            }

            return filterGroupList.ToArray(typeof(ContentFilterGroup)) as ContentFilterGroup[];
        }

        /// <summary>
        /// Session-checked request for mailman to release memory. Whatever freeing happens is
        /// inside mailman.
        /// </summary>
        public void FreeMemory(string sessionStr)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            mailman.ManualFreeMemory();
        }

        /// <summary>
        /// Session-checked request for mailman to clean its cache.
        /// </summary>
        public void CleanCache(string sessionStr)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            mailman.ManualCleanCache();
        }

        #region Sharing
        /// <summary>
        /// Reports whether the item has at least one share that counts. For a calendar any share
        /// counts, Read-only ones included. For other items Read-only shares are skipped, so a
        /// mailbox shared only with Read access returns false.
        /// </summary>
        public bool IsItemShared(UserData owner, SharingItem item, string shareID)
        {
            if (!RemoteSecurity.IsSessionValid(owner.sessionStr))
                throw new SessionTimeOutException();

            ShareUser[] shareusers = null;
            // An unsupported SharingItem throws before any share data is read.
            switch (item)
            {
                case SharingItem.AddressBook:
                    shareusers = this.GetSharedUsersOfAddressBook(owner, shareID);
                    break;
                case SharingItem.Calendar:
                    shareusers = this.GetSharedUsersOfCalendar(owner, shareID);
                    break;
                case SharingItem.Mailbox:
                    shareusers = this.GetSharedUsersOfMailbox(owner, shareID);
                    break;
                case SharingItem.Tasks:
                    shareusers = this.GetSharedUsersOfTasks(owner, shareID);
                    break;
                case SharingItem.Notes:
                    shareusers = this.GetSharedUsersOfNotes(owner, shareID);
                    break;
                default:
                    throw new Exception("Unsupported share type.");
            }

            foreach (ShareUser shareuser in shareusers)
            {
                // Worked case: with shares of Read and then a non-Read access on an address book,
                // the Read share is skipped and the second returns true.
                if (item != SharingItem.Calendar && shareuser.Access == ShareAccess.Read)
                    continue;

                return true;
            }

            return false;
        }


        /// <summary>
        /// Finds a single share entry in the list from GetShareUsers, which also does the session
        /// check. When a group is requested, a group entry matches on its guid. Otherwise, or for
        /// entries without a group, the entry's user name is compared with shareuserID. Returns
        /// null if nothing matches.
        /// </summary>
        public ShareUser GetShareUser(UserData owner, SharingItem sharingItem, string shareID, string shareuserID, bool shareuserIsGroup)
        {
            foreach (ShareUser shareUser in this.GetShareUsers(owner, sharingItem, shareID))
            {
                // A group entry whose guid differs is skipped entirely, so it is never tested
                // against the user name.
                if (shareuserIsGroup && shareUser.Group != null)
                {
                    if (shareUser.Group.guid != shareuserID)
                        continue;

                    return shareUser;
                }

                if (shareUser.User != null && shareUser.User.userName == shareuserID)
                    return shareUser;
            }

            return null;
        }

        /// <summary>
        /// Session-checked dispatcher that routes to the helper for the item kind. Every helper
        /// returns an empty array, not null, when the domain or owner cannot be found.
        /// </summary>
        public ShareUser[] GetShareUsers(UserData owner, SharingItem sharingItem, string shareID)
        {
            if (!RemoteSecurity.IsSessionValid(owner.sessionStr))
                throw new SessionTimeOutException();

            switch (sharingItem)
            {
                case SharingItem.AddressBook:
                    return GetSharedUsersOfAddressBook(owner, shareID);
                case SharingItem.Calendar:
                    return GetSharedUsersOfCalendar(owner, shareID);
                case SharingItem.Mailbox:
                    return GetSharedUsersOfMailbox(owner, shareID);
                case SharingItem.Tasks:
                    return GetSharedUsersOfTasks(owner, shareID);
                case SharingItem.Notes:
                    return GetSharedUsersOfNotes(owner, shareID);
                default:
                    throw new Exception("Unknown shared item.");
            }
        }

        /// <summary>
        /// Lists the shares on the owner's address book. A share ID is looked up as a user group
        /// guid when flagged as a group, otherwise as a user name in the owner's domain. IDs that
        /// resolve to nothing are dropped.
        /// </summary>
        private ShareUser[] GetSharedUsersOfAddressBook(UserData owner, string shareID)
        {
            Domain d;
            if (!mailman.GetDomain(owner.domain, out d))
                return new ShareUser[0];

            User u = null;
            if (!d.GetUser(owner.userName, ref u))
                return new ShareUser[0];

            ArrayList shareUserList = new ArrayList();
            User su = null;
            // Share.Permission is translated to the remoting ShareAccess for each entry, so
            // callers never see store permission values.
            foreach (EvbeDex.ZallaLio.MailStore.Sharing.Share share in u.AddressBook.Shares)
            {
                if (share.IsShareuserUserGroup)
                {
                    MailStore.UserGroup g = d.UserGroups.GetUserGroup(share.ID);
                    if (g != null)
                        shareUserList.Add(new ShareUser(ObjectTranslator.ToRemotingUserGroup(g), ObjectTranslator.ToRemotingShareAccess(share.Permission))); 
                }
                else
                {
                    // The result of GetUser is not checked. Whether to add the entry is decided
                    // only by whether su is non-null afterwards.
                    d.GetUser(share.ID, ref su);

                    if (su != null)
                        shareUserList.Add(new ShareUser(ObjectTranslator.ToUserData(su, d.name), ObjectTranslator.ToRemotingShareAccess(share.Permission)));
                }
            }

            return (shareUserList.ToArray(typeof(ShareUser)) as ShareUser[]);
        }

        /// <summary>
        /// Same resolution as for the address book, but the shares are read from the calendar named
        /// "default". That is the calendar ShareCalendar writes to.
        /// </summary>
        private ShareUser[] GetSharedUsersOfCalendar(UserData owner, string shareID)
        {
            Domain d;
            if (!mailman.GetDomain(owner.domain, out d))
                return new ShareUser[0];

            User u = null;
            if (!d.GetUser(owner.userName, ref u))
                return new ShareUser[0];

            // The folder name "default" here must stay equal to the one in ShareCalendar, or new
            // shares would not show up in this list.
            EvbeDex.ZallaLio.MailStore.Calendaring.CalendarData calData = u.GetCalendarEventList("default");

            ArrayList shareUserList = new ArrayList();
            User su = null;
            foreach (EvbeDex.ZallaLio.MailStore.Sharing.Share share in calData.Shares)
            {
                if (share.IsShareuserUserGroup)
                {
                    MailStore.UserGroup g = d.UserGroups.GetUserGroup(share.ID);
                    if (g != null)
                        shareUserList.Add(new ShareUser(ObjectTranslator.ToRemotingUserGroup(g), ObjectTranslator.ToRemotingShareAccess(share.Permission)));
                }
                else
                {
                    d.GetUser(share.ID, ref su);

                    if (su != null)
                        shareUserList.Add(new ShareUser(ObjectTranslator.ToUserData(su, d.name), ObjectTranslator.ToRemotingShareAccess(share.Permission)));
                }
            }

            return (shareUserList.ToArray(typeof(ShareUser)) as ShareUser[]);
        }

        /// <summary>
        /// Lists the shares on one mailbox folder, found through the owner's MailboxManager by full
        /// email address. A missing manager, folder or domain gives an empty array.
        /// </summary>
        private ShareUser[] GetSharedUsersOfMailbox(UserData owner, string folderName)
        {
            MailboxManager mbm;
            if (!mailman.GetMailboxManager(owner.EmailAddress, out mbm))
                return new ShareUser[0];

            Mailbox curMailbox = mbm.GetMailbox(folderName);
            //don't check for a top-level mailbox here because the default domain sharing settings will be in that top-level mailbox
            if (curMailbox == null)
                return new ShareUser[0];

            Domain d;
            if (!mailman.GetDomain(owner.domain, out d))
                return new ShareUser[0];

            // Shares are loaded from the domain before Shares is read. Without this call the
            // folder's share list would not reflect the stored entries.
            curMailbox.LoadShares(d);

            ArrayList shareUserList = new ArrayList();
            ShareUser su;
            User user = null;
            foreach (EvbeDex.ZallaLio.MailStore.Sharing.Share share in curMailbox.Shares)
            {
                su = null;
                if (share.IsShareuserUserGroup)
                {
                    MailStore.UserGroup g = d.UserGroups.GetUserGroup(share.ID);
                    if (g != null)
                        su = new ShareUser(ObjectTranslator.ToRemotingUserGroup(g), ObjectTranslator.ToRemotingShareAccess(share.Permission));
                }
                else
                {
                    //The share.ID may be the email address
                    int pos = share.ID.IndexOf("@");
                    string userName = share.ID;
                    if (pos >= 0)
                        userName = share.ID.Substring(0, pos);
                    d.GetUser(userName, ref user);
                    if (user != null)
                        su = new ShareUser(ObjectTranslator.ToUserData(user, owner.domain), ObjectTranslator.ToRemotingShareAccess(share.Permission));
                }
                if (su != null)
                    shareUserList.Add(su);
            }

            return (shareUserList.ToArray(typeof(ShareUser)) as ShareUser[]);
        }

        /// <summary>
        /// Lists the shares on the owner's notes collection, fetched with an empty name. It uses
        /// the same group or user resolution as the mailbox helper.
        /// </summary>
        private ShareUser[] GetSharedUsersOfNotes(UserData owner, string taskID)
        {
            Domain d;
            if (!mailman.GetDomain(owner.domain, out d))
                return new ShareUser[0];

            User u = null;
            if (!d.GetUser(owner.userName, ref u))
                return new ShareUser[0];

            NoteCollection notes = u.GetNotes("");

            ArrayList shareUserList = new ArrayList();
            ShareUser su;
            User user = null;
            foreach (EvbeDex.ZallaLio.MailStore.Sharing.Share share in notes.Shares)
            {
                su = null;
                if (share.IsShareuserUserGroup)
                {
                    MailStore.UserGroup g = d.UserGroups.GetUserGroup(share.ID);
                    if (g != null)
                    {
                        su = new ShareUser(ObjectTranslator.ToRemotingUserGroup(g), ObjectTranslator.ToRemotingShareAccess(share.Permission));
                        shareUserList.Add(su);
                    }
                }
                else
                {
                    int pos = share.ID.IndexOf("@");
                    string userName = share.ID;
                    // Here pos must be above zero. For example, "jo@x" becomes "jo", while an ID
                    // starting with '@' is looked up unchanged.
                    if (pos > 0)
                        userName = share.ID.Substring(0, pos);

                    d.GetUser(userName, ref user);
                    if (user != null)
                    {
                        su = new ShareUser(ObjectTranslator.ToUserData(user, owner.domain), ObjectTranslator.ToRemotingShareAccess(share.Permission));
                        shareUserList.Add(su);
                    }
                }
            }

            return (shareUserList.ToArray(typeof(ShareUser)) as ShareUser[]);
        }

        /// <summary>
        /// Same as the notes helper, but it reads the shares of the task list fetched with an empty
        /// name.
        /// </summary>
        private ShareUser[] GetSharedUsersOfTasks(UserData owner, string taskID)
        {
            Domain d;
            if (!mailman.GetDomain(owner.domain, out d))
                return new ShareUser[0];

            User u = null;
            if (!d.GetUser(owner.userName, ref u))
                return new ShareUser[0];

            MailStore.TaskData tasks = u.GetTaskList("");

            ArrayList shareUserList = new ArrayList();
            ShareUser su;
            User user = null;
            foreach (EvbeDex.ZallaLio.MailStore.Sharing.Share share in tasks.Shares)
            {
                su = null;
                if (share.IsShareuserUserGroup)
                {
                    MailStore.UserGroup g = d.UserGroups.GetUserGroup(share.ID);
                    if (g != null)
                    {
                        su = new ShareUser(ObjectTranslator.ToRemotingUserGroup(g), ObjectTranslator.ToRemotingShareAccess(share.Permission));
                        shareUserList.Add(su);
                    }
                }
                else
                {
                    int pos = share.ID.IndexOf("@");
                    string userName = share.ID;
                    // As in the notes helper, only an '@' after the first character splits the ID.
                    if (pos > 0)
                        userName = share.ID.Substring(0, pos);

                    d.GetUser(userName, ref user);
                    if (user != null)
                    {
                        su = new ShareUser(ObjectTranslator.ToUserData(user, owner.domain), ObjectTranslator.ToRemotingShareAccess(share.Permission));
                        shareUserList.Add(su);
                    }
                }
            }

            return (shareUserList.ToArray(typeof(ShareUser)) as ShareUser[]);
        }

        /// <summary>
        /// Session-checked entry point that adds shares to one of the owner's items. The domain is
        /// resolved once and handed to the per-item method. Each entry in shareusers becomes one
        /// stored share.
        /// </summary>
        public void ShareItem(UserData itemOwner, SharingItem sharingItem, string shareID, ShareUser[] shareusers)
        {
            if (!RemoteSecurity.IsSessionValid(itemOwner.sessionStr))
                throw new SessionTimeOutException();

            Domain d;
            // Any exception from the domain lookup is replaced by a generic "Domain does not
            // exist." message. Its boolean result is not tested here.
            try
            {
                mailman.GetDomain(itemOwner.domain, out d);
            }
            catch
            {
                throw new Exception("Domain does not exist.");
            }

            switch (sharingItem)
            {
                case SharingItem.AddressBook:
                    ShareAddressBook(itemOwner, d, shareID, shareusers);
                    break;
                case SharingItem.Calendar:
                    ShareCalendar(itemOwner, d, shareID, shareusers);
                    break;
                case SharingItem.Mailbox:
                    ShareMailbox(itemOwner, d, shareID, shareusers);
                    break;
                case SharingItem.Tasks:
                    ShareTask(itemOwner, d, shareID, shareusers);
                    break;
                case SharingItem.Notes:
                    ShareNotes(itemOwner, d, shareID, shareusers);
                    break;
                default:
                    throw new Exception("Unknown shared item.");
            }
        }

        /// <summary>
        /// Adds one share per entry to the owner's address book, then saves it. A group entry
        /// stores the group guid, and a user entry stores the user name.
        /// </summary>
        private void ShareAddressBook(UserData itemOwner, Domain domain, string shareID, ShareUser[] shareusers)
        {
            User u = null;
            domain.GetUser(itemOwner.userName, ref u);

            foreach (ShareUser shareuser in shareusers)
            {
                // An entry counts as a group whenever Group is set. Otherwise User must be set, or
                // reading userName throws.
                bool isGroup = shareuser.Group != null;
                string userID = isGroup ? shareuser.Group.guid : shareuser.User.userName;

                EvbeDex.ZallaLio.MailStore.Sharing.Share s = new EvbeDex.ZallaLio.MailStore.Sharing.Share(userID, isGroup, ObjectTranslator.ToMailstoreSharingPermission(shareuser.Access));
                u.AddressBook.AddShare(s);
            }

            // The address book is saved before the domain sharing info is updated, so the domain
            // step runs against data that is already stored.
            u.SaveAddressBook();
            this.UpdateDomainSharingInfo(domain, itemOwner);
        }

        /// <summary>
        /// Adds shares to the owner's "default" calendar in the same way as for the address book,
        /// then saves the calendar and updates the domain sharing info.
        /// </summary>
        private void ShareCalendar(UserData itemOwner, Domain domain, string shareID, ShareUser[] shareusers)
        {
            User u = null;
            domain.GetUser(itemOwner.userName, ref u);
            //at this time we don't allow sharing from a shared calendar so we should always be working with a folder named "default"
            EvbeDex.ZallaLio.MailStore.Calendaring.CalendarData calData = u.GetCalendarEventList("default");

            foreach (ShareUser shareuser in shareusers)
            {
                bool isGroup = shareuser.Group != null;
                string userID = isGroup ? shareuser.Group.guid : shareuser.User.userName;

                EvbeDex.ZallaLio.MailStore.Sharing.Share s = new EvbeDex.ZallaLio.MailStore.Sharing.Share(userID, isGroup, ObjectTranslator.ToMailstoreSharingPermission(shareuser.Access));
                calData.AddShare(s);
            }

            // Until Save runs, the shares exist only on calData. GetSharedUsersOfCalendar reloads
            // the calendar, so unsaved shares would not be listed.
            calData.Save();

            this.UpdateDomainSharingInfo(domain, itemOwner);
        }
        #endregion
    }
}
