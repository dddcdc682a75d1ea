/*
 * Wraps remote mail-server calls for domains, users, messages, content filters, sys admin
 * credentials and spam settings. Most wrappers make one call through RemoteMail with the caller's
 * session string. On SessionTimeOutException they log in again with the stored email address and
 * password and repeat the call once, so a failure of the repeat reaches the caller. The
 * higher-level helpers are read-modify-write sequences: they fetch a whole settings object (global
 * mail, global spam, domain or user mail settings), change one field or list, and send the whole
 * object back. Some setters also refresh UserCache after the server write succeeds.
 */
using System;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.ZallaLio.Remoting.DataClasses;
using System.Globalization;
using System.Collections.Generic;
using System.Collections;
using EvbeDex.Common;

namespace QualeLio.HelperClasses
{
    public partial class RemoteWrapper
    {
        #region Domain Admin

        #region Domain Management Methods
        /// <summary>
        /// Stores one named custom variable on a domain. If the server reports a timed-out session,
        /// Login is called with the stored credentials and the same call is repeated once; any
        /// exception from the repeat reaches the caller.
        /// </summary>
        public static void SetDomainCustomVariable(UserData usr, string domainName, string name, string val)
        {
            try
            {
                RemoteMail.SetDomainCustomVariable(usr.sessionStr, domainName, name, val);
            }
            catch (SessionTimeOutException)
            {
                // Reassigning usr changes only this method's parameter, so the caller still holds
                // its own UserData reference after the retry.
                usr = Login(usr.EmailAddress, usr.password);
                RemoteMail.SetDomainCustomVariable(usr.sessionStr, domainName, name, val);
            }
        }
        #endregion

        #region Global Management Methods

        /// <summary>
        /// Returns the server's status object as given; it returns null only if the remote call
        /// itself returns null, because any other failure throws before the return.
        /// </summary>
        public static GlobalUpdateStatus GetGlobalUpdateStatus(UserData usr)
        {
            GlobalUpdateStatus status = null;
            try
            {
                status = RemoteMail.GetGlobalUpdateStatus(usr.sessionStr);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                status = RemoteMail.GetGlobalUpdateStatus(usr.sessionStr);
            }
            return status;
        }
        #endregion

        #region Domain Methods

        /// <summary>
        /// Uses the same timeout-and-retry pattern as GetGlobalUpdateStatus and returns the
        /// server's field array unchanged.
        /// </summary>
        public static GlobalUpdateField[] ListGlobalUpdateFields(UserData usr)
        {
            GlobalUpdateField[] fields = null;
            try
            {
                fields = RemoteMail.ListGlobalUpdateFields(usr.sessionStr);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                fields = RemoteMail.ListGlobalUpdateFields(usr.sessionStr);
            }
            return fields;
        }

        /// <summary>
        /// Writes the whole domain settings object and then refreshes the cached copy. The cache
        /// refresh runs only after a write succeeds, and it uses usr, which after a timeout is the
        /// freshly logged-in user rather than the caller's object.
        /// </summary>
        public static void SetDomainSettings(UserData usr, string domain, DomainSettingsData settings)
        {
            try
            {
                RemoteMail.SetDomainSettings(usr.sessionStr, domain, settings);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteMail.SetDomainSettings(usr.sessionStr, domain, settings);
            }

            // clear out the cache for settings, each Domain Admin will have their
            // own copy of the settings that needs to be updated
            UserCache.UpdateDomainSettings(usr, domain);
        }

        #endregion

        #region User Methods

        /// <summary>
        /// DeleteUser - removes a user from their domain
        /// </summary>
        /// <param name="usr">SM user </param>
        /// <param name="domain">Name of domain </param>
        /// <param name="userName">User name (part in front of the @ sign)</param>
        public static void DeleteUser(UserData usr, string domain, string userName)
        {
            // If the first delete call times out, the delete is sent a second time with the new
            // session; the domain and the user name go to the server as separate arguments.
            try
            {
                RemoteMail.DeleteUser(usr.sessionStr, domain, userName);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteMail.DeleteUser(usr.sessionStr, domain, userName);
            }
        }

        /// <summary>
        /// Sends adminUserName as the domain's primary admin through the same single-retry path.
        /// </summary>
        public static void SetPrimaryDomainAdmin(UserData usr, string domain, string adminUserName)
        {
            try
            {
                RemoteMail.SetPrimaryDomainAdmin(usr.sessionStr, domain, adminUserName);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteMail.SetPrimaryDomainAdmin(usr.sessionStr, domain, adminUserName);
            }
        }


