/*
 * Serves remote administration and mailbox requests on the Mail remoting object: listing domains,
 * reading and writing a domain's defaults for new users, listing, adding, updating and deleting
 * users, changing passwords and security flags, and listing and creating mail folders. The public
 * methods validate the caller's session through RemoteSecurity and throw SessionTimeOutException
 * before touching the shared mailman store. The folder-listing helpers also accept
 * RemoteWrapper.passStr in place of a session. Data crosses the boundary by copying fields between
 * MailStore types and the remoting types (UserSettings, UserData, SecurityFlagsData, Folder),
 * converting enums by member name. Changes are kept by calling Save or SaveSettings after the
 * in-memory objects are modified.
 */
#region Usings

using System;
using System.Collections.Generic;
using System.Runtime.Remoting;
using System.Net.Sockets;
using System.IO;
using EvbeDex.ZallaLio.MailStore;

#endregion

namespace EvbeDex.ZallaLio.Remoting
{
    #region Mail

    public partial class Mail : MarshalByRefObject, IMail
    {
        /// <summary>
        /// Replaces a domain's defaults for newly created users with values copied from the
        /// remoting UserSettings, then persists them with domain.SaveSettings. A new
        /// MailStore.UserSettings object is built rather than edited in place, so any store field
        /// not assigned below keeps the value its constructor gives it.
        /// </summary>
        public void UpdateDomain(string sessionStr, string domainName, UserSettings newUserDefaults)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
            {
                throw new SessionTimeOutException();
            } //if

            Domain domain = null;
            // GetDomain reports success through its return value. On false the out value is not
            // used, and the method stops with an exception naming the domain.
            if (!mailman.GetDomain(domainName, out domain))
            {
                throw new Exception(String.Format("Domain {0} does not exist.", domainName));
            } //if/else
            MailStore.UserSettings DefaultUserSettings = new MailStore.UserSettings();
            DefaultUserSettings.blockImages = newUserDefaults.blockImages;
            DefaultUserSettings.syncPanels = newUserDefaults.syncPanels;
            DefaultUserSettings.previewAutoPreview = newUserDefaults.previewAutoPreview;
            DefaultUserSettings.previewOnRight = newUserDefaults.previewOnRight;
            DefaultUserSettings.previewUsePreview = newUserDefaults.previewUsePreview;
            DefaultUserSettings.popupCalendars = newUserDefaults.popupCalendars;
            DefaultUserSettings.popupContacts = newUserDefaults.popupContacts;
            DefaultUserSettings.popupNotes = newUserDefaults.popupNotes;
            DefaultUserSettings.popupTasks = newUserDefaults.popupTasks;
            DefaultUserSettings.openMessageInWindow = newUserDefaults.openMessageInWindow;
            DefaultUserSettings.messagesPerPage = newUserDefaults.messagesPerPage;
            DefaultUserSettings.upcomingEventsDuration = newUserDefaults.upcomingEventsDuration;
            DefaultUserSettings.messageRefreshRateInSeconds = newUserDefaults.messageRefreshRateInSeconds;
            // sortBy arrives as a string and is parsed by member name with ignoreCase true, so a
            // name differing only in case from a MessageSortingOptions member is accepted. A name
            // that matches no member makes Enum.Parse throw ArgumentException before the domain's
            // settings are touched.
            DefaultUserSettings.sortBy = (MessageSortingOptions)Enum.Parse(typeof(MessageSortingOptions), newUserDefaults.sortBy, true);
            DefaultUserSettings.sortDescending = newUserDefaults.sortDescending;
            DefaultUserSettings.viewMessagesAs = newUserDefaults.viewMessagesAs;
            DefaultUserSettings.disableReminders = newUserDefaults.disableReminders;
            DefaultUserSettings.autoPopupReminders = newUserDefaults.autoPopupReminders;
            DefaultUserSettings.enableSounds = newUserDefaults.enableSounds;
            DefaultUserSettings.eventGroups = newUserDefaults.eventGroups;
            DefaultUserSettings.alertProfiles = newUserDefaults.alertProfiles;
            DefaultUserSettings.autoRespondOnDirectMailOnly = newUserDefaults.autoRespondOnDirectMailOnly;
            DefaultUserSettings.composeMethod = newUserDefaults.composeMethod;
            DefaultUserSettings.textEncoding = newUserDefaults.textEncoding;
            DefaultUserSettings.composeFont = newUserDefaults.composeFont;
            DefaultUserSettings.composeFontSize = newUserDefaults.composeFontSize;
            DefaultUserSettings.saveCopyAsSent = newUserDefaults.saveCopyAsSent;
            DefaultUserSettings.popupNewMessage = newUserDefaults.popupNewMessage;
            DefaultUserSettings.closeMessage = newUserDefaults.closeMessage;
            DefaultUserSettings.requestReceipts = newUserDefaults.requestReceipts;
            DefaultUserSettings.enableDomainKeySigning = newUserDefaults.enableDomainKeySigning;
            DefaultUserSettings.forwardAs = newUserDefaults.forwardAs;
            DefaultUserSettings.autoSaveDraftTime = newUserDefaults.autoSaveDraftTime;
            // headerDisplay is converted from its string form the same way, case-insensitively,
            // into HeaderDisplayOptions.
            DefaultUserSettings.headerDisplay = (HeaderDisplayOptions)Enum.Parse(typeof(HeaderDisplayOptions), newUserDefaults.headerDisplay, true);
            DefaultUserSettings.replyMessageIndicator = newUserDefaults.replyMessageIndicator;
            DefaultUserSettings.embedReplies = newUserDefaults.embedReplies;
            DefaultUserSettings.plusAddressingEnabled = newUserDefaults.plusAddressingEnabled;
            DefaultUserSettings.plusAddressingFolder = newUserDefaults.plusAddressingFolder;
            DefaultUserSettings.maxMessagesSentPerHourEnabled = newUserDefaults.maxMessagesSentPerHourEnabled;
            DefaultUserSettings.maxMessagesSentPerHour = newUserDefaults.maxMessagesSentPerHour;
            DefaultUserSettings.maxSmtpOutBandwidthPerHourEnabled = newUserDefaults.maxSmtpOutBandwidthPerHourEnabled;
            DefaultUserSettings.maxSmtpOutBandwidthPerHour = newUserDefaults.maxSmtpOutBandwidthPerHour;
            DefaultUserSettings.enableAnimations = newUserDefaults.enableAnimations;
            DefaultUserSettings.scrollMenu = newUserDefaults.scrollMenu;
            DefaultUserSettings.lockPassword = newUserDefaults.lockPassword;
            DefaultUserSettings.timeZoneIndex = newUserDefaults.timeZoneIndex;
            DefaultUserSettings.dictionaryLanguage = newUserDefaults.dictionaryLanguage;
            DefaultUserSettings.startupPage = newUserDefaults.startupPage;
            DefaultUserSettings.disableGreylisting = newUserDefaults.disableGreylisting;
            // The remoting AuthType is converted to the store enum through its member name, so
            // both enums must share member names; ignoreCase only tolerates differences in casing.
            DefaultUserSettings.AuthType = (MailStore.AuthenticationType)System.Enum.Parse(typeof(MailStore.AuthenticationType), newUserDefaults.AuthType.ToString(), true);
            // The delete option is stored as its enum name string; GetNewUserDefaultSettings
            // parses that string back into DeleteOptionType.
            DefaultUserSettings.DeletedMessageAction = newUserDefaults.DeleteOption.ToString();
            DefaultUserSettings.HideFromLdap = newUserDefaults.HideFromLdap;
            DefaultUserSettings.MailboxSize = newUserDefaults.MailboxSize;
            DefaultUserSettings.WindowsDomainName = newUserDefaults.WindowsDomainName;
            DefaultUserSettings.WindowsDomainOU = newUserDefaults.WindowsDomainOU;
            DefaultUserSettings.PreviewLines = newUserDefaults.PreviewLines;
            DefaultUserSettings.deleteMailOnForward = newUserDefaults.deleteMailOnForward;
            DefaultUserSettings.spamForwardOption = newUserDefaults.spamForwardOption;
            DefaultUserSettings.forwardingAddress = newUserDefaults.forwardingAddress;
            DefaultUserSettings.enablePopRetrieval = newUserDefaults.enablePopRetrieval;
            // The new object is attached only after all scalar fields are copied, so a parse
            // failure above leaves the domain's existing defaults in place.
            domain.settings.NewUserDefaultSettings = DefaultUserSettings;
            // UserGroups is rebuilt as an array of the same length with one CustomUserGroup per
            // incoming group, in the same order. An empty incoming array leaves the defaults with
            // no groups.
            domain.settings.NewUserDefaultSettings.UserGroups = new MailStore.UserGroup[newUserDefaults.UserGroups.Length];
            for (int i = 0; i < newUserDefaults.UserGroups.Length; i++)
            {
                domain.settings.NewUserDefaultSettings.UserGroups[i] = new MailStore.CustomUserGroup(newUserDefaults.UserGroups[i].guid, newUserDefaults.UserGroups[i].name, newUserDefaults.UserGroups[i].userNames);
            }
            // SaveSettings runs after the groups are filled, because the loop writes into the same
            // object already attached to domain.settings, and the saved state must include them.
            domain.SaveSettings();
        } //UpdateDomain

