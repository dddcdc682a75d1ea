/*
 * Manages cross-user sharing for a mail service object that derives from MarshalByRefObject, so
 * remoting clients call it by reference rather than receiving a copy. The ConnectToShared methods
 * resolve the owner and the shared item, then test each of the item's shares with
 * IsUserAllowedAccessToShare. The first share that grants access adds a ShareConnector to the
 * requesting user. DisconnectFromShare checks the session, removes one matching connector and
 * saves the user. UpdateDomainSharingInfo scans all of an owner's shareable items to decide
 * whether the domain lists that owner as a sharing user. A nested comparer orders messages by
 * date, newest first.
 */
namespace EvbeDex.ZallaLio.Remoting
{
    using System;
    using System.Collections;
    using System.Data.SqlClient;
    using System.Management;
    using System.Runtime.Remoting;
    using System.Runtime.Remoting.Channels;
    using System.Runtime.Remoting.Channels.Ipc;
    using System.Runtime.Remoting.Lifetime;
    using System.Security.Principal;

    public partial class Mail : MarshalByRefObject, EvbeDex.ZallaLio.Remoting.IMail
    {
        // Fields
        private object globalUpdateLockObj = new object();
        /// <summary>
        /// Static, so one cache is shared by every Mail instance in the process; it starts as an
        /// empty array, not null.
        /// </summary>
        private static DriveData[] driveDataCache = new DriveData[0];
        private static int currentCPU = -1;
        /// <summary>
        /// Static lock object, shared across instances like the cache it is named for.
        /// </summary>
        private static object driveDataCacheLocker = new object();

        // Methods
        public  Mail()
        {
        }