        #endregion

        #endregion

        #region Window Admin

        #region Mail Methods
        /// <summary>
        /// Gets the static information from a specific message
        /// </summary>
        /// <param name="usr">SM User consisting of a session string</param>
        /// <param name="email">Email address folder is associated with</param>
        /// <param name="folder">Folder full path</param>
        /// <param name="uid">UID of the message in the folder</param>
        /// <returns>MessageInfo on the given UID</returns>
        public static MessageInfo GetMessageInfo(UserData usr, string email, string folder, uint uid)
        {
            // The fetched info is passed through DecodeMessageInfo before returning, whichever
            // session succeeded; a fetch that fails twice never reaches the decode.
            MessageInfo messageInfo = null;
            try
            {
                messageInfo = RemoteMail.GetMessageInfo(usr.sessionStr, email, folder, uid);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                messageInfo = RemoteMail.GetMessageInfo(usr.sessionStr, email, folder, uid);
            }
            DecodeMessageInfo(messageInfo);
            return messageInfo;
        }

        /// <summary>
        /// startingUID, back and forward go to the server unchanged, and only the sort key is
        /// adjusted first. For example, sortBy = Date with ascending true reaches the server as
        /// InternalDate ascending, while every other sort type passes through as given.
        /// </summary>
        public static CenteredMessageListing GetMessageList(UserData usr, string email, string folder, uint startingUID, int back, int forward, MessageSortType sortBy, bool sortAscending)
        {
            // check to make sure we're not telling the server to sort by 'default'
            if (sortBy == MessageSortType.Date)
                sortBy = MessageSortType.InternalDate; // if so, use ReceivedDateTime

            CenteredMessageListing messageListing = null;
            try
            {
                messageListing = RemoteMail.GetMessageList(usr.sessionStr, email, folder, startingUID, back, forward, sortBy, sortAscending);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                messageListing = RemoteMail.GetMessageList(usr.sessionStr, email, folder, startingUID, back, forward, sortBy, sortAscending);
            }

            // Each message in the listing is decoded in place before returning, the same step
            // GetMessageInfo applies to a single message; a listing with no messages is returned
            // as is.
            foreach (MessageInfo info in messageListing.Messages)
                DecodeMessageInfo(info);

            return messageListing;
        }
        #endregion

        #region Global Methods

        #region Domain Management Methods

        /// <summary>
        /// AddDomain - add a new domain to the server
        /// </summary>
        /// <param name="usr">Webmail User</param>
        /// <param name="domain">DomainData object containing information on new domain</param>
        public static void AddDomain(UserData usr, DomainData domain)
        {
            // The DomainData object is sent as given; after a timeout the same object is sent
            // again unchanged with the new session.
            try
            {
                RemoteMail.AddDomain(usr.sessionStr, domain);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteMail.AddDomain(usr.sessionStr, domain);
            }
        }

        /// <summary>
        /// DeleteDomain - Deletes a domain on the server
        /// </summary>
        /// <param name="usr">Webmail user</param>
        /// <param name="domain">Domain to delete</param>
        /// <param name="deleteFiles">Delete files associated with the domain, or no?</param>
        public static void DeleteDomain(UserData usr, string domain, bool deleteFiles)
        {
            // deleteFiles is forwarded to the server unchanged on both attempts.
            try
            {
                RemoteMail.DeleteDomain(usr.sessionStr, domain, deleteFiles);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteMail.DeleteDomain(usr.sessionStr, domain, deleteFiles);
            }
        }



        #endregion

        #region Server Control

        public static void SetGlobalMailSettings(UserData usr, GlobalMailSettingsData settings)
        {
            // The process-wide Global.SystemDnsName is set from settings.hostName before the
            // server call, so it changes even if both remote attempts throw.
            Global.SystemDnsName = settings.hostName;
            try
            {
                RemoteMail.SetGlobalMailSettings(usr.sessionStr, settings);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteMail.SetGlobalMailSettings(usr.sessionStr, settings);
            }

            // The cached global mail settings are refreshed only after the write succeeds, using
            // usr, which may be the re-logged-in user.
            UserCache.UpdateGlobalMailSettings(usr);
        }