        #region Domains

        /// <summary>
        /// Lists the domains.
        /// </summary>
        /// <param name="sessionStr"></param>
        /// <returns></returns>
        public DomainData[] ListDomains(string sessionStr)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
            {
                throw new SessionTimeOutException();
            } //if
            // Builds one DomainData per domain in mailman.DomainsArr, in list order, so index i of
            // the result describes domain i.
            DomainData[] domainArr = new DomainData[mailman.DomainsArr.Count];
            List<Domain> appDomains = mailman.DomainsArr;
            for (int i = 0; i < appDomains.Count; i++)
            {
                // DomainData is constructed from the name and path, then the enabled flag, user,
                // alias and mailing-list counts and size are copied from the live Domain object.
                DomainData data = new DomainData(appDomains[i].name, appDomains[i].Path);
                data.IsEnabled = appDomains[i].settings.isEnabled;
                data.UserCount = appDomains[i].UserCount;
                data.AliasCount = appDomains[i].AliasCount;
                data.ListCount = appDomains[i].MailingListCount;
                data.Size = appDomains[i].Size;
                domainArr[i] = data;
            } //for
            return domainArr;
        } //ListDomains

        /// <summary>
        /// Filtered overload that keeps domains whose name contains searchStr as a substring. Both
        /// sides are lowered with ToLowerInvariant, so "EXAMPLE" matches "mail.example.com". An
        /// empty search string matches every domain, since every string contains the empty string.
        /// </summary>
        public DomainData[] ListDomains(string sessionStr, string searchStr)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
            {
                throw new SessionTimeOutException();
            } //if
            string searchTerm = searchStr.ToLowerInvariant();
            List<DomainData> retVal = new List<DomainData>();
            List<Domain> appDomains = mailman.DomainsArr;
            for (int i = 0; i < appDomains.Count; i++)
            {
                if (appDomains[i].name.ToLowerInvariant().Contains(searchTerm))
                {
                    DomainData data = new DomainData(appDomains[i].name, appDomains[i].Path);
                    data.IsEnabled = appDomains[i].settings.isEnabled;
                    data.UserCount = appDomains[i].UserCount;
                    data.AliasCount = appDomains[i].AliasCount;
                    data.ListCount = appDomains[i].MailingListCount;
                    data.Size = appDomains[i].Size;
                    retVal.Add(data);
                } //if
            } //for
            // The list grows only for matches, so the result can be an empty array but is not
            // null.
            return retVal.ToArray();
        } //ListDomains

        #endregion

        #region Users

        /// <summary>
        /// Lists the users.
        /// </summary>
        /// <param name="sessionStr"></param>
        /// <param name="domainName">Domain to find users by</param>
        /// <returns></returns>
        public UserData[] ListUsers(string sessionStr, string domainName)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
            {
                throw new SessionTimeOutException();
            } //if
            UserData[] retVal = null;
            MailStore.User user = null;
            Domain domain = null;
            if (!mailman.GetDomain(domainName, out domain))
            {
                throw new Exception("Failed list users for the domain. The domain not found.");
            } //if
            MailStore.User[] users = domain.UsersArr;
            // The result holds one UserData per entry of domain.UsersArr, in the same order.
            retVal = new UserData[users.Length];
            for (int i = 0; i < users.Length; i++)
            {
                user = users[i];
                // The constructor receives the two admin flags, the display name, the user name,
                // the domainName argument as given and the stored password; the remaining fields
                // are set after construction.
                retVal[i] = new UserData(new SecurityFlagsData(user.Security.isSystemAdmin, user.Security.isDomainAdmin),
                                         user.ContactInformation.Name.DisplayAs, user.UserName, domainName, user.Password);
                retVal[i].passwordLocked = user.LockPassword;
                retVal[i].enablePopRetrieval = user.enablePopRetrieval;
                retVal[i].maxMailboxSize = user.maxMailboxSize;
                retVal[i].CreateDate = user.CreateDate;
                retVal[i].Description = user.Description;
                retVal[i].securityFlags.AuthenticatingWindowsDomain = user.Security.AuthenticatingWindowsDomain;
                // AuthType crosses from the store enum to the remoting enum by member name,
                // case-insensitively.
                retVal[i].securityFlags.AuthType = (AuthenticationType)Enum.Parse(typeof(AuthenticationType), user.Security.AuthType.ToString(), true);
                // The remoting flag is the inverse of the store setting: a user whose isEnabled is
                // false is reported with IsDisabled true.
                retVal[i].securityFlags.IsDisabled = !user.Settings.isEnabled;
            } //for
            return retVal;
        } //ListUsers


        /// <summary>
        /// Lists the users.
        /// </summary>
        /// <param name="sessionStr"></param>
        /// <param name="domainName">Domain to find users by</param>
        /// <param name="searchStr">Search for text</param>
        /// <returns></returns>
        public UserData[] ListUsers(string sessionStr, string domainName, string searchStr)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
            {
                throw new SessionTimeOutException();
            } //if
            UserData[] retVal = null;
            MailStore.User user = null;
            Domain domain = null;
            if (!mailman.GetDomain(domainName, out domain))
            {
                throw new Exception("Failed list users for the domain. The domain not found.");
            } //if
            // Matching is delegated to Domain.ListUsers(searchStr); the mapping into UserData
            // below is the same as in the unfiltered overload.
            MailStore.User[] users = domain.ListUsers(searchStr);
            retVal = new UserData[users.Length];
            for (int i = 0; i < users.Length; i++)
            {
                user = users[i];
                retVal[i] = new UserData(new SecurityFlagsData(user.Security.isSystemAdmin, user.Security.isDomainAdmin),
                                         user.ContactInformation.Name.DisplayAs, user.UserName, domainName, user.Password);
                retVal[i].passwordLocked = user.LockPassword;
                retVal[i].enablePopRetrieval = user.enablePopRetrieval;
                retVal[i].maxMailboxSize = user.maxMailboxSize;
                retVal[i].CreateDate = user.CreateDate;
                retVal[i].Description = user.Description;
                retVal[i].securityFlags.AuthenticatingWindowsDomain = user.Security.AuthenticatingWindowsDomain;
                retVal[i].securityFlags.AuthType = (AuthenticationType)Enum.Parse(typeof(AuthenticationType), user.Security.AuthType.ToString(), true);
                retVal[i].securityFlags.IsDisabled = !user.Settings.isEnabled;
            } //for
            return retVal;
        } //ListUsers

        /// <summary>
        /// Creates a user after checks in this order: session, server-wide user count, domain
        /// existence, per-domain user count. Store-level name exceptions are rethrown as the
        /// Remoting-namespace exceptions of the same names, so callers receive the remoting types.
        /// </summary>
        public void AddUser(string sessionStr, string domainName, UserData userData)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
            {
                throw new SessionTimeOutException();
            } //if
            // A server maxUsers of -1 turns the server-wide cap off. Otherwise the add is refused
            // once the total reaches the cap: with maxUsers 100, a UserCount of 100 throws
            // SystemLimitExceededException, while 99 passes.
            if (mailman.settings.maxUsers!=-1 && mailman.UserCount >= mailman.settings.maxUsers)
            {
                throw new SystemLimitExceededException();
            }
            // The domain is resolved only after the server-wide check, so on a full server a
            // request naming an unknown domain still gets SystemLimitExceededException.
            Domain domain = null;
            if (!mailman.GetDomain(domainName, out domain))
            {
                throw new Exception("Domain does not exist");
            }
            // The per-domain cap applies only when it is positive, so 0 or any negative value
            // means no domain limit. With maxUsers 10 and 10 existing users,
            // DomainLimitExceededException is thrown.
            if (domain.settings.maxUsers > 0 && domain.UserCount >= domain.settings.maxUsers)
            {
                throw new DomainLimitExceededException();
            }
            try
            {
                // The store flags start from the two admin flags, then take the auth type and the
                // Windows authenticating domain from the request.
                MailStore.SecurityFlags securityFlags = new MailStore.SecurityFlags(userData.securityFlags.IsSystemAdmin, userData.securityFlags.IsDomainAdmin);
                securityFlags.AuthType = (MailStore.AuthenticationType)Enum.Parse(typeof(AuthenticationType), userData.securityFlags.AuthType.ToString(), true);
                securityFlags.AuthenticatingWindowsDomain = userData.securityFlags.AuthenticatingWindowsDomain;
                // mailman.AddUser reports an ordinary failure by returning false, which becomes a
                // generic exception. Name conflicts arrive as exceptions and are translated by the
                // catch blocks below.
                if (!mailman.AddUser(domainName, userData.userName, userData.password, userData.fullName, securityFlags, userData.passwordLocked, userData.maxMailboxSize, userData.Description))
                {
                    throw new Exception("Failed to add user.");
                }
            }
            catch (MailStore.NameInUseException)
            {
                throw new Remoting.NameInUseException();
            }
            catch (MailStore.NameReservedException)
            {
                throw new Remoting.NameReservedException();
            }
        } //AddUser

        /// <summary>
        /// Deletion is handed to mailman.DeleteUser right after the session check, with no domain
        /// or user lookup in this method.
        /// </summary>
        public void DeleteUser(string sessionStr, string domainName, string userName)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
            {
                throw new SessionTimeOutException();
            } //if
            mailman.DeleteUser(domainName, userName);
        } //DeleteUser

        /// <summary>
        /// Looks the user up by full email address and overwrites the display name, password, lock
        /// flag, POP retrieval flag, mailbox size and security from userData, then calls user.Save.
        /// Each of these fields is replaced, so a caller that wants to keep the current password
        /// must send it back unchanged in userData.password.
        /// </summary>
        public void UpdateUser(string sessionStr, string email, UserData userData)
        {
            MailStore.User user = null;
            if (!RemoteSecurity.IsSessionValid(sessionStr))
            {
                throw new SessionTimeOutException();
            } //if
            if (!mailman.GetUser(email, ref user))
            {
                throw new Exception("User does not exist.");
            } //if
            user.ContactInformation.Name.DisplayAs = userData.fullName;
            user.Password = userData.password;
            user.LockPassword = userData.passwordLocked;
            // The lock flag is written to both the User property and the user's Settings object,
            // so readers of either one see the same value.
            user.Settings.lockPassword = userData.passwordLocked;
            user.enablePopRetrieval = userData.enablePopRetrieval;
            user.maxMailboxSize = userData.maxMailboxSize;
            // Security is replaced by a new SecurityFlags built from the request, not merged into
            // the existing one.
            user.Security = new MailStore.SecurityFlags(userData.securityFlags.IsSystemAdmin, userData.securityFlags.IsDomainAdmin);
            user.Security.AuthType = (MailStore.AuthenticationType)Enum.Parse(typeof(AuthenticationType), userData.securityFlags.AuthType.ToString(), true);
            user.Security.AuthenticatingWindowsDomain = userData.securityFlags.AuthenticatingWindowsDomain;
            user.Save();
        } //UpdateUser

        /// <summary>
        /// Returns one user as UserData. The domain is taken from the address, and isListModerator
        /// is computed by IsListModerator for that domain and user name.
        /// </summary>
        public UserData GetUser(string sessionStr, string email)
        {
            UserData retVal = UserData.Empty;
            MailStore.User user = null;
            string[] userParts = email.Trim().Split('@');
            if (!RemoteSecurity.IsSessionValid(sessionStr))
            {
                throw new SessionTimeOutException();
            } //if
            if (!mailman.GetUser(email, ref user))
            {
                throw new Exception("User does not exist.");
            } //if
            // This uses the store-to-remoting overload of CopySecurityFlags, which carries over
            // the auth type and Windows domain as well as both admin flags.
            retVal = new UserData(CopySecurityFlags(user.Security), user.ContactInformation.Name.DisplayAs, user.UserName, userParts[1], user.Password);
            retVal.maxMailboxSize = user.maxMailboxSize;
            retVal.isListModerator = IsListModerator(userParts[1], user.UserName);
            retVal.passwordLocked = user.LockPassword;
            retVal.enablePopRetrieval = user.enablePopRetrieval;
            return retVal;
        } //GetUser

        /// <summary>
        /// Returns the user named in the domain's mainDomainAdmin setting as UserData. A missing
        /// domain throws, but a missing admin user does not: the method then returns
        /// UserData.Empty.
        /// </summary>
        public UserData GetPrimaryDomainAdmin(string sessionStr, string domainName)
        {
            Domain domain = null;
            MailStore.User user = null;
            UserData retVal = UserData.Empty;

            if (!RemoteSecurity.IsSessionValid(sessionStr))
            {
                throw new SessionTimeOutException();
            } //if

            if (!mailman.GetDomain(domainName, out domain))
            {
                throw new Exception("Domain does not exist.");
            } //if

            // GetUser is called here with the domain and user name passed separately, unlike the
            // full-address form used by the other methods of this class.
            if (mailman.GetUser(domainName, domain.settings.mainDomainAdmin, ref user))
            {
                retVal = new UserData(CopySecurityFlags(user.Security), user.ContactInformation.Name.DisplayAs, user.UserName, domainName, user.Password);
                retVal.maxMailboxSize = user.maxMailboxSize;
                retVal.passwordLocked = user.LockPassword;
                retVal.enablePopRetrieval = user.enablePopRetrieval;
            } //if
            return retVal;
        } //GetPrimaryDomainAdmin

        /// <summary>
        /// Returns the domain's defaults for new users converted into the remoting UserSettings,
        /// the reverse direction of UpdateDomain.
        /// </summary>
        public UserSettings GetNewUserDefaultSettings(string sessionStr, string domainName)
        {                     
            if (!RemoteSecurity.IsSessionValid(sessionStr))
            {
                throw new SessionTimeOutException();
            } //if
            Domain domain;
            if (!mailman.GetDomain(domainName, out domain))
            {
                throw new Exception(String.Format("The domain '{0}' could not be found", domainName));
            }
            // When the settings object or its defaults are null, LoadSettings is called before any
            // field is read. The || short-circuits, so NewUserDefaultSettings is not read when
            // settings itself is null.
            if(domain.settings == null || domain.settings.NewUserDefaultSettings == null)
            {
                domain.LoadSettings();
            }
            UserSettings DefaultUserSettings = new UserSettings();
            DefaultUserSettings.blockImages = domain.settings.NewUserDefaultSettings.blockImages;
            DefaultUserSettings.syncPanels = domain.settings.NewUserDefaultSettings.syncPanels;
            DefaultUserSettings.previewAutoPreview = domain.settings.NewUserDefaultSettings.previewAutoPreview;
            DefaultUserSettings.previewOnRight = domain.settings.NewUserDefaultSettings.previewOnRight;
            DefaultUserSettings.previewUsePreview = domain.settings.NewUserDefaultSettings.previewUsePreview;
            DefaultUserSettings.openMessageInWindow = domain.settings.NewUserDefaultSettings.openMessageInWindow;
            DefaultUserSettings.popupCalendars = domain.settings.NewUserDefaultSettings.popupCalendars;
            DefaultUserSettings.popupContacts = domain.settings.NewUserDefaultSettings.popupContacts;
            DefaultUserSettings.popupNotes = domain.settings.NewUserDefaultSettings.popupNotes;
            DefaultUserSettings.popupTasks = domain.settings.NewUserDefaultSettings.popupTasks;
            DefaultUserSettings.messagesPerPage = domain.settings.NewUserDefaultSettings.messagesPerPage;
            DefaultUserSettings.upcomingEventsDuration = domain.settings.NewUserDefaultSettings.upcomingEventsDuration;
            DefaultUserSettings.messageRefreshRateInSeconds = domain.settings.NewUserDefaultSettings.messageRefreshRateInSeconds;
            // Enum-valued store fields are sent as their member names; UpdateDomain parses these
            // strings back into the store enums.
            DefaultUserSettings.sortBy = domain.settings.NewUserDefaultSettings.sortBy.ToString();
            DefaultUserSettings.sortDescending = domain.settings.NewUserDefaultSettings.sortDescending;
            DefaultUserSettings.viewMessagesAs = domain.settings.NewUserDefaultSettings.viewMessagesAs;
            DefaultUserSettings.disableReminders = domain.settings.NewUserDefaultSettings.disableReminders;
            DefaultUserSettings.autoPopupReminders = domain.settings.NewUserDefaultSettings.autoPopupReminders;
            DefaultUserSettings.enableSounds = domain.settings.NewUserDefaultSettings.enableSounds;
            DefaultUserSettings.eventGroups = domain.settings.NewUserDefaultSettings.eventGroups;
            DefaultUserSettings.alertProfiles = domain.settings.NewUserDefaultSettings.alertProfiles;
            DefaultUserSettings.autoRespondOnDirectMailOnly = domain.settings.NewUserDefaultSettings.autoRespondOnDirectMailOnly;
            DefaultUserSettings.composeMethod = domain.settings.NewUserDefaultSettings.composeMethod;
            DefaultUserSettings.textEncoding = domain.settings.NewUserDefaultSettings.textEncoding;
            DefaultUserSettings.composeFont = domain.settings.NewUserDefaultSettings.composeFont;
            DefaultUserSettings.composeFontSize = domain.settings.NewUserDefaultSettings.composeFontSize;
            DefaultUserSettings.saveCopyAsSent = domain.settings.NewUserDefaultSettings.saveCopyAsSent;
            DefaultUserSettings.popupNewMessage = domain.settings.NewUserDefaultSettings.popupNewMessage;
            DefaultUserSettings.closeMessage = domain.settings.NewUserDefaultSettings.closeMessage;
            DefaultUserSettings.requestReceipts = domain.settings.NewUserDefaultSettings.requestReceipts;
            DefaultUserSettings.enableDomainKeySigning = domain.settings.NewUserDefaultSettings.enableDomainKeySigning;
            DefaultUserSettings.embedReplies = domain.settings.NewUserDefaultSettings.embedReplies;
            DefaultUserSettings.forwardAs = domain.settings.NewUserDefaultSettings.forwardAs;
            DefaultUserSettings.autoSaveDraftTime = domain.settings.NewUserDefaultSettings.autoSaveDraftTime;
            DefaultUserSettings.headerDisplay = domain.settings.NewUserDefaultSettings.headerDisplay.ToString();
            DefaultUserSettings.plusAddressingEnabled = domain.settings.NewUserDefaultSettings.plusAddressingEnabled;
            DefaultUserSettings.plusAddressingFolder = domain.settings.NewUserDefaultSettings.plusAddressingFolder;
            DefaultUserSettings.maxMessagesSentPerHourEnabled = domain.settings.NewUserDefaultSettings.maxMessagesSentPerHourEnabled;
            DefaultUserSettings.maxMessagesSentPerHour = domain.settings.NewUserDefaultSettings.maxMessagesSentPerHour;
            DefaultUserSettings.maxSmtpOutBandwidthPerHourEnabled = domain.settings.NewUserDefaultSettings.maxSmtpOutBandwidthPerHourEnabled;
            DefaultUserSettings.maxSmtpOutBandwidthPerHour = domain.settings.NewUserDefaultSettings.maxSmtpOutBandwidthPerHour;
            DefaultUserSettings.timeZoneIndex = domain.settings.NewUserDefaultSettings.timeZoneIndex;
            DefaultUserSettings.enableAnimations = domain.settings.NewUserDefaultSettings.enableAnimations;
            DefaultUserSettings.scrollMenu = domain.settings.NewUserDefaultSettings.scrollMenu;
            DefaultUserSettings.lockPassword = domain.settings.NewUserDefaultSettings.lockPassword;
            DefaultUserSettings.dictionaryLanguage = domain.settings.NewUserDefaultSettings.dictionaryLanguage;
            DefaultUserSettings.startupPage = domain.settings.NewUserDefaultSettings.startupPage;
            DefaultUserSettings.disableGreylisting = domain.settings.NewUserDefaultSettings.disableGreylisting;
            // AuthType is mapped between the two enums by member name, ignoring case.
            DefaultUserSettings.AuthType = (AuthenticationType)Enum.Parse(typeof(AuthenticationType), domain.settings.NewUserDefaultSettings.AuthType.ToString(), true);
            // DeletedMessageAction is stored as a string and parsed into DeleteOptionType; a
            // stored value that names no member throws ArgumentException.
            DefaultUserSettings.DeleteOption = (DeleteOptionType)Enum.Parse(typeof(DeleteOptionType), domain.settings.NewUserDefaultSettings.DeletedMessageAction.ToString(), true);
            DefaultUserSettings.HideFromLdap = domain.settings.NewUserDefaultSettings.HideFromLdap;
            DefaultUserSettings.MailboxSize = domain.settings.NewUserDefaultSettings.MailboxSize;
            DefaultUserSettings.WindowsDomainName = domain.settings.NewUserDefaultSettings.WindowsDomainName;
            DefaultUserSettings.WindowsDomainOU = domain.settings.NewUserDefaultSettings.WindowsDomainOU;
            DefaultUserSettings.PreviewLines = domain.settings.NewUserDefaultSettings.PreviewLines;
            DefaultUserSettings.spamForwardOption = domain.settings.NewUserDefaultSettings.spamForwardOption;
            DefaultUserSettings.deleteMailOnForward = domain.settings.NewUserDefaultSettings.deleteMailOnForward;
            DefaultUserSettings.forwardingAddress = domain.settings.NewUserDefaultSettings.forwardingAddress;
            DefaultUserSettings.enablePopRetrieval = domain.settings.NewUserDefaultSettings.enablePopRetrieval;
            DefaultUserSettings.lockPassword = domain.settings.NewUserDefaultSettings.lockPassword;
            // Each store group becomes a remoting UserGroup carrying its guid, name, user names
            // and IsProtected flag, in the same order.
            DefaultUserSettings.UserGroups = new UserGroup[domain.settings.NewUserDefaultSettings.UserGroups.Length];
            for (int i = 0; i < domain.settings.NewUserDefaultSettings.UserGroups.Length; i++)
            {
                DefaultUserSettings.UserGroups[i] = new UserGroup(domain.settings.NewUserDefaultSettings.UserGroups[i].Guid, domain.settings.NewUserDefaultSettings.UserGroups[i].Name, domain.settings.NewUserDefaultSettings.UserGroups[i].UserNames, domain.settings.NewUserDefaultSettings.UserGroups[i].IsProtected);
            }
            return DefaultUserSettings;
        } //GetNewUserDefaultSettings

        public void SetPrimaryDomainAdmin(string sessionStr, string domainName, string adminUserName)
        {
            Domain domain = null;
            MailStore.User user = null;

            if (adminUserName.IndexOf("@") != -1)
            {
                adminUserName = adminUserName.Substring(0, adminUserName.IndexOf("@"));

            } //if

            // The name is trimmed before the session check, but the trimming changes only the
            // local variable, so a rejected session leaves nothing altered.
            if (!RemoteSecurity.IsSessionValid(sessionStr))
            {
                throw new SessionTimeOutException();
            } //if

            if (!mailman.GetDomain(domainName, out domain))
            {
                throw new Exception("Domain does not exist.");
            } //if

            // The user is looked up inside the domain by bare user name, which is why the suffix
            // was removed first.
            if (!domain.GetUser(adminUserName, ref user))
            {
                throw new Exception("User does not exist.");
            } //if

            // The user is saved only when the domain-admin flag actually changes; an existing
            // domain admin is left untouched.
            if (!user.Security.isDomainAdmin)
            {
                user.Security.isDomainAdmin = true;
                user.Save();
            } //if

            // The user's Save happens before the domain settings are saved, so the named primary
            // admin already has persisted domain-admin rights when the name itself is persisted.
            domain.settings.mainDomainAdmin = adminUserName;

            domain.SaveSettings();

        } //SetPrimaryDomainAdmin
        #endregion

        #region Extra Functions

        /// <summary>
        /// Converts remoting security flags into the store type, copying both admin flags, the
        /// Windows authenticating domain, and the auth type by member name.
        /// </summary>
        private MailStore.SecurityFlags CopySecurityFlags(SecurityFlagsData secFlagsData)
        {
            MailStore.SecurityFlags secFlags = new MailStore.SecurityFlags();
            secFlags.isSystemAdmin = secFlagsData.IsSystemAdmin;
            secFlags.isDomainAdmin = secFlagsData.IsDomainAdmin;
            secFlags.AuthenticatingWindowsDomain = secFlagsData.AuthenticatingWindowsDomain;
            secFlags.AuthType = (MailStore.AuthenticationType)Enum.Parse(typeof(AuthenticationType), secFlagsData.AuthType.ToString(), true);
            return secFlags;
        }

        /// <summary>
        /// Reverse conversion used by GetUser and GetPrimaryDomainAdmin. The two overloads differ
        /// only in parameter type, so the argument's type selects the direction.
        /// </summary>
        private SecurityFlagsData CopySecurityFlags(MailStore.SecurityFlags secFlags)
        {
            SecurityFlagsData secFlagsData = new SecurityFlagsData();
            secFlagsData.IsSystemAdmin = secFlags.isSystemAdmin;
            secFlagsData.IsDomainAdmin = secFlags.isDomainAdmin;
            secFlagsData.AuthenticatingWindowsDomain = secFlags.AuthenticatingWindowsDomain;
            secFlagsData.AuthType = (AuthenticationType)Enum.Parse(typeof(AuthenticationType), secFlags.AuthType.ToString(), true);
            return secFlagsData;
        }

        /// <summary>
        /// Changes a user's password only when oldPassword equals the stored value exactly (C#
        /// string != is an ordinal, case-sensitive comparison), then saves the user.
        /// </summary>
        public void SetPassword(string sessionStr, string email, string oldPassword, string newPassword)
        {
            MailStore.User user = null;
            if (!RemoteSecurity.IsSessionValid(sessionStr))
            {
                throw new SessionTimeOutException();
            } //if
            if (!mailman.GetUser(email, ref user))
            {
                throw new Exception("Failed to get user.");
            } //if
            // On a mismatch the exception is thrown before any assignment, so the user object is
            // left unmodified and nothing is saved.
            if (user.Password != oldPassword)
            {
                throw new Exception("Password supplied did not match the current user's password.");
            } //if
            user.Password = newPassword;
            user.Save();
        } //SetPassword

        /// <summary>
        /// Replaces a user's security flags with a store copy of securityFlagsData and saves.
        /// Nothing is merged with the previous flags.
        /// </summary>
        public void SetSecurityLevel(string sessionStr, string email, SecurityFlagsData securityFlagsData)
        {
            MailStore.User user = null;
            if (!RemoteSecurity.IsSessionValid(sessionStr))
            {
                throw new SessionTimeOutException();
            } //if
            if (!mailman.GetUser(email, ref user))
            {
                throw new Exception("Failed to get user.");
            } //if
            user.Security = CopySecurityFlags(securityFlagsData);
            user.Save();
        } //SetSecurityLevel

        #endregion

        #region Folders
        /// <summary>
        /// Summarises one folder: the total message count, how many of those carry the deleted
        /// flag, and the unseen count reported by the mailbox.
        /// </summary>
        public FolderInfo GetFolderInfo(string sessionStr, string emailAddress, string folderName)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
            {
                throw new SessionTimeOutException();
            } //if

            MailboxManager mailboxMan = null;
            Mailbox mailbox = null;
            MailMessage mailMessage = null;
            FolderInfo folderInfo = new FolderInfo();

            if (!mailman.GetMailboxManager(emailAddress, out mailboxMan))
            {
                throw new Exception(String.Format("Mailbox {0} does not exist.", emailAddress));
            } //if

            // A null from GetMailbox is treated as an unknown folder and becomes an exception
            // naming both the folder and the mailbox.
            mailbox = mailboxMan.GetMailbox(folderName);
            if (mailbox == null)
            {
                throw new Exception(String.Format("Subfolder {0} does not exist in mailbox {1}.", folderName, emailAddress));
            } //if

            // Counts messages whose flags mark them deleted but which are still held in the
            // folder's message list.
            int deletedMessages = 0;

            // MessageArr is copied into a new list so the loop counts over a snapshot.
            // TotalMessages includes flagged messages: 10 messages with 3 flagged give
            // TotalMessages 10 and DeletedMessages 3.
            List<MailMessage> messages = new List<MailMessage>(mailbox.MessageArr);
            for (int i = 0; i < messages.Count; i++)
            {
                mailMessage = messages[i];
                if (mailMessage.Flags.isDeleted)
                {
                    deletedMessages++;
                } //if

            } //for

            folderInfo.DeletedMessages = deletedMessages;
            // UnreadCount comes from the mailbox's own unseen count, not from the loop above.
            folderInfo.UnreadCount = mailbox.GetUnseenCount();
            folderInfo.TotalMessages = messages.Count;
            folderInfo.Name = folderName;
            return folderInfo;
        }

        /// <summary>
        /// Returns the folder
        /// </summary>
        /// <param name="sessionStr">Current session string</param>
        /// <param name="emailAddress">User email address</param>
        /// <param name="folderName">Folder name</param>
        /// <returns></returns>
        public Folder GetFolder(string sessionStr, string emailAddress, string folderName)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
            {
                throw new SessionTimeOutException();
            } //if

            string[] userParts = emailAddress.Split('@');
            Domain domain;
            MailStore.User user = null;
            mailman.GetDomain(userParts[1], out domain);
            domain.GetUser(userParts[0], ref user);

            MailboxManager mailboxMan = null;
            Mailbox mailbox = null;
            Folder folder = null;
            // The mailbox manager is resolved from the full address, as in GetFolderInfo.
            if (!mailman.GetMailboxManager(emailAddress, out mailboxMan))
            {
                throw new Exception(String.Format("Mailbox {0} does not exist.", emailAddress));
            } //if
            mailbox = mailboxMan.GetMailbox(folderName);
            folder = new Folder(mailbox.Name, mailbox.UidValidityValue, mailbox.Size, "");
            int recent = mailbox.GetRecentCount();
            // IsMarked is true whenever at least one message is recent; IsSubscribed and NoSelect
            // are set to false here.
            folder.IsMarked = recent > 0;
            folder.IsSubscribed = false;
            folder.NoSelect = false;
            folder.Recent = recent;
            folder.UnRead = mailbox.GetUnseenCount();
            folder.TotalMessages = mailbox.MessageArr.Count;
            return folder;
        } //GetFolder


        /// <summary>
        /// Lists the folders of a mailbox.
        /// </summary>
        /// <param name="session">The session.</param>
        /// <param name="email">The email address to list the folders for.</param>
        /// <param name="recursive">Whether to build the folder list recursively.</param>
        /// <returns></returns>
        public Folder[] ListFolders(string session, string email, bool recursive)
        {
            // recursive selects the FolderBuilder hierarchy. Otherwise a flat array is built with
            // one entry per mailbox name.
            if (recursive)
                return ListFoldersRecursively(session, email);
            else
                return ListFoldersOldWay(session, email);
        } //ListFolders

        /// <summary>
        /// Builds the folder tree with FolderBuilder from the mailbox manager, passing '\\' as the
        /// hierarchy separator.
        /// </summary>
        private Folder[] ListFoldersRecursively(string session, string email)
        {
            // A session equal to RemoteWrapper.passStr is accepted without RemoteSecurity
            // validation; any other value must be a valid session.
            if (session != Remoting.EmailReports.RemoteWrapper.passStr && !RemoteSecurity.IsSessionValid(session))
            {
                throw new SessionTimeOutException();
            } //if

            MailboxManager mbMgr;
            if (!mailman.GetMailboxManager(email, out mbMgr))
            {
                throw new Exception("Failed to list folders in mailbox. Mailbox not found.");
            }

            MailboxInfo[] list = mbMgr.MailboxNames.ToArray();
            FolderBuilder fb = new FolderBuilder();
            Folder[] folders = fb.BuildFolderList(mbMgr, '\\');
            return folders;
        } //ListFoldersRecursively

        /// <summary>
        /// Flat listing: one Folder per entry in MailboxNames, in that order, each carrying recent,
        /// unread and total message counts.
        /// </summary>
        private Folder[] ListFoldersOldWay(string sessionStr, string emailAddress)
        {
            if (sessionStr != Remoting.EmailReports.RemoteWrapper.passStr && !RemoteSecurity.IsSessionValid(sessionStr))
            {
                throw new SessionTimeOutException();
            } //if

            Folder[] retVal = null;
            MailboxManager mailbox = null;
            Mailbox sMailbox = null;
            int recent = 0;
            retVal = new Folder[0];
            if (!mailman.GetMailboxManager(emailAddress, out mailbox))
            {
                throw new Exception("Failed to list folders in mailbox. Mailbox not found.");
            } //if
            // The names are copied into a list and the result array is sized to match, so index i
            // of the result corresponds to name i.
            List<MailboxInfo> subMBNames = new List<MailboxInfo>(mailbox.MailboxNames);
            retVal = new Folder[subMBNames.Count];
            for (int i = 0; i < subMBNames.Count; i++)
            {
                MailboxInfo mbName = subMBNames[i];
                // A name whose mailbox cannot be opened yields Folder.Empty at its index rather
                // than shrinking the array.
                sMailbox = mailbox.GetMailbox(mbName.name);
                if (sMailbox != null)
                {
                    recent = sMailbox.GetRecentCount();
                    // The recent count is fetched once and reused for both IsMarked and Recent.
                    retVal[i] = new Folder(mbName.name, sMailbox.UidValidityValue, sMailbox.Size, "");
                    retVal[i].IsMarked = recent > 0;
                    retVal[i].IsSubscribed = false;
                    retVal[i].NoSelect = false;
                    retVal[i].Recent = recent;
                    retVal[i].UnRead = sMailbox.GetUnseenCount();
                    retVal[i].TotalMessages = sMailbox.MessageArr.Count;
                    // Well-known folder names are matched case-insensitively. "INBOX" gets
                    // SetSwitches(false, false, true), while Deleted Items, Trash, Drafts, Junk
                    // E-mail and Sent Items share (false, true, true); any other folder keeps
                    // whatever the Folder constructor set.
                    if (retVal[i].Name.ToLowerInvariant() == "inbox")
                    {
                        retVal[i].SetSwitches(false, false, true);
                    }
                    else if (retVal[i].Name.ToLowerInvariant() == "deleted items" || retVal[i].Name.ToLowerInvariant() == "trash")
                    {
                        retVal[i].SetSwitches(false, true, true);
                    }
                    else if (retVal[i].Name.ToLowerInvariant() == "drafts")
                    {
                        retVal[i].SetSwitches(false, true, true);
                    }
                    else if (retVal[i].Name.ToLowerInvariant() == "junk e-mail")
                    {
                        retVal[i].SetSwitches(false, true, true);
                    }
                    else if (retVal[i].Name.ToLowerInvariant() == "sent items")
                    {
                        retVal[i].SetSwitches(false, true, true);
                    }
                } //if
                else
                {
                    retVal[i] = Folder.Empty;
                } //else
            } //for
            return retVal;
        } //ListFoldersOldWay

        /// <summary>
        /// Adds a folder to a mailbox.
        /// </summary>
        /// <param name="sessionStr">The session.</param>
        /// <param name="emailAddress">The email address to add the folder for.</param>
        /// <param name="folderName">Name of the folder to add.</param>
        public void AddFolder(string sessionStr, string emailAddress, string folderName)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
            {
                throw new SessionTimeOutException();
            } //if
            MailboxManager mailbox = null;

            // Backslashes in the requested name become forward slashes before creation, so
            // "Work\Reports" is created as "Work/Reports".
            folderName = folderName.Replace("\\", "/");

            if (!mailman.GetMailboxManager(emailAddress, out mailbox))
            {
                throw new Exception("Failed to add the folder to the mailbox. Mailbox not found.");
            } //if
            // CreateMailbox reports failure by returning false, which is raised as a generic
            // exception; on success the method returns nothing.
            if (!mailbox.CreateMailbox(folderName))
            {
                throw new Exception("Failed to add the folder to the mailbox.");
            } //if
        } //AddFolder

        #endregion        

    } //class
    
    #endregion

} //namespace
