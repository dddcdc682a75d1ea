using System;
using System.Net;
using System.Collections;
using EvbeDex.ZallaLio.Remoting;

namespace QualeLio.HelperClasses
{
	/// <summary>Wrap a remote call and give it time to start up again if it's been a while since they've went to the site.</summary>
	public partial class RemoteWrapper
	{

		#region Removing Mail List Subscribers
		/// <summary>This will take a subset of the list type and remove the list
		/// of emails from it.</summary>
		/// <param name="usr">Session User Info</param>
		/// <param name="listAddress">The address of the mail list</param>
		/// <param name="subscribers">An array of addresses of the subscribers</param>
		/// <param name="listType">Which list to remove the people from.</param>
		public static void RemoveMailListSubscribers(UserData usr, string listAddress, string[] subscribers, ListTypes listType)
		{
			// If the server session has expired, the whole operation is redone once under a fresh
			// login; a second timeout is not caught and reaches the caller.
			try
			{
				// Subscribers and digest subscribers have removal calls of their own, while the
				// poster and kill lists can only be read and written whole, so for those the new
				// list is built here.
				if (listType == ListTypes.ListSubscribers)
					RemoteMail.RemoveMailListSubscribers(usr.sessionStr, listAddress, subscribers);
				else if (listType == ListTypes.DigestSubscribers)
					RemoteMail.RemoveMailListDigestSubscribers(usr.sessionStr, listAddress, subscribers);
				else if (listType == ListTypes.PosterList)
				{
					// Get the current list
					string[] subs = RemoteMail.GetMailListPosterList(usr.sessionStr, listAddress);
					// The copy is edited while the loop walks the original array, so removing
					// entries never changes the collection being enumerated.
					ArrayList curSubs = new ArrayList(subs.Length);
					curSubs.AddRange(subs);
					
					// Remove them from the list
					foreach(string subInList in subs)
						foreach(string subToRemove in subscribers)
							if (string.Compare(subInList, subToRemove, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
								curSubs.Remove(subInList);
					
					// Set the new list
					RemoteMail.SetMailListPosterList(usr.sessionStr, listAddress, (string[])curSubs.ToArray(typeof(string)));
				}
				else if (listType == ListTypes.KillList)
				{
					// Get the current list
					string[] subs = RemoteMail.GetMailListKillList(usr.sessionStr, listAddress);
					ArrayList curSubs = new ArrayList(subs.Length);
					curSubs.AddRange(subs);
					
					// Remove them from the list
					foreach(string subInList in subs)
						foreach(string subToRemove in subscribers)
							if (string.Compare(subInList, subToRemove, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
								curSubs.Remove(subInList);
					
					// Set the new list
					RemoteMail.SetMailListKillList(usr.sessionStr, listAddress, (string[])curSubs.ToArray(typeof(string)));
				}
				else
                    throw new Exception("Unknown ListType: " + listType.ToString());
			}
			catch (SessionTimeOutException)
			{
				// Start the session again
				usr = Login(usr.EmailAddress, usr.password);

				// The retry does the read, filter and write again from the start, so a list read
				// before the timeout is never written back.
				if (listType == ListTypes.ListSubscribers)
					RemoteMail.RemoveMailListSubscribers(usr.sessionStr, listAddress, subscribers);
				else if (listType == ListTypes.DigestSubscribers)
					RemoteMail.RemoveMailListDigestSubscribers(usr.sessionStr, listAddress, subscribers);
				else if (listType == ListTypes.PosterList)
				{
					// Get the current list
					string[] subs = RemoteMail.GetMailListPosterList(usr.sessionStr, listAddress);
					ArrayList curSubs = new ArrayList(subs.Length);
					curSubs.AddRange(subs);
					
					// Remove them from the list
					foreach(string subInList in subs)
						foreach(string subToRemove in subscribers)
							if (string.Compare(subInList, subToRemove, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
								curSubs.Remove(subInList);
					
					// Set the new list
					RemoteMail.SetMailListPosterList(usr.sessionStr, listAddress, (string[])curSubs.ToArray(typeof(string)));
				}
				else if (listType == ListTypes.KillList)
				{
					// Get the current list
					string[] subs = RemoteMail.GetMailListKillList(usr.sessionStr, listAddress);
					ArrayList curSubs = new ArrayList(subs.Length);
					curSubs.AddRange(subs);
					
					// Remove them from the list
					foreach(string subInList in subs)
						foreach(string subToRemove in subscribers)
							if (string.Compare(subInList, subToRemove, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
								curSubs.Remove(subInList);
					
					// Set the new list
					RemoteMail.SetMailListKillList(usr.sessionStr, listAddress, (string[])curSubs.ToArray(typeof(string)));
				}
				else
                    throw new Exception("Unknown ListType: " + listType.ToString());
			}

		}
		#endregion
		#region Server Stuff
		/// <summary>
		/// Any failure gives an empty array rather than an exception, so callers cannot tell an
		/// error from a server with no addresses. No login retry is tried, and the user argument is
		/// not used.
		/// </summary>
		public static IPAddress[] GetIPs(UserData USER)
		{
			// This empty array is what the caller receives when the remote call throws.
			IPAddress[] ips = new IPAddress[0];

			try
			{
				ips = RemoteServers.GetIpList();
			}
			catch{}

			return ips;
		}

		/// <summary>
		/// Unlike most wrappers here, any exception brings on a new login and one retry, not just a
		/// session timeout. An error from the retry is passed on to the caller.
		/// </summary>
		public static void KillImapSession(UserData USER, string sessionId)
		{
			try
			{
				RemoteServers.KillImapSession(USER.sessionStr, sessionId);
			}
			catch
			{
				USER = Login(USER.EmailAddress, USER.password);
				RemoteServers.KillImapSession(USER.sessionStr, sessionId);
			}
		}

		/// <summary>
		/// Any exception brings on a new login and one more call. The empty array is only returned
		/// when the remote call itself returns none.
		/// </summary>
		public static EvbeDex.ZallaLio.Remoting.LoggedInUserInfo[] GetImapLoggedInUsers(UserData USER)
		{
			EvbeDex.ZallaLio.Remoting.LoggedInUserInfo[] loggedInUsers = new EvbeDex.ZallaLio.Remoting.LoggedInUserInfo[0];

			try
			{
				loggedInUsers = RemoteServers.GetImapLoggedInUsers(USER.sessionStr);
			}
			catch
			{
				USER = Login(USER.EmailAddress, USER.password);
				loggedInUsers = RemoteServers.GetImapLoggedInUsers(USER.sessionStr);
			}

			return loggedInUsers;
		}
        #endregion

        #region Ip Access

        /// <summary>
        /// This gets the ip access info from the service
        /// </summary>
        /// <param name="USER">The user requesting this service.</param>
        /// <param name="serverType">Which server to get the ip access for.</param>
        /// <returns>The ip access info.</returns>
        public static IPAccessData[] GetIpAccess(UserData USER, ServerType serverType)
		{
			// Reads the access list for one server type. A session timeout is retried once after a
			// new login.
			try
			{
				return RemoteMail.GetIpAccess(USER.sessionStr, serverType);
			}
			catch (SessionTimeOutException)
			{
				// Start the session again
				USER = Login(USER.EmailAddress, USER.password);
				return RemoteMail.GetIpAccess(USER.sessionStr, serverType);
			}
		}

		/// <summary>
		/// Sets the ip access of a particular server.
		/// </summary>
		/// <param name="USER">User setting this.</param>
		/// <param name="ipAccessDataArr">Data to set.</param>
		/// <param name="serverType">Server to set.</param>
		public static void SetIpAccess(UserData USER, IPAccessData[] ipAccessDataArr, ServerType serverType)
		{
			// The array is passed in as the whole new setting for that server type.
			try
			{
				RemoteMail.SetIpAccess(USER.sessionStr, ipAccessDataArr, serverType);
			}
			catch(SessionTimeOutException)
			{
				USER = Login(USER.EmailAddress, USER.password);
				RemoteMail.SetIpAccess(USER.sessionStr, ipAccessDataArr, serverType);
			}
		}

		/// <summary>
		/// Gets the Temporary IP blocking list
		/// </summary>
		/// <param name="USER"></param>
		/// <returns></returns>
		public static TemporaryIPBlockingData[] GetTemporaryIPBlockingList(UserData USER)
		{
			try
			{
				return RemoteMail.GetTemporaryIPBlockingList(USER.sessionStr);
			}
			catch (SessionTimeOutException)
			{
				// Start the session again
				USER = Login(USER.EmailAddress, USER.password);
				return RemoteMail.GetTemporaryIPBlockingList(USER.sessionStr);
			}
		}

		/// <summary>
		/// The array passed in becomes the whole temporary blocking list on the server.
		/// </summary>
		public static void SetTemporaryIPBlockingList(UserData USER, TemporaryIPBlockingData[] tbd)
		{
			try
			{
				RemoteMail.SetTemporaryIPBlockingList(USER.sessionStr, tbd);
			}
			catch(SessionTimeOutException)
			{
				USER = Login(USER.EmailAddress, USER.password);
				RemoteMail.SetTemporaryIPBlockingList(USER.sessionStr, tbd);
			}
		}

		#endregion

		#region Message Stuff
		/// <summary>
		/// The user's session is used for the call, while the mailbox is the one named by email,
		/// which may belong to someone else.
		/// </summary>
		public static string GetFullMessageText(UserData USER, string email, string folder, uint uid)
		{	
			try
			{
                return RemoteMail.GetFullMessageText(USER.sessionStr, email, folder, uid);
			}
			catch (SessionTimeOutException)
			{
				USER = Login(USER.EmailAddress, USER.password);

                return RemoteMail.GetFullMessageText(USER.sessionStr, email, folder, uid);
			}
		}


		/// <summary>
		/// Acts on the folder as a whole, with no message ids, so it moves whatever the server
		/// already holds marked as deleted in that folder.
		/// </summary>
		public static void MoveMessagesToDeletedItems(UserData USER, string email, string folder)
		{
			try
			{
				RemoteMail.MoveMessagesToDeletedItems(USER.sessionStr, email, folder);
			}
			catch (SessionTimeOutException)
			{
				// Start the session again
				USER = Login(USER.EmailAddress, USER.password);
				RemoteMail.MoveMessagesToDeletedItems(USER.sessionStr, email, folder);
			}
		}
		#endregion

		#region Domain Stuff
		/// <summary>
		/// Only a session timeout is retried; other errors, such as a clash with an existing name,
		/// reach the caller.
		/// </summary>
		public static void RenameDomain(UserData USER, string oldName, string newName)
		{
			try
			{
				RemoteMail.RenameDomain(USER.sessionStr, oldName, newName);
			}
			catch (SessionTimeOutException)
			{
				// Start the session again
				USER = Login(USER.EmailAddress, USER.password);
				RemoteMail.RenameDomain(USER.sessionStr, oldName, newName);
			}
		}
		#endregion

		#region Address Book Stuff

        /// <summary>
        /// Adds one contact by wrapping it in a one-item array.
        /// </summary>
        [Obsolete]
        public static void AddContact(UserData USER, string email, ContactData cd)
		{
            RemoteWrapper.AddContacts(USER, email, new ContactData[] { cd });
		}

        [Obsolete]
        public static void AddContacts(UserData USER, string email, ContactData[] newContacts)
		{
			// Read, append, write: the stored book is replaced by the old contacts followed by the
			// new ones. Duplicates are not filtered out, and any change made elsewhere between the
			// read and the write is lost.
			ContactData[] curContacts = GetAddressBook(USER, email);
			ContactData[] newContactsList = new ContactData[curContacts.Length+newContacts.Length];
			curContacts.CopyTo(newContactsList,0);
			newContacts.CopyTo(newContactsList,curContacts.Length);

            SetAddressBook(USER, email, newContactsList, null, null);
		}
		#endregion

        /// <summary>
        /// Deletes a message.
        /// </summary>
        /// <param name="USER">User session info.</param>
        /// <param name="ownerEmail">Owner's email address.</param>
        /// <param name="folder">Folder name.</param>
        /// <param name="uid">Message Uid</param>
        public static void DeleteMessage(UserData USER, string ownerEmail, string folder, uint uid, bool DoNotMove)
        {
            // A single message goes through the same path as a batch, so the rules for the delete
            // option, Deleted Items, Junk E-mail and drafts all still apply.
            DeleteMessages(USER, ownerEmail, folder, new uint[] { uid }, DoNotMove);
        }

		/// <summary>
		/// Deletes a set of messages and moves them to the deleted items folder.
		/// </summary>
		/// <param name="USER">User session info.</param>
		/// <param name="ownerEmail">Owner's email address.</param>
		/// <param name="folder">Folder name.</param>
		/// <param name="uids">Message Uids</param>
		public static void DeleteMessages(UserData USER, string ownerEmail, string folder, uint[] uids, bool DoNotMove)
		{
			// Get delete option... 
			DeleteOptionType deleteOption = GetUsersMailSettings(USER, ownerEmail).deleteOption;
			
			// If this email is already in deleted items or in junk mail, just expunge it
			bool isDeletedItems = (folder.ToLower(System.Globalization.CultureInfo.InvariantCulture) == "deleted items");
			// Folder names are matched without case under the invariant culture. The "drafts" test
			// further down is case-sensitive.
			bool isJunkMail = (folder.ToLower(System.Globalization.CultureInfo.InvariantCulture) == "junk e-mail");

			// Delete the message first.. regardless of option...
			foreach (uint uid in uids)
			{
				// Each message is marked on its own, and a failure skips only that uid. The move
				// and expunge steps below then act on everything marked in the folder.
				try 
				{
					MarkMessageAsDeleted(USER, ownerEmail, folder, uid); 
				}
				catch 
				{

				}
			}

			// Only messages already marked in this step get moved. A folder that is already
			// Deleted Items or Junk E-mail is never moved from.
			if (deleteOption == DeleteOptionType.MoveToDeletedFolder && DoNotMove == false && isDeletedItems == false && isJunkMail == false)
			{
				// Move messages to deleted items... but do not expunge
				MoveMessagesToDeletedItems(USER, ownerEmail, folder);
			}

			// Update folders cache...
			if (deleteOption == DeleteOptionType.MoveToDeletedFolder && DoNotMove == false)
			{
				// Only need to update the folder names when we've actually moved the email
				UserCache.UpdateFolderNames(USER, ownerEmail);
			}
			

			// Messages are purged when the option is permanent delete, when the folder is Deleted
			// Items or Junk E-mail, when a move was asked for but DoNotMove is set, or when the
			// folder is exactly "drafts". Because || is checked after &&, the drafts test applies
			// whatever the option is.
			if (deleteOption == DeleteOptionType.AutoPurge || isDeletedItems || isJunkMail || (deleteOption == DeleteOptionType.MoveToDeletedFolder && DoNotMove != false || folder == "drafts"))
			{
				// Expunge regardless of option if we are actually viewing the "Deleted Items" folder
				// Also permanently delete Junk Mail at all times...
				// Also expunge messages when user has deleted a draft
				ExpungeMessages(USER, ownerEmail, folder);
			}
		}
		#region Remote Debug Stuff

        /// <summary>
        /// Debug calls for the server process; a session timeout is retried once after a new login.
        /// </summary>
        public static void ForceGarbageCollection(UserData userData)
        {
            try
            {
	            RemoteMail.ForceGarbageCollection(userData.sessionStr);
            }
            catch (SessionTimeOutException)
            {
                // Start the session again
                userData = Login(userData.EmailAddress, userData.password);
                RemoteMail.ForceGarbageCollection(userData.sessionStr);
            }
        }
        public static void ForceCleanCache(UserData userData)
        {
            try
            {
	            RemoteMail.CleanCache(userData.sessionStr);
            }
            catch (SessionTimeOutException)
            {
                // Start the session again
                userData = Login(userData.EmailAddress, userData.password);
                RemoteMail.CleanCache(userData.sessionStr);
            }
        }
        public static void ForceFreeMemory(UserData userData)
        {
            try
            {
	            RemoteMail.FreeMemory(userData.sessionStr);
            }
            catch (SessionTimeOutException)
            {
                // Start the session again
                userData = Login(userData.EmailAddress, userData.password);
                RemoteMail.FreeMemory(userData.sessionStr);
            }
        }
		#endregion

		#region LDAP Stuff

        /// <summary>
        /// A session timeout is retried once with the session of a new login.
        /// </summary>
        public static LDAP_Group[] LDAP_GetGroups(string domain, UserData userData)
        {
            try
            {
                return RemoteMail.LDAP_GetGroups(userData.sessionStr, domain);
            }
            catch (SessionTimeOutException)
            {
                // Start the session again
                userData = Login(userData.EmailAddress, userData.password);
                return RemoteMail.LDAP_GetGroups(userData.sessionStr, domain);
            }
        }

        public static bool LDAP_IsAnonymousAccessEnabled(UserData userData)
        {
            try
            {
                return RemoteMail.LDAP_IsAnonymousAccessEnabled(userData.sessionStr);
            }
            catch (SessionTimeOutException)
            {
                // Start the session again
                userData = Login(userData.EmailAddress, userData.password);
                return RemoteMail.LDAP_IsAnonymousAccessEnabled(userData.sessionStr);
            }
        }

        public static void LDAP_SetAnonymousAccess(UserData userData, bool enabled)
        {
            try
            {
                RemoteMail.LDAP_SetAnonymousAccess(userData.sessionStr, enabled);
            }
            catch (SessionTimeOutException)
            {
                // Start the session again
                userData = Login(userData.EmailAddress, userData.password);
                RemoteMail.LDAP_SetAnonymousAccess(userData.sessionStr, enabled);
            }
        }

        public static string[] LDAP_GetDefaultGroupDomains(UserData userData)
        {
            try
            {
                return RemoteMail.LDAP_GetDefaultGroupDomains(userData.sessionStr);
            }
            catch (SessionTimeOutException)
            {
                // Start the session again
                userData = Login(userData.EmailAddress, userData.password);
                return RemoteMail.LDAP_GetDefaultGroupDomains(userData.sessionStr);
            }
        }

        public static LDAP_Group[] LDAP_GetOtherGroups(string domain, UserData userData)
        {
            try
            {
                return RemoteMail.LDAP_GetOtherGroups(userData.sessionStr, domain);
            }
            catch (SessionTimeOutException)
            {
                // Start the session again
                userData = Login(userData.EmailAddress, userData.password);
                return RemoteMail.LDAP_GetOtherGroups(userData.sessionStr, domain);
            }
        }

        public static LDAP_Group LDAP_GetGroup(string groupID, UserData userData)
        {
            try
            {
                return RemoteMail.LDAP_GetGroup(userData.sessionStr, groupID);
            }
            catch (SessionTimeOutException)
            {
                // Start the session again
                userData = Login(userData.EmailAddress, userData.password);
                return RemoteMail.LDAP_GetGroup(userData.sessionStr, groupID);
            }
        }

        public static void LDAP_AddGroup(LDAP_Group group, UserData userData)
        {
            try
            {
                RemoteMail.LDAP_AddGroup(userData.sessionStr, group);
            }
            catch (SessionTimeOutException)
            {
                // Start the session again
                userData = Login(userData.EmailAddress, userData.password);
                RemoteMail.LDAP_AddGroup(userData.sessionStr, group);
            }
        }

        public static void LDAP_DeleteGroup(string groupID, UserData userData)
        {
            try
            {
                RemoteMail.LDAP_DeleteGroup(userData.sessionStr, groupID);
            }
            catch (SessionTimeOutException)
            {
                // Start the session again
                userData = Login(userData.EmailAddress, userData.password);
                RemoteMail.LDAP_DeleteGroup(userData.sessionStr, groupID);
            }
        }

        public static void LDAP_UpdateDefaultGroupDomains(string[] domains, UserData userData)
        {
            try
            {
                RemoteMail.LDAP_UpdateDefaultGroupDomains(userData.sessionStr, domains);
            }
            catch (SessionTimeOutException)
            {
                // Start the session again
                userData = Login(userData.EmailAddress, userData.password);
                RemoteMail.LDAP_UpdateDefaultGroupDomains(userData.sessionStr, domains);
            }
        }
        public static bool LDAP_DoesGroupExist(string name, UserData userData)
        {
			try
			{
				return RemoteMail.LDAP_DoesGroupExist(userData.sessionStr, name);
			}
			catch (SessionTimeOutException)
			{
				// Start the session again
				userData = Login(userData.EmailAddress, userData.password);
				return RemoteMail.LDAP_DoesGroupExist(userData.sessionStr, name);
			}
		}
		#endregion

        #region Active directory stuff
        /// <summary>
        /// handleErrors is passed through to the server unchanged; only a session timeout is caught
        /// here.
        /// </summary>
        public static ContactData[] GetActiveDirectoryUsers(UserData userData, string fqdn, bool handleErrors)
        {
			try
			{
				return RemoteMail.GetActiveDirectoryUsers(userData.sessionStr, fqdn, handleErrors);
			}
			catch (SessionTimeOutException)
			{
				// Start the session again
				userData = Login(userData.EmailAddress, userData.password);
				return RemoteMail.GetActiveDirectoryUsers(userData.sessionStr, fqdn, handleErrors);
			}
        }
        #endregion

        #region Sharing Stuff

        /// <summary>
        /// The sharing calls take the whole UserData, so the object from the new login is what is
        /// sent on the retry.
        /// </summary>
        public static bool IsItemShared(UserData owner, EvbeDex.ZallaLio.Remoting.Sharing.SharingItem item, string shareID)
        {
			try
			{
				return RemoteMail.IsItemShared(owner, item, shareID);
			}
			catch (SessionTimeOutException)
			{
				// Start the session again
				owner = Login(owner.EmailAddress, owner.password);
				return RemoteMail.IsItemShared(owner, item, shareID);
			}
        }

        public static EvbeDex.ZallaLio.Remoting.Sharing.ShareUser[] GetShareUsers(UserData owner, EvbeDex.ZallaLio.Remoting.Sharing.SharingItem sharingItem, string shareID)
        {
			try
			{
				return RemoteMail.GetShareUsers(owner, sharingItem, shareID);
			}
			catch (SessionTimeOutException)
			{
				// Start the session again
				owner = Login(owner.EmailAddress, owner.password);
				return RemoteMail.GetShareUsers(owner, sharingItem, shareID);
			}
        }

        public static void ShareItem(UserData itemOwner, EvbeDex.ZallaLio.Remoting.Sharing.SharingItem sharingItem, string shareID, EvbeDex.ZallaLio.Remoting.Sharing.ShareUser[] shareusers)
        {
			try
			{
				RemoteMail.ShareItem(itemOwner, sharingItem, shareID, shareusers);
			}
			catch (SessionTimeOutException)
			{
				// Start the session again
				itemOwner = Login(itemOwner.EmailAddress, itemOwner.password);
				RemoteMail.ShareItem(itemOwner, sharingItem, shareID, shareusers);
			}
        }

        public static void RemoveShareuserFromShare(UserData owner, EvbeDex.ZallaLio.Remoting.Sharing.SharingItem item, string shareID, bool shareuserIsUserGroup, string shareuserID)
        {
			try
			{
				RemoteMail.RemoveShareuserFromShare(owner, item, shareID, shareuserIsUserGroup, shareuserID);
			}
			catch (SessionTimeOutException)
			{
				// Start the session again
				owner = Login(owner.EmailAddress, owner.password);
				RemoteMail.RemoveShareuserFromShare(owner, item, shareID, shareuserIsUserGroup, shareuserID);
			}
        }

        public static EvbeDex.ZallaLio.Remoting.Sharing.ShareUser GetShareUser(UserData owner, EvbeDex.ZallaLio.Remoting.Sharing.SharingItem sharingItem, string shareID, string shareuserID, bool shareuserIsGroup)
        {
			try
			{
				return RemoteMail.GetShareUser(owner, sharingItem, shareID, shareuserID, shareuserIsGroup);
			}
			catch (SessionTimeOutException)
			{
				// Start the session again
				owner = Login(owner.EmailAddress, owner.password);
				return RemoteMail.GetShareUser(owner, sharingItem, shareID, shareuserID, shareuserIsGroup);
			}
        }

        /// <summary>
        /// Only the session and address are sent, both taken from the user after any new login.
        /// </summary>
        public static EvbeDex.ZallaLio.Remoting.Sharing.ShareConnectorData[] GetUsersShareConnectors(UserData user)
        {
			try
			{
				return RemoteMail.GetUsersShareConnectors(user.sessionStr, user.EmailAddress);
			}
			catch (SessionTimeOutException)
			{
				// Start the session again
				user = Login(user.EmailAddress, user.password);
				return RemoteMail.GetUsersShareConnectors(user.sessionStr, user.EmailAddress);
			}
        }

        public static EvbeDex.ZallaLio.Remoting.Sharing.ShareConnectorData[] GetSharesAvailableToUser(UserData user)
        {
			try
			{
				return RemoteMail.GetSharesAvailableToUser(user);
			}
			catch (SessionTimeOutException)
			{
				// Start the session again
				user = Login(user.EmailAddress, user.password);
				return RemoteMail.GetSharesAvailableToUser(user);
			}
        }

        public static EvbeDex.ZallaLio.Remoting.Sharing.ShareConnectorData GetAvailableShare(UserData user, string ownerUsername, EvbeDex.ZallaLio.Remoting.Sharing.SharingItem item, string itemID)
        {
			try
			{
				return RemoteMail.GetAvailableShare(user, ownerUsername, item, itemID);
			}
			catch (SessionTimeOutException)
			{
				// Start the session again
				user = Login(user.EmailAddress, user.password);
				return RemoteMail.GetAvailableShare(user, ownerUsername, item, itemID);
			}
        }

        public static bool ConnectToShare(UserData user, EvbeDex.ZallaLio.Remoting.Sharing.ShareConnectorData connector)
        {
			try
			{
				return RemoteMail.ConnectToShare(user, connector);
			}
			catch (SessionTimeOutException)
			{
				// Start the session again
				user = Login(user.EmailAddress, user.password);
				return RemoteMail.ConnectToShare(user, connector);
			}
        }

        public static void DisconnectFromShare(UserData user, string owner, EvbeDex.ZallaLio.Remoting.Sharing.SharingItem type, string itemID)
        {
			try
			{
				RemoteMail.DisconnectFromShare(user, owner, type, itemID);
			}
			catch (SessionTimeOutException)
			{
				// Start the session again
				user = Login(user.EmailAddress, user.password);
				RemoteMail.DisconnectFromShare(user, owner, type, itemID);
			}
        }
        #endregion
	}
}