        /// <summary>
        /// Returns the full global mail settings object. The AUTH white list helpers below read
        /// their list from this object and write changes back through SetGlobalMailSettings.
        /// </summary>
        public static GlobalMailSettingsData GetGlobalMailSettings(UserData usr)
        {
            GlobalMailSettingsData settings = null;

            try
            {
                settings = RemoteMail.GetGlobalMailSettings(usr.sessionStr);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                settings = RemoteMail.GetGlobalMailSettings(usr.sessionStr);
            }

            return settings;
        }

        /// <summary>
        /// Asks the server to flush DNS for the session; there is no result to pass back.
        /// </summary>
        public static void FlushDNS(UserData usr)
        {
            try
            {
                RemoteMail.FlushDNS(usr.sessionStr);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteMail.FlushDNS(usr.sessionStr);
            }
        }

        #endregion
        #endregion

        #region Domain Methods

        /// <summary>
        /// ListDomains - retrieve a list of domains based upon the policy of the UserData
        /// </summary>
        /// <param name="usr">Webmail user</param>
        /// <returns>Domain List</returns>
        public static DomainData[] ListDomains(UserData usr)
        {
            // Only the session string is sent, so the server alone decides which domains come
            // back; the array is returned unfiltered.
            DomainData[] dom = null;

            try
            {
                dom = RemoteMail.ListDomains(usr.sessionStr);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                dom = RemoteMail.ListDomains(usr.sessionStr);
            }

            return dom;
        }

        #endregion

        #region Webmail User Methods

        /// <summary>
        /// GetMailboxForwardList - retrieve a list of forwarders for a given mailbox
        /// </summary>
        /// <param name="usr">Webmail user</param>
        /// <param name="email">User's email address</param>
        /// <returns>Mailbox forward list</returns>
        public static MailboxForwardList GetMailboxForwardList(UserData usr, string email)
        {
            // Calls the server's GetForwardList and returns its result unchanged.
            MailboxForwardList forwardList = null;

            try
            {
                forwardList = RemoteMail.GetForwardList(usr.sessionStr, email);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                forwardList = RemoteMail.GetForwardList(usr.sessionStr, email);
            }

            return forwardList;
        }

        /// <summary>
        /// SetMailboxForwardList - sets a list of users to forward mail to from the current users mailbox
        /// </summary>
        /// <param name="usr">Webmail user</param>
        /// <param name="emailAddress">email address of mailbox to set the forwarded users for</param>
        /// <param name="forwardList">List of users to forward mail to</param>
        public static void SetMailboxForwardList(UserData usr, string emailAddress, MailboxForwardList forwardList)
        {
            // hack to deal with empty user lists
            if (forwardList.ForwardList != null && forwardList.ForwardList.Length > 0 && forwardList.ForwardList[0].Trim().Length == 0)
                forwardList.ForwardList = new string[0];

            // The check above looks only at the first entry. A list of one blank string, or one
            // that starts with a blank string, is replaced by an empty array, even if later
            // entries are filled in. A list whose first entry is filled in, or a null ForwardList,
            // is sent unchanged.
            try
            {
                RemoteMail.SetForwardList(usr.sessionStr, emailAddress, forwardList);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteMail.SetForwardList(usr.sessionStr, emailAddress, forwardList);
            }
        }

        /// <summary>
        /// Returns straight from inside the try and the catch, so the result of whichever attempt
        /// succeeds is passed back.
        /// </summary>
        public static string[] GetUsersCategories(UserData usr, string email)
        {
            try
            {
                return RemoteMail.GetUsersCategories(usr.sessionStr, email);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                return RemoteMail.GetUsersCategories(usr.sessionStr, email);
            }
        }

        /// <summary>
        /// UserCache.UpdateUsersCategories runs only after a successful write. It is keyed by the
        /// email whose categories changed, with usr being the re-logged-in user after a timeout.
        /// </summary>
        public static void SetUsersCategories(UserData usr, string email, string[] categories)
        {
            try
            {
                RemoteMail.SetUsersCategories(usr.sessionStr, email, categories);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteMail.SetUsersCategories(usr.sessionStr, email, categories);
            }

            // clear out the cache for categories, each Domain Admin will have their
            // own copy of the settings that needs to be updated
            UserCache.UpdateUsersCategories(usr, email);
        }