        /// <summary>
        /// Links the user to the owner's mail folder whose id is connector.ItemID. It returns false
        /// when the folder cannot be loaded or when no share on it grants access. The connector
        /// stores the folder's real name, not the requested id.
        /// </summary>
        private bool ConnectToSharedFolder(EvbeDex.ZallaLio.MailStore.Domain domain, EvbeDex.ZallaLio.MailStore.User user, EvbeDex.ZallaLio.Remoting.Sharing.ShareConnectorData connector)
        {
            EvbeDex.ZallaLio.MailStore.User user2 = null;
            domain.GetUser(connector.OwnerUsername, ref user2);
            EvbeDex.ZallaLio.MailStore.Mailbox sharedMailbox = this.GetSharedMailbox(domain, user2, connector.ItemID);
            if (sharedMailbox == null)
            {
                // GetSharedMailbox returns null when the folder lookup or share loading throws, so
                // both of those failures end here instead of propagating.
                return false;
            }
            foreach (EvbeDex.ZallaLio.MailStore.Sharing.Share share in sharedMailbox.Shares)
            {
                // Shares are tested in order; only the first one that grants access is used, so at
                // most one connector is added per call.
                if (this.IsUserAllowedAccessToShare(user, share, EvbeDex.ZallaLio.Remoting.Sharing.SharingItem.MailFolder, domain))
                {
                    EvbeDex.ZallaLio.MailStore.Sharing.ShareConnector connector2 = new EvbeDex.ZallaLio.MailStore.Sharing.ShareConnector();
                    connector2.ItemOriginalName = sharedMailbox.Name;
                    connector2.ItemFriendlyName = connector.FriendlyName;
                    connector2.OwnerUsername = user2.UserName;
                    connector2.Type = EvbeDex.ZallaLio.MailStore.Sharing.ShareType.MailFolder;
                    user.AddShareConnector(connector2);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same flow as ConnectToSharedFolder, but for the owner's task list, which is fetched with
        /// an empty name argument rather than by connector.ItemID.
        /// </summary>
        private bool ConnectToSharedTasks(EvbeDex.ZallaLio.MailStore.Domain domain, EvbeDex.ZallaLio.MailStore.User user, EvbeDex.ZallaLio.Remoting.Sharing.ShareConnectorData connector)
        {
            EvbeDex.ZallaLio.MailStore.User user2 = null;
            domain.GetUser(connector.OwnerUsername, ref user2);
            EvbeDex.ZallaLio.MailStore.TaskData taskList = user2.GetTaskList("");
            foreach (EvbeDex.ZallaLio.MailStore.Sharing.Share share in taskList.Shares)
            {
                if (this.IsUserAllowedAccessToShare(user, share, EvbeDex.ZallaLio.Remoting.Sharing.SharingItem.Tasks, domain))
                {
                    EvbeDex.ZallaLio.MailStore.Sharing.ShareConnector connector2 = new EvbeDex.ZallaLio.MailStore.Sharing.ShareConnector();
                    // The stored original name carries a "Tasks_" prefix ahead of the list's name,
                    // so it differs from the bare task list name.
                    connector2.ItemOriginalName = "Tasks_" + taskList.Name;
                    connector2.ItemFriendlyName = connector.FriendlyName;
                    connector2.OwnerUsername = user2.UserName;
                    connector2.Type = EvbeDex.ZallaLio.MailStore.Sharing.ShareType.Tasks;
                    user.AddShareConnector(connector2);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same flow for the owner's notes collection. The stored original name is the fixed text
        /// "Notes_", with no item name after it.
        /// </summary>
        private bool ConnectToSharedNotes(EvbeDex.ZallaLio.MailStore.Domain domain, EvbeDex.ZallaLio.MailStore.User user, EvbeDex.ZallaLio.Remoting.Sharing.ShareConnectorData connector)
        {
            EvbeDex.ZallaLio.MailStore.User user2 = null;
            domain.GetUser(connector.OwnerUsername, ref user2);
            EvbeDex.ZallaLio.MailStore.NoteCollection notes = user2.GetNotes("");
            foreach (EvbeDex.ZallaLio.MailStore.Sharing.Share share in notes.Shares)
            {
                if (this.IsUserAllowedAccessToShare(user, share, EvbeDex.ZallaLio.Remoting.Sharing.SharingItem.Notes, domain))
                {
                    EvbeDex.ZallaLio.MailStore.Sharing.ShareConnector connector2 = new EvbeDex.ZallaLio.MailStore.Sharing.ShareConnector();
                    connector2.ItemOriginalName = "Notes_";
                    connector2.ItemFriendlyName = connector.FriendlyName;
                    connector2.OwnerUsername = user2.UserName;
                    connector2.Type = EvbeDex.ZallaLio.MailStore.Sharing.ShareType.Notes;
                    user.AddShareConnector(connector2);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Removes the caller's connector to another user's item. The session is checked before any
        /// store access, and an expired session raises SessionTimeOutException.
        /// </summary>
        public void DisconnectFromShare(EvbeDex.ZallaLio.Remoting.UserData smUser, string owner, EvbeDex.ZallaLio.Remoting.Sharing.SharingItem type, string itemID)
        {
            EvbeDex.ZallaLio.MailStore.Domain domain;
            EvbeDex.ZallaLio.MailStore.User user = null;
            if (!RemoteSecurity.IsSessionValid(smUser.sessionStr))
            {
                throw new SessionTimeOutException();
            }
            mailman.GetDomain(smUser.domain, out domain);
            domain.GetUser(smUser.userName, ref user);
            foreach (EvbeDex.ZallaLio.MailStore.Sharing.ShareConnector connector in user.ShareConnectors)
            {
                // The owner comparison ignores case and the item type is mapped to the remoting
                // enum before comparing, but itemID must match ItemOriginalName exactly, including
                // case. For tasks that means passing the prefixed "Tasks_" name.
                if (((connector.OwnerUsername.ToLowerInvariant() == owner.ToLowerInvariant()) && (ObjectTranslator.ToRemotingSharingItem(connector.Type) == type)) && (connector.ItemOriginalName == itemID))
                {
                    user.RemoveShareConnector(connector.Key);
                    // Stops at the first match, so only one connector is removed even if
                    // duplicates exist.
                    break;
                }
            }
            // Both saves run whether or not a connector was removed.
            user.SaveAddressBook();
            user.Save();
        }

        /// <summary>
        /// Builds the owner's address as UserName + "@" + domain.name. A missing mailbox manager
        /// throws, but any exception while getting the folder or loading its shares yields null.
        /// </summary>
        private EvbeDex.ZallaLio.MailStore.Mailbox GetSharedMailbox(EvbeDex.ZallaLio.MailStore.Domain domain, EvbeDex.ZallaLio.MailStore.User owner, string folder)
        {
            EvbeDex.ZallaLio.MailStore.MailboxManager manager;
            if (!mailman.GetMailboxManager(owner.UserName + "@" + domain.name, out manager))
            {
                throw new Exception("Failed to list folders in mailbox. Mailbox not found.");
            }
            try
            {
                EvbeDex.ZallaLio.MailStore.Mailbox mailbox = manager.GetMailbox(folder);
                if (mailbox != null)
                {
                    // Shares are loaded only for a found folder; a null folder is returned as is.
                    mailbox.LoadShares(domain);
                }
                return mailbox;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Variant keyed by the owner's EmailAddress and domain from UserData. It has no catch, so
        /// errors from GetMailbox or LoadShares reach the caller.
        /// </summary>
        private EvbeDex.ZallaLio.MailStore.Mailbox GetSharedMailbox(EvbeDex.ZallaLio.Remoting.UserData owner, string folder)
        {
            EvbeDex.ZallaLio.MailStore.MailboxManager manager;
            if (!mailman.GetMailboxManager(owner.EmailAddress, out manager))
            {
                throw new Exception("Failed to list folders in mailbox. Mailbox not found.");
            }
            EvbeDex.ZallaLio.MailStore.Domain domain;
            mailman.GetDomain(owner.domain, out domain);
            EvbeDex.ZallaLio.MailStore.Mailbox mailbox = manager.GetMailbox(folder);
            mailbox.LoadShares(domain);
            return mailbox;
        }

        /// <summary>
        /// Group shares grant access through group membership; other shares grant it when share.ID
        /// resolves to the same user by Guid, compared without case. In both paths NoAccess always
        /// denies, and AppendOnly allows access only when the item is CalendarEvents.
        /// </summary>
        private bool IsUserAllowedAccessToShare(EvbeDex.ZallaLio.MailStore.User user, EvbeDex.ZallaLio.MailStore.Sharing.Share share, EvbeDex.ZallaLio.Remoting.Sharing.SharingItem item, EvbeDex.ZallaLio.MailStore.Domain domain)
        {
            if (share.IsShareuserUserGroup)
            {
                EvbeDex.ZallaLio.MailStore.UserGroup group = domain.UserGroups.GetUserGroup(share.ID);
                // Example: a group share with AppendOnly on a mail folder fails the last test,
                // because the item is not CalendarEvents and the permission is AppendOnly.
                if ((((group != null) && this.IsUserInGroup(group, user)) && (share.Permission != EvbeDex.ZallaLio.MailStore.Sharing.SharingPermission.NoAccess)) && ((item == EvbeDex.ZallaLio.Remoting.Sharing.SharingItem.CalendarEvents) || (share.Permission != EvbeDex.ZallaLio.MailStore.Sharing.SharingPermission.AppendOnly)))
                {
                    return true;
                }
                return false;
            }
            // Only text before the first "@" is used as the user name. An "@" at position 0 gives
            // index 0, so the whole ID is looked up.
            int index = share.ID.IndexOf("@");
            string username = (index > 0) ? share.ID.Substring(0, index) : share.ID;
            EvbeDex.ZallaLio.MailStore.User user3 = null;
            domain.GetUser(username, ref user3);
            // A share ID naming no user in this domain leaves user3 null, which denies access.
            return ((((user3 != null) && (user3.Guid.ToLowerInvariant() == user.Guid.ToLowerInvariant())) && (share.Permission != EvbeDex.ZallaLio.MailStore.Sharing.SharingPermission.NoAccess)) && ((item == EvbeDex.ZallaLio.Remoting.Sharing.SharingItem.CalendarEvents) || (share.Permission != EvbeDex.ZallaLio.MailStore.Sharing.SharingPermission.AppendOnly)));
        }

        private bool IsUserInGroup(EvbeDex.ZallaLio.MailStore.UserGroup group, EvbeDex.ZallaLio.MailStore.User user)
        {
            // Passes the user's domain-admin flag through, so how admins are treated is decided by
            // UserGroup.Contains.
            return group.Contains(user.UserName, user.Security.isDomainAdmin);
        }

        /// <summary>
        /// Resolves the UserData owner to a store User and runs the full scan below.
        /// </summary>
        private void UpdateDomainSharingInfo(EvbeDex.ZallaLio.MailStore.Domain domain, EvbeDex.ZallaLio.Remoting.UserData shareOwner)
        {
            EvbeDex.ZallaLio.MailStore.User user = null;
            domain.GetUser(shareOwner.userName, ref user);
            this.UpdateDomainSharingInfo(domain, user);
        }

        /// <summary>
        /// Decides whether the owner still shares anything. It checks the address book, calendar,
        /// task list, notes and then each mail folder in that order. Any share whose permission is
        /// not NoAccess sets the flag, and later categories are skipped once it is set.
        /// </summary>
        private void UpdateDomainSharingInfo(EvbeDex.ZallaLio.MailStore.Domain domain, EvbeDex.ZallaLio.MailStore.User shareOwner)
        {
            bool flag = false;
            EvbeDex.ZallaLio.MailStore.AddressBook addressBook = shareOwner.AddressBook;
            foreach (EvbeDex.ZallaLio.MailStore.Sharing.Share share in addressBook.Shares)
            {
                if (share.Permission != EvbeDex.ZallaLio.MailStore.Sharing.SharingPermission.NoAccess)
                {
                    flag = true;
                    break;
                }
            }
            if (!flag)
            {
                EvbeDex.ZallaLio.MailStore.Calendaring.CalendarData data = shareOwner.GetCalendarEventList("");
                foreach (EvbeDex.ZallaLio.MailStore.Sharing.Share share2 in data.Shares)
                {
                    if (share2.Permission != EvbeDex.ZallaLio.MailStore.Sharing.SharingPermission.NoAccess)
                    {
                        flag = true;
                        break;
                    }
                }
            }
            if (!flag)
            {
                EvbeDex.ZallaLio.MailStore.TaskData taskList = shareOwner.GetTaskList("");
                foreach (EvbeDex.ZallaLio.MailStore.Sharing.Share share3 in taskList.Shares)
                {
                    if (share3.Permission != EvbeDex.ZallaLio.MailStore.Sharing.SharingPermission.NoAccess)
                    {
                        flag = true;
                        break;
                    }
                }
            }
            if (!flag)
            {
                EvbeDex.ZallaLio.MailStore.NoteCollection notes = shareOwner.GetNotes("");
                foreach (EvbeDex.ZallaLio.MailStore.Sharing.Share share4 in notes.Shares)
                {
                    if (share4.Permission != EvbeDex.ZallaLio.MailStore.Sharing.SharingPermission.NoAccess)
                    {
                        flag = true;
                        break;
                    }
                }
            }
            if (!flag)
            {
                EvbeDex.ZallaLio.MailStore.MailboxManager manager;
                // Mail folders are checked last because each one must be fetched and have its
                // shares loaded, which is the most costly step.
                mailman.GetMailboxManager(domain.name, shareOwner.UserName, out manager);
                foreach (EvbeDex.ZallaLio.MailStore.MailboxInfo info in manager.MailboxNames)
                {
                    EvbeDex.ZallaLio.MailStore.Mailbox mailbox = manager.GetMailbox(info.name);
                    mailbox.LoadShares(domain);
                    foreach (EvbeDex.ZallaLio.MailStore.Sharing.Share share5 in mailbox.Shares)
                    {
                        if (share5.Permission != EvbeDex.ZallaLio.MailStore.Sharing.SharingPermission.NoAccess)
                        {
                            flag = true;
                            // This break leaves only the inner share loop; the outer loop still
                            // fetches and loads the remaining folders.
                            break;
                        }
                    }
                }
            }
            // An owner with at least one active share is added to the domain's sharing users;
            // otherwise the owner is removed.
            if (flag)
            {
                domain.AddSharingUser(shareOwner);
            }
            else
            {
                domain.RemoveSharingUser(shareOwner);
            }
            // The domain sharing config and the owner are saved on every call, even if membership
            // did not change.
            domain.SaveSharingConfig();
            shareOwner.Save();
        }

        // Nested Types
        public class MailMessageDateComparer : IComparer
        {
            // Methods
            int IComparer.Compare(object two, object one)
            {
                // The arguments are compared in reverse order, which gives descending order by
                // InternalDate. Example: if two is dated earlier than one, the result is positive,
                // so two sorts after one and newer messages come first.
                return DateTime.Compare(((EvbeDex.ZallaLio.MailStore.MailMessage)one).InternalDate, ((EvbeDex.ZallaLio.MailStore.MailMessage)two).InternalDate);
            }
        }

    }
}