        /// <summary>
        /// This catch names no exception type. Any failure of the first call, not only a session
        /// timeout, leads to a new login and a second UpdateUser call, and an error from that
        /// second attempt reaches the caller.
        /// </summary>
        public static void UpdateUser(UserData usr, string emailAddress, UserData newUserData)
        {
            try
            {
                RemoteMail.UpdateUser(usr.sessionStr, emailAddress, newUserData);
            }
            catch
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteMail.UpdateUser(usr.sessionStr, emailAddress, newUserData);
            }
        }

        /// <summary>
        /// Fetches the current UserData through GetUser and overwrites only fullName, password and
        /// passwordLocked. It then sends the whole object back, so every other field is written
        /// with the value just read.
        /// </summary>
        public static void UpdateUser(UserData usr, string emailAddress, string fullName, string password, bool passwordLocked)
        {
            UserData u = GetUser(usr, emailAddress);
            u.fullName = fullName;
            u.password = password;
            u.passwordLocked = passwordLocked;
            UpdateUser(usr, emailAddress, u);
        }

        #endregion

        #region AUTH White List Wrappers

        /// <summary>
        /// The SMTP AUTH white list has no remote call of its own; it is the smtpAuthBypassList
        /// field of the full global mail settings.
        /// </summary>
        public static SMTPAuthBypass[] GetSMTPAuthWhiteList(UserData usr)
        {
            GlobalMailSettingsData data = GetGlobalMailSettings(usr);
            return data.smtpAuthBypassList;
        }

        /// <summary>
        /// Read-modify-write: the rest of the global mail settings goes back as just read.
        /// SetGlobalMailSettings also sets Global.SystemDnsName from the fetched hostName and
        /// refreshes the cache.
        /// </summary>
        public static void SetSMTPAuthWhiteList(UserData usr, SMTPAuthBypass[] properties)
        {
            GlobalMailSettingsData data = GetGlobalMailSettings(usr);
            data.smtpAuthBypassList = properties;
            SetGlobalMailSettings(usr, data);
        }
        #endregion

        #region Content Filter Wrappers

        /// <summary>
        /// Fetches the domain settings, replaces only catchAll and saves through SetDomainSettings,
        /// which also refreshes the cached domain settings.
        /// </summary>
        public static void SetCatchAll(UserData usr, string domain, string CatchAllAliasName)
        {
            DomainSettingsData settings = GetDomainSettings(usr, domain);
            settings.catchAll = CatchAllAliasName;
            SetDomainSettings(usr, domain, settings);
        }

        /// <summary>
        /// Appends one rule. With 3 existing rules, a 4-element array is built, indexes 0 to 2 are
        /// copied, and the new rule goes into index 3. The existing rule array must not be null,
        /// and no duplicate check is made.
        /// </summary>
        public static void AddContentFilterRule_User(UserData usr, string email, ContentFilterRule rule)
        {
            UserMailSettingsData settings = GetUsersMailSettings(usr, email);
            ContentFilterRule[] newRules = new ContentFilterRule[settings.contentFilterRules.Length + 1];
            settings.contentFilterRules.CopyTo(newRules, 0);
            newRules[newRules.Length - 1] = rule;
            settings.contentFilterRules = newRules;
            SetUsersMailSettings(usr, email, settings);
        }

        /// <summary>
        /// Replaces the user's whole rule list with rules, leaving the other user mail settings as
        /// they were read.
        /// </summary>
        public static void SetContentFilterRules_User(UserData usr, string email, ContentFilterRule[] rules)
        {
            UserMailSettingsData settings = GetUsersMailSettings(usr, email);
            settings.contentFilterRules = rules;
            SetUsersMailSettings(usr, email, settings);
        }

        /// <summary>
        /// Each call fetches the user mail settings again and returns their rule array.
        /// </summary>
        public static ContentFilterRule[] GetContentFilterRules_User(UserData usr, string email)
        {
            UserMailSettingsData settings = GetUsersMailSettings(usr, email);
            return settings.contentFilterRules;
        }

        #endregion

        #region New Content Filtering Wrappers
        /// <summary>
        /// The grouped filters use their own remote calls, so no settings object is read first and
        /// the groups array replaces what the server holds.
        /// </summary>
        public static void SetContentFilterGroups_User(UserData usr, string email, ContentFilterGroup[] groups)
        {
            try
            {
                RemoteMail.SetUserContentFilters(usr.sessionStr, email, groups);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteMail.SetUserContentFilters(usr.sessionStr, email, groups);
            }
        }

        public static ContentFilterGroup[] GetContentFilterGroups_User(UserData usr, string email)
        {
            // The empty-array start value is always overwritten by a remote result or skipped by
            // an exception, so it is never what this method returns on failure.
            ContentFilterGroup[] groups = new ContentFilterGroup[] { };

            try
            {
                groups = RemoteMail.GetUserContentFilters(usr.sessionStr, email);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                groups = RemoteMail.GetUserContentFilters(usr.sessionStr, email);
            }

            return groups;
        }

        /// <summary>
        /// Domain-level counterpart of SetContentFilterGroups_User, keyed by domain name instead of
        /// email address.
        /// </summary>
        public static void SetContentFilterGroups_Domain(UserData usr, string domain, ContentFilterGroup[] groups)
        {
            try
            {
                RemoteMail.SetDomainContentFilters(usr.sessionStr, domain, groups);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteMail.SetDomainContentFilters(usr.sessionStr, domain, groups);
            }
        }

        public static ContentFilterGroup[] GetContentFilterGroups_Domain(UserData usr, string domain)
        {
            // As in the user version, the empty start value is always replaced by the remote
            // result or the method throws.
            ContentFilterGroup[] groups = new ContentFilterGroup[] { };

            try
            {
                groups = RemoteMail.GetDomainContentFilters(usr.sessionStr, domain);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                groups = RemoteMail.GetDomainContentFilters(usr.sessionStr, domain);
            }

            return groups;
        }

        #endregion

        #region Alert Wrappers
        /// <summary>
        /// Set the HasAlerts flag of the user
        /// </summary>
        /// <param name="usr">SM user to set flag for</param>
        /// <param name="domain">Domain of username to set flag for</param>
        /// <param name="name">Username without the @ sign</param>
        /// <param name="hasAlerts">Has alerts or not</param>
        public static void SetUserHasAlerts(UserData usr, string domain, string name, bool hasAlerts)
        {
            // The whole UserData object is passed to the server here instead of its session
            // string; the retry passes the UserData returned by Login.
            try
            {
                RemoteMail.SetUserHasAlerts(usr, domain, name, hasAlerts);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteMail.SetUserHasAlerts(usr, domain, name, hasAlerts);
            }
        }
        #endregion

        #region Sys Admin Login Wrappers

        /// <summary>
        /// Helper for the sys admin login wrappers below. Its Credential carries encryptStr along
        /// with the stored name and password, which GetSysAdminLogin has to decode.
        /// </summary>
        private static Credential GetCredentials(UserData usr)
        {
            try
            {
                return RemoteMail.GetCredentials(usr.sessionStr);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                return RemoteMail.GetCredentials(usr.sessionStr);
            }
        }

        /// <summary>
        /// Changes the sys admin login without the caller giving the current one. The stored name
        /// and password are passed back as the current values, only converted to bytes because they
        /// are already encoded. The new values are encoded with the key derived below.
        /// </summary>
        public static bool SetSysAdminLogin(UserData usr, string NewUserName, string NewPassword)
        {
            Credential cred = GetCredentials(usr);
            // The key comes from the credential: encryptStr is Base64-decoded and turned back into
            // a string. That string's hash code seeds a Random, which CryptographyHelper.SetKey
            // uses. All three login methods must keep these steps identical, or encode and decode
            // no longer match.
            int seed = BytesToString(Convert.FromBase64String(cred.encryptStr)).GetHashCode();
            Random r = new Random(seed);
            EvbeDex.Common.CryptographyHelper encHelper = new EvbeDex.Common.CryptographyHelper(CryptographyType.Passwords);
            // A new Random is seeded in each call, so every call starts the key from the same
            // generator state for the same encryptStr.
            encHelper.SetKey(ref r);
            // encryptStr goes to the server unchanged as the first argument, and the server's bool
            // result is returned as is.
            return (RemoteMail.ChangeCredentials(cred.encryptStr,
                StringToBytes(cred.name),
                StringToBytes(cred.password),
                encHelper.Encode(StringToBytes(NewUserName)),
                encHelper.Encode(StringToBytes(NewPassword))));
        }

        /// <summary>
        /// Reverses the encoding: the stored name and password are decoded with the key derived
        /// from encryptStr and returned as strings through the out parameters.
        /// </summary>
        public static void GetSysAdminLogin(UserData usr, out string username, out string password)
        {
            Credential cred = GetCredentials(usr);
            int seed = BytesToString(Convert.FromBase64String(cred.encryptStr)).GetHashCode();
            Random r = new Random(seed);
            EvbeDex.Common.CryptographyHelper encHelper = new EvbeDex.Common.CryptographyHelper(CryptographyType.Passwords);
            encHelper.SetKey(ref r);
            username = BytesToString(encHelper.Decode(StringToBytes(cred.name)));
            password = BytesToString(encHelper.Decode(StringToBytes(cred.password)));
        }

        /// <summary>
        /// Same as the three-argument form, except that the current user name and password come
        /// from the caller and are encoded with the same key before sending.
        /// </summary>
        public static bool SetSysAdminLogin(UserData usr, string CurrentUserName, string CurrentPassword, string NewUserName, string NewPassword)
        {
            Credential cred = GetCredentials(usr);
            int seed = BytesToString(Convert.FromBase64String(cred.encryptStr)).GetHashCode();
            Random r = new Random(seed);
            EvbeDex.Common.CryptographyHelper encHelper = new EvbeDex.Common.CryptographyHelper(CryptographyType.Passwords);
            encHelper.SetKey(ref r);
            return (RemoteMail.ChangeCredentials(cred.encryptStr,
                encHelper.Encode(StringToBytes(CurrentUserName)),
                encHelper.Encode(StringToBytes(CurrentPassword)),
                encHelper.Encode(StringToBytes(NewUserName)),
                encHelper.Encode(StringToBytes(NewPassword))));
        }
        #endregion

        #region Global Spam Methods
        #region Spam Ip4r Lookups

        /// <summary>
        /// Each call fetches the global spam settings again and returns their IP4R lookup array.
        /// </summary>
        public static SpamIp4rLookupData[] GetSpamIp4rList(UserData usr)
        {
            return GetGlobalSpamSettings(usr).ip4rLookups;
        }
        #endregion

        #endregion

        #region New SkinBuilder Methods
        /// <summary>
        /// Every spam helper below ends with this call, sending back the whole spam settings object
        /// it read and changed.
        /// </summary>
        public static void SetGlobalSpamSettings(UserData usr, SpamSettingsData spamSettings)
        {
            try
            {
                RemoteMail.SetGlobalSpamSettings(usr.sessionStr, spamSettings);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteMail.SetGlobalSpamSettings(usr.sessionStr, spamSettings);
            }
        }

        /// <summary>
        /// The skin settings are requested by usr.domain, not by the session string; after a
        /// timeout, the domain of the re-logged-in user is used.
        /// </summary>
        public static SkinSettingsData GetSkinSettings(UserData usr)
        {
            SkinSettingsData data = null;

            try
            {
                data = RemoteMail.GetSkinSettings(usr.domain);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                data = RemoteMail.GetSkinSettings(usr.domain);
            }
            return data;
        }
        #endregion

        #region Sys Admin Only Wrappers
        /// <summary>
        /// Starting point of every read-modify-write in the spam helpers; each call fetches a fresh
        /// copy from the server.
        /// </summary>
        public static SpamSettingsData GetGlobalSpamSettings(UserData usr)
        {
            SpamSettingsData settings = null;

            try
            {
                settings = RemoteMail.GetGlobalSpamSettings(usr.sessionStr);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                settings = RemoteMail.GetGlobalSpamSettings(usr.sessionStr);
            }

            return settings;
        }

        /// <summary>
        /// Adds or replaces a SpamAssassin server, matched by exact SpamAssassinIP. addToList
        /// becomes true when an existing entry matched and was replaced in place; only when nothing
        /// matched is the array grown by one.
        /// </summary>
        public static void AddSpamAssassinServer(UserData usr, SpamAssassinServer svr)
        {
            SpamSettingsData data = GetGlobalSpamSettings(usr);
            SpamAssassinServer[] servers = data.SAServers;

            string newIP = svr.SpamAssassinIP;
            bool addToList = false;
            // Example: with servers for IP a and IP b, an svr with IP b replaces index 1, the
            // array keeps length 2, and the loop stops at that first match. An svr with IP c
            // matches nothing and ends up last in a length-3 array.
            for (int i = 0; i < servers.Length; i++)
            {
                if (servers[i].SpamAssassinIP == newIP)
                {
                    addToList = true;
                    servers[i] = svr;
                    break;
                }
            }

            if (addToList)
            {
                data.SAServers = servers;
                SetGlobalSpamSettings(usr, data);
                return;
            }


            // Reached only when no IP matched: the old servers are copied to indexes 0 to n-1 and
            // svr goes into index n.
            SpamAssassinServer[] newServers = new SpamAssassinServer[servers.Length + 1];
            servers.CopyTo(newServers, 0);
            newServers[servers.Length] = svr;

            data.SAServers = newServers;
            SetGlobalSpamSettings(usr, data);
        }

        /// <summary>
        /// Sets Enabled on every server whose IP matches exactly and keeps all servers in their
        /// original order. Setting Enabled on the loop variable changes the object in the fetched
        /// array, which the compiler allows only because SpamAssassinServer is a reference type. An
        /// unknown IP still writes the unchanged settings back.
        /// </summary>
        public static void EnableSpamAssassinServer(UserData usr, string ip)
        {
            SpamSettingsData data = GetGlobalSpamSettings(usr);
            SpamAssassinServer[] servers = data.SAServers;
            List<SpamAssassinServer> newServers = new List<SpamAssassinServer>();
            foreach (SpamAssassinServer server in servers)
            {
                if (server.SpamAssassinIP == ip)
                {
                    server.Enabled = true;
                }
                newServers.Add(server);
            }

            // The list always holds as many servers as the fetched array, so the empty branch runs
            // only when there were no servers to begin with.
            if (newServers.Count == 0)
            {
                data.SAServers = new SpamAssassinServer[0];
            }
            else
            {
                data.SAServers = newServers.ToArray();
            }

            SetGlobalSpamSettings(usr, data);
        }

        /// <summary>
        /// Keeps every server whose IP differs. All entries with the matching IP are dropped, and
        /// an unknown IP still saves the unchanged list.
        /// </summary>
        public static void RemoveSpamAssassinServer(UserData usr, string ip)
        {
            SpamSettingsData data = GetGlobalSpamSettings(usr);
            SpamAssassinServer[] servers = data.SAServers;
            List<SpamAssassinServer> newServers = new List<SpamAssassinServer>();
            foreach (SpamAssassinServer server in servers)
            {
                if (server.SpamAssassinIP != ip)
                    newServers.Add(server);
            }

            // An empty result is stored as a zero-length array rather than null.
            if (newServers.Count == 0)
            {
                data.SAServers = new SpamAssassinServer[0];
            }
            else
            {
                data.SAServers = newServers.ToArray();
            }

            SetGlobalSpamSettings(usr, data);
        }

        /// <summary>
        /// Returns the first server whose IP equals ip under case-sensitive ordinal string
        /// comparison, or null if none does; nothing is written back.
        /// </summary>
        public static SpamAssassinServer GetSpamAssassinServer(UserData usr, string ip)
        {
            SpamSettingsData data = GetGlobalSpamSettings(usr);
            SpamAssassinServer[] servers = data.SAServers;
            foreach (SpamAssassinServer server in servers)
            {
                if (server.SpamAssassinIP == ip)
                    return server;
            }
            return null; // not found
        }

        #region Spam Ip4r Lookups
        /// <summary>
        /// Same add-or-replace pattern as AddSpamAssassinServer, but names are compared after
        /// ToLowerInvariant. A new lookup named Abc replaces an existing abc, and the stored entry
        /// then carries the new spelling.
        /// </summary>
        public static void AddSpamIp4rLookup(UserData usr, SpamIp4rLookupData newLookup)
        {
            SpamSettingsData globalSettings = GetGlobalSpamSettings(usr);
            SpamIp4rLookupData[] lookups = globalSettings.ip4rLookups;

            // newLookup.name and every existing name must be non-null, or ToLowerInvariant throws
            // before anything is saved.
            string newName = newLookup.name.ToLowerInvariant();
            bool addToList = false;

            for (int i = 0; i < lookups.Length; i++)
            {
                if (lookups[i].name.ToLowerInvariant() == newName)
                {
                    addToList = true;
                    lookups[i] = newLookup;
                    break;
                }
            }

            if (addToList)
            {
                globalSettings.ip4rLookups = lookups;
                SetGlobalSpamSettings(usr, globalSettings);
                return;
            }

            // Reached only when no name matched: the array grows by one and the new lookup takes
            // the last index.
            SpamIp4rLookupData[] ips = new SpamIp4rLookupData[lookups.Length + 1];
            lookups.CopyTo(ips, 0);
            ips[lookups.Length] = newLookup;

            globalSettings.ip4rLookups = ips;
            SetGlobalSpamSettings(usr, globalSettings);
        }

        /// <summary>
        /// Removes every lookup whose name matches apart from case, not only the first; an unknown
        /// name still saves the unchanged list.
        /// </summary>
        public static void RemoveSpamIp4rLookup(UserData usr, string name)
        {
            SpamSettingsData globalSettings = GetGlobalSpamSettings(usr);
            SpamIp4rLookupData[] lookups = globalSettings.ip4rLookups;
            name = name.ToLowerInvariant();
            ArrayList newLookups = new ArrayList();

            foreach (SpamIp4rLookupData l in lookups)
            {
                if (l.name.ToLowerInvariant() != name)
                    newLookups.Add(l);
            }

            // ArrayList.ToArray(Type) takes the element type from the first kept item, so it needs
            // a non-empty list; the empty case gets a zero-length array instead.
            if (newLookups.Count == 0)
                globalSettings.ip4rLookups = new SpamIp4rLookupData[0];
            else
                globalSettings.ip4rLookups = (SpamIp4rLookupData[])newLookups.ToArray(newLookups[0].GetType());

            SetGlobalSpamSettings(usr, globalSettings);
        }

        /// <summary>
        /// String.Compare with ignoreCase true and the invariant culture finds the first name equal
        /// apart from case; null is returned if none matches.
        /// </summary>
        public static SpamIp4rLookupData GetSpamIp4rLookup(UserData usr, string name)
        {
            SpamIp4rLookupData data = null;
            SpamSettingsData globalSettings = GetGlobalSpamSettings(usr);
            SpamIp4rLookupData[] lookups = globalSettings.ip4rLookups;
            foreach (SpamIp4rLookupData l in lookups)
            {
                if (String.Compare(l.name, name, true, CultureInfo.InvariantCulture) == 0)
                {
                    data = l;
                    break;
                }
            }

            return data;
        }
        #endregion
        #endregion

        #region Domain Admin only Wrappers

        /// <summary>
        /// Matches checks by Name after ToLowerInvariant. Every matching check, not only the first,
        /// has its Weight overwritten in place, and no other field of newCheck is copied. The
        /// change reaches the saved array through those objects because SpamCheckData is a
        /// reference type.
        /// </summary>
        public static void AddOrSetDomainSpamCheck(UserData usr, string domain, SpamCheckData newCheck)
        {
            DomainSettingsData domSettings = GetDomainSettings(usr, domain);
            SpamCheckData[] checks = domSettings.spamChecks;

            bool addToList = false;
            string newName = newCheck.Name.ToLowerInvariant();

            foreach (SpamCheckData d in checks)
            {
                if (d.Name.ToLowerInvariant() == newName)
                {
                    addToList = true;
                    d.Weight = newCheck.Weight;
                }
            }

            // Only when nothing matched is the array grown: with 2 checks, a 3-element array holds
            // the old two at indexes 0 and 1 and newCheck at index 2.
            if (!addToList)
            {
                SpamCheckData[] scd = new SpamCheckData[checks.Length + 1];
                checks.CopyTo(scd, 0);
                scd[checks.Length] = newCheck;
                domSettings.spamChecks = scd;
            }

            // Saved in either case; SetDomainSettings also refreshes the cached domain settings.
            SetDomainSettings(usr, domain, domSettings);
        }

        /// <summary>
        /// Removes every check whose Name matches checkName apart from case; an unknown name still
        /// saves the unchanged settings.
        /// </summary>
        public static void RemoveDomainSpamCheck(UserData usr, string domain, string checkName)
        {
            DomainSettingsData domSettings = GetDomainSettings(usr, domain);
            SpamCheckData[] checks = domSettings.spamChecks;

            string checkToRemove = checkName.ToLowerInvariant();
            ArrayList newChecks = new ArrayList();

            foreach (SpamCheckData scd in checks)
            {
                if (scd.Name.ToLowerInvariant() != checkToRemove)
                    newChecks.Add(scd);
            }

            // As in RemoveSpamIp4rLookup, ToArray takes its element type from the first kept item,
            // so an empty result is handled separately with a zero-length array.
            if (newChecks.Count == 0)
            {
                domSettings.spamChecks = new SpamCheckData[0];
            }
            else
            {
                domSettings.spamChecks = (SpamCheckData[])newChecks.ToArray(newChecks[0].GetType());
            }

            SetDomainSettings(usr, domain, domSettings);
        }
        #endregion

        #endregion
    }
}
