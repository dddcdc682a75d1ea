/*
 * Forwards event, alert, user, domain and settings requests to the RemoteMail remoting service,
 * one static method per service call, each passing the session string taken from a UserData. Every
 * method follows the same recovery path. It makes the call, and if that fails with
 * SessionTimeOutException it calls Login with the user's stored email address and password, then
 * repeats the call once with the new session string. A failure on that second attempt propagates
 * to the caller. The add, update and remove methods for alert profiles catch every exception, not
 * only timeouts, so any failure triggers the re-login and retry. The UserData returned by Login is
 * held only in the method's local parameter, so the caller's own variable still refers to the
 * object it passed in.
 */
using System;
using System.Collections.Generic;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.Events;

namespace QualeLio.HelperClasses
{
    public partial class RemoteWrapper
    {
        #region Events And Alerts

        #region EventHooks
        /// <summary>
        /// Passes the three level flags straight through to the service, so which scopes of
        /// categories come back is decided remotely; the retry after a timeout reuses the same
        /// domain and flags.
        /// </summary>
        public static List<string> GetEventCategories(UserData usr, string domain, bool systemLevel, bool domainLevel, bool userLevel)
        {
            List<string> retVal = new List<string>();
            try
            {
                // usr.sessionStr must hold the current session; an expired one surfaces here as
                // SessionTimeOutException and sends control to the catch block below.
                retVal = RemoteMail.GetEventCategories(usr.sessionStr, domain, systemLevel, domainLevel, userLevel);
            }
            catch (SessionTimeOutException)
            {
                // Re-login needs usr.EmailAddress and usr.password to be populated; if Login
                // itself throws, the exception leaves this method without a second call.
                usr = Login(usr.EmailAddress, usr.password);
                // Only one retry is made: a second timeout or any other failure here is not caught
                // and reaches the caller.
                retVal = RemoteMail.GetEventCategories(usr.sessionStr, domain, systemLevel, domainLevel, userLevel);
            }
            return retVal;
        }

        /// <summary>
        /// Returns the service's result directly, so what comes back for an unknown guid is
        /// whatever the service returns, with no local default.
        /// </summary>
        public static EventHook GetEventHookByGuid(UserData usr, string guid)
        {
            try
            {
                return RemoteMail.GetEventHookByGuid(usr.sessionStr, guid);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                return RemoteMail.GetEventHookByGuid(usr.sessionStr, guid);
            }
        }

        /// <summary>
        /// Looks up hooks by the owner string exactly as given; no normalisation of the owner value
        /// happens here.
        /// </summary>
        public static List<EventHook> GetEventHooksByOwner(UserData usr, string owner)
        {
            List<EventHook> retVal = new List<EventHook>();
            try
            {
                retVal = RemoteMail.GetEventHooksByOwner(usr.sessionStr, owner);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                retVal = RemoteMail.GetEventHooksByOwner(usr.sessionStr, owner);
            }
            return retVal;
        }

        /// <summary>
        /// Category lookup is scoped by domain; both strings go unchanged to the service on each
        /// attempt.
        /// </summary>
        public static List<Event> GetEventsByCategory(UserData usr, string domain, string category)
        {
            List<Event> retVal = new List<Event>();
            try
            {
                retVal = RemoteMail.GetEventsByCategory(usr.sessionStr, domain, category);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                retVal = RemoteMail.GetEventsByCategory(usr.sessionStr, domain, category);
            }
            return retVal;
        }

        /// <summary>
        /// The dictionary and its keys come from the service; this method adds no filtering or
        /// ordering.
        /// </summary>
        public static Dictionary<int, Event> GetEventList(UserData usr)
        {
            try
            {
                return RemoteMail.GetEventList(usr.sessionStr);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                return RemoteMail.GetEventList(usr.sessionStr);
            }
        }

        /// <summary>
        /// Same single-retry timeout handling as the other lookups, returning the service's Event
        /// directly.
        /// </summary>
        public static Event GetEventByGuid(UserData usr, string guid)
        {
            try
            {
                return RemoteMail.GetEventByGuid(usr.sessionStr, guid);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                return RemoteMail.GetEventByGuid(usr.sessionStr, guid);
            }
        }

        /// <summary>
        /// Unlike the event lookups, the catch below names no exception type, so any failure of the
        /// first call, not only a session timeout, leads to a re-login and a second add with the
        /// same profile object.
        /// </summary>
        public static void AddUserAlertProfile(UserData usr, string email, AlertProfile profile)
        {
            try
            {
                RemoteMail.AddUserAlertProfile(usr.sessionStr, email, profile);
            }
            catch
            {
                // Because every exception lands here, a profile the service rejected is sent a
                // second time after logging in again; the second call's exception is what the
                // caller sees.
                usr = Login(usr.EmailAddress, usr.password);
                RemoteMail.AddUserAlertProfile(usr.sessionStr, email, profile);
            }
        }

        /// <summary>
        /// Updates the profile held for the given email address; any failure of the first call
        /// triggers the re-login and a repeat of the update with the same object.
        /// </summary>
        public static void UpdateUserAlertProfile(UserData usr, string email, AlertProfile profile)
        {
            try
            {
                RemoteMail.UpdateUserAlertProfile(usr.sessionStr, email, profile);
            }
            catch
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteMail.UpdateUserAlertProfile(usr.sessionStr, email, profile);
            }
        }

        /// <summary>
        /// Removal is keyed by profile guid within the given email address; every exception from
        /// the first call leads to one retry after logging in.
        /// </summary>
        public static void RemoveUserAlertProfile(UserData usr, string email, string profileGuid)
        {
            try
            {
                RemoteMail.RemoveUserAlertProfile(usr.sessionStr, email, profileGuid);
            }
            catch
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteMail.RemoveUserAlertProfile(usr.sessionStr, email, profileGuid);
            }
        }

        /// <summary>
        /// Only a session timeout is retried here, unlike the add, update and remove methods for
        /// user alert profiles above.
        /// </summary>
        public static List<AlertProfile> GetUserAlertProfiles(UserData usr, string email)
        {
            List<AlertProfile> retVal = new List<AlertProfile>();
            try
            {
                retVal = RemoteMail.GetUserAlertProfiles(usr.sessionStr, email);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                retVal = RemoteMail.GetUserAlertProfiles(usr.sessionStr, email);
            }
            return retVal;
        }

        /// <summary>
        /// The profile built on the line below is replaced by whatever the service returns, in both
        /// the first attempt and the retry path.
        /// </summary>
        public static AlertProfile GetUserAlertProfile(UserData usr, string email, string profileGuid)
        {
            AlertProfile profile = new AlertProfile();
            try
            {
                profile = RemoteMail.GetUserAlertProfile(usr.sessionStr, email, profileGuid);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                profile = RemoteMail.GetUserAlertProfile(usr.sessionStr, email, profileGuid);
            }
            return profile;
        }
        /// <summary>
        /// Domain-level counterpart of AddUserAlertProfile, keyed by domain name instead of email;
        /// like it, any exception triggers a re-login and one more attempt.
        /// </summary>
        public static void AddDomainAlertProfile(UserData usr, string domain, AlertProfile profile)
        {
            try
            {
                RemoteMail.AddDomainAlertProfile(usr.sessionStr, domain, profile);
            }
            catch
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteMail.AddDomainAlertProfile(usr.sessionStr, domain, profile);
            }
        }

        /// <summary>
        /// Any exception from the first update leads to logging in again and sending the same
        /// profile a second time.
        /// </summary>
        public static void UpdateDomainAlertProfile(UserData usr, string domain, AlertProfile profile)
        {
            try
            {
                RemoteMail.UpdateDomainAlertProfile(usr.sessionStr, domain, profile);
            }
            catch
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteMail.UpdateDomainAlertProfile(usr.sessionStr, domain, profile);
            }
        }

        /// <summary>
        /// Removes a domain-level profile by guid, retrying once after any failure of the first
        /// call.
        /// </summary>
        public static void RemoveDomainAlertProfile(UserData usr, string domain, string profileGuid)
        {
            try
            {
                RemoteMail.RemoveDomainAlertProfile(usr.sessionStr, domain, profileGuid);
            }
            catch
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteMail.RemoveDomainAlertProfile(usr.sessionStr, domain, profileGuid);
            }
        }

        /// <summary>
        /// Timeout-only retry, matching the user-level profile listing.
        /// </summary>
        public static List<AlertProfile> GetDomainAlertProfiles(UserData usr, string domain)
        {
            List<AlertProfile> retVal = new List<AlertProfile>();
            try
            {
                retVal = RemoteMail.GetDomainAlertProfiles(usr.sessionStr, domain);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                retVal = RemoteMail.GetDomainAlertProfiles(usr.sessionStr, domain);
            }
            return retVal;
        }

        /// <summary>
        /// Fetches one domain-level profile by guid; the service result, not the default built
        /// below, is what gets returned.
        /// </summary>
        public static AlertProfile GetDomainAlertProfile(UserData usr, string domain, string profileGuid)
        {
            AlertProfile profile = new AlertProfile();
            try
            {
                profile = RemoteMail.GetDomainAlertProfile(usr.sessionStr, domain, profileGuid);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                profile = RemoteMail.GetDomainAlertProfile(usr.sessionStr, domain, profileGuid);
            }
            return profile;
        }

        /// <summary>
        /// System-wide profiles take no user or domain key; every exception from the first call
        /// triggers the re-login and retry.
        /// </summary>
        public static void AddSystemAlertProfile(UserData usr, AlertProfile profile)
        {
            try
            {
                RemoteMail.AddSystemAlertProfile(usr.sessionStr, profile);
            }
            catch
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteMail.AddSystemAlertProfile(usr.sessionStr, profile);
            }
        }

        /// <summary>
        /// Same any-exception retry as the add above, applied to updating a system profile.
        /// </summary>
        public static void UpdateSystemAlertProfile(UserData usr, AlertProfile profile)
        {
            try
            {
                RemoteMail.UpdateSystemAlertProfile(usr.sessionStr, profile);
            }
            catch
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteMail.UpdateSystemAlertProfile(usr.sessionStr, profile);
            }
        }

        /// <summary>
        /// Deletes the system profile with this guid; a failure of the retry reaches the caller.
        /// </summary>
        public static void RemoveSystemAlertProfile(UserData usr, string profileGuid)
        {
            try
            {
                RemoteMail.RemoveSystemAlertProfile(usr.sessionStr, profileGuid);
            }
            catch
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteMail.RemoveSystemAlertProfile(usr.sessionStr, profileGuid);
            }
        }

        /// <summary>
        /// Lists system-level profiles, retrying only on session timeout.
        /// </summary>
        public static List<AlertProfile> GetSystemAlertProfiles(UserData usr)
        {
            List<AlertProfile> retVal = new List<AlertProfile>();
            try
            {
                retVal = RemoteMail.GetSystemAlertProfiles(usr.sessionStr);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                retVal = RemoteMail.GetSystemAlertProfiles(usr.sessionStr);
            }
            return retVal;
        }

        /// <summary>
        /// Returns one system-level profile by guid using the timeout-only retry.
        /// </summary>
        public static AlertProfile GetSystemAlertProfile(UserData usr, string profileGuid)
        {
            AlertProfile profile = new AlertProfile();
            try
            {
                profile = RemoteMail.GetSystemAlertProfile(usr.sessionStr, profileGuid);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                profile = RemoteMail.GetSystemAlertProfile(usr.sessionStr, profileGuid);
            }
            return profile;
        }

        /// <summary>
        /// Event hooks are retried only on SessionTimeOutException, so other failures of the add
        /// reach the caller after a single attempt.
        /// </summary>
        public static void AddEventHook(UserData usr, EventHook hook)
        {
            try
            {
                RemoteMail.AddEventHook(usr.sessionStr, hook);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteMail.AddEventHook(usr.sessionStr, hook);
            }
        }

        /// <summary>
        /// Deletes the hook with this guid, with the timeout-only retry.
        /// </summary>
        public static void RemoveEventHook(UserData usr, string guid)
        {
            try
            {
                RemoteMail.RemoveEventHook(usr.sessionStr, guid);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteMail.RemoveEventHook(usr.sessionStr, guid);
            }
        }

        /// <summary>
        /// Returns the domain's event groups in sorted order, whatever order the service used.
        /// </summary>
        public static List<string> GetDomainsEventGroups(UserData usr, string domain)
        {
            List<string> retVal = new List<string>();
            try
            {
                retVal = RemoteMail.GetDomainsEventGroups(usr.sessionStr, domain);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                retVal = RemoteMail.GetDomainsEventGroups(usr.sessionStr, domain);
            }
            // List<string>.Sort() uses the default culture-aware string comparer, so for example
            // ["beta", "Alpha"] becomes ["Alpha", "beta"] rather than following ordinal character
            // codes.
            retVal.Sort();
            return retVal;
        }

        /// <summary>
        /// The list is sent as given; no sorting or de-duplication is applied before the call.
        /// </summary>
        public static void SetDomainsEventGroups(UserData usr, string domain, List<string> eventGroups)
        {
            try
            {
                RemoteMail.SetDomainsEventGroups(usr.sessionStr, domain, eventGroups);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteMail.SetDomainsEventGroups(usr.sessionStr, domain, eventGroups);
            }
        }

        /// <summary>
        /// System-wide counterpart of GetDomainsEventGroups, returning the groups sorted the same
        /// way.
        /// </summary>
        public static List<string> GetSystemEventGroups(UserData usr)
        {
            List<string> retVal = new List<string>();
            try
            {
                retVal = RemoteMail.GetSystemEventGroups(usr.sessionStr);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                retVal = RemoteMail.GetSystemEventGroups(usr.sessionStr);
            }
            retVal.Sort();
            return retVal;
        }

        /// <summary>
        /// Sends the system group list unchanged to the service, retrying once on timeout.
        /// </summary>
        public static void SetSystemEventGroups(UserData usr, List<string> eventGroups)
        {
            try
            {
                RemoteMail.SetSystemEventGroups(usr.sessionStr, eventGroups);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteMail.SetSystemEventGroups(usr.sessionStr, eventGroups);
            }
        }

        /// <summary>
        /// Returns the string-to-count map the service produces for the given online users; the
        /// user argument plays no part in the call.
        /// </summary>
        public static Dictionary<string, int> CheckForActiveAlerts(UserData usr, List<string> onlineUsers)
        {
            Dictionary<string, int> retVal = new Dictionary<string, int>();
            try
            {
                // The session argument is null, so this call carries no login session and there is
                // no re-login path.
                retVal = RemoteMail.CheckForActiveAlerts(null, onlineUsers);
            }
            catch
            {
            }
            // Because the catch above is empty, any failure returns the empty dictionary created
            // at the start, so an error and a result with no entries look the same to the caller.
            return retVal;
        }

        /// <summary>
        /// Returns the user's event groups sorted with the same culture-aware comparer as the
        /// domain and system variants.
        /// </summary>
        public static List<string> GetUsersEventGroups(UserData usr, string email)
        {
            List<string> retVal = new List<string>();
            try
            {
                retVal = RemoteMail.GetUsersEventGroups(usr.sessionStr, email);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                retVal = RemoteMail.GetUsersEventGroups(usr.sessionStr, email);
            }
            retVal.Sort();
            return retVal;
        }

        /// <summary>
        /// Replaces the stored groups for this email with the supplied list, with the timeout-only
        /// retry.
        /// </summary>
        public static void SetUsersEventGroups(UserData usr, string email, List<string> eventGroups)
        {
            try
            {
                RemoteMail.SetUsersEventGroups(usr.sessionStr, email, eventGroups);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteMail.SetUsersEventGroups(usr.sessionStr, email, eventGroups);
            }
        }

        /// <summary>
        /// Popup alerts for one email address are returned in the service's order without sorting,
        /// unlike the event group getters.
        /// </summary>
        public static List<PopupAlertItem> GetUsersPopupAlerts(UserData usr, string email)
        {
            List<PopupAlertItem> retVal = new List<PopupAlertItem>();
            try
            {
                retVal = RemoteMail.GetUsersPopupAlerts(usr.sessionStr, email);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                retVal = RemoteMail.GetUsersPopupAlerts(usr.sessionStr, email);
            }
            return retVal;
        }

        /// <summary>
        /// Sends the user's popup alert list unchanged, retrying once after a session timeout.
        /// </summary>
        public static void SetUsersPopupAlerts(UserData usr, string email, List<PopupAlertItem> popupAlerts)
        {
            try
            {
                RemoteMail.SetUsersPopupAlerts(usr.sessionStr, email, popupAlerts);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteMail.SetUsersPopupAlerts(usr.sessionStr, email, popupAlerts);
            }
        }

        /// <summary>
        /// Domain-scoped popup alert listing; no local ordering is applied.
        /// </summary>
        public static List<PopupAlertItem> GetDomainsPopupAlerts(UserData usr, string domain)
        {
            List<PopupAlertItem> retVal = new List<PopupAlertItem>();
            try
            {
                retVal = RemoteMail.GetDomainsPopupAlerts(usr.sessionStr, domain);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                retVal = RemoteMail.GetDomainsPopupAlerts(usr.sessionStr, domain);
            }
            return retVal;
        }

        /// <summary>
        /// Writes the domain's popup alert list, retrying once after a timeout.
        /// </summary>
        public static void SetDomainsPopupAlerts(UserData usr, string domain, List<PopupAlertItem> popupAlerts)
        {
            try
            {
                RemoteMail.SetDomainsPopupAlerts(usr.sessionStr, domain, popupAlerts);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteMail.SetDomainsPopupAlerts(usr.sessionStr, domain, popupAlerts);
            }
        }

        /// <summary>
        /// System-wide popup alerts, returned as the service sends them.
        /// </summary>
        public static List<PopupAlertItem> GetSystemPopupAlerts(UserData usr)
        {
            List<PopupAlertItem> retVal = new List<PopupAlertItem>();
            try
            {
                retVal = RemoteMail.GetSystemPopupAlerts(usr.sessionStr);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                retVal = RemoteMail.GetSystemPopupAlerts(usr.sessionStr);
            }
            return retVal;
        }

        /// <summary>
        /// Writes the system popup alert list with the single timeout retry.
        /// </summary>
        public static void SetSystemPopupAlerts(UserData usr, List<PopupAlertItem> popupAlerts)
        {
            try
            {
                RemoteMail.SetSystemPopupAlerts(usr.sessionStr, popupAlerts);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteMail.SetSystemPopupAlerts(usr.sessionStr, popupAlerts);
            }
        }
        #endregion
        #endregion

        #region Users
        /// <summary>
        /// The parameter is named userData here, but it follows the same timeout, re-login and
        /// retry path as the others.
        /// </summary>
        public static UserSettings GetNewUserDefaultSettings(UserData userData, string domain)
        {
            try
            {
                return RemoteMail.GetNewUserDefaultSettings(userData.sessionStr, domain);
            }
            catch (SessionTimeOutException)
            {
                userData = Login(userData.EmailAddress, userData.password);
                return RemoteMail.GetNewUserDefaultSettings(userData.sessionStr, domain);
            }
        }

        /// <summary>
        /// Starts from null and returns whatever the service gives for the domain's primary admin.
        /// </summary>
        public static UserData GetPrimaryDomainAdmin(UserData usr, string domainName)
        {
            UserData dad = null;
            try
            {
                dad = RemoteMail.GetPrimaryDomainAdmin(usr.sessionStr, domainName);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                dad = RemoteMail.GetPrimaryDomainAdmin(usr.sessionStr, domainName);
            }
            return dad;
        }

        /// <summary>
        /// Fetches another user's data by email using the caller's session; the result comes from
        /// the service, not from the caller's own UserData.
        /// </summary>
        public static UserData GetUser(UserData usr, string email)
        {
            UserData usrData = null;
            try
            {
                usrData = RemoteMail.GetUser(usr.sessionStr, email);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                usrData = RemoteMail.GetUser(usr.sessionStr, email);
            }
            return usrData;
        }

        /// <summary>
        /// Applies the security flags to the account at email; the same flags object is resent on
        /// retry.
        /// </summary>
        public static void SetSecurityLevel(UserData usr, string email, SecurityFlagsData flags)
        {
            try
            {
                RemoteMail.SetSecurityLevel(usr.sessionStr, email, flags);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteMail.SetSecurityLevel(usr.sessionStr, email, flags);
            }
        }

        /// <summary>
        /// Both old and new passwords pass through to the service; the re-login below uses the
        /// caller's stored password, not either of these arguments.
        /// </summary>
        public static void SetPassword(UserData usr, string email, string oldPassword, string newPassword)
        {
            try
            {
                RemoteMail.SetPassword(usr.sessionStr, email, oldPassword, newPassword);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteMail.SetPassword(usr.sessionStr, email, oldPassword, newPassword);
            }
        }

        /// <summary>
        /// Creates newUser inside domain; a timeout on the first call leads to a second AddUser
        /// with the same object.
        /// </summary>
        public static void AddUser(UserData usr, string domain, UserData newUser)
        {
            try
            {
                RemoteMail.AddUser(usr.sessionStr, domain, newUser);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteMail.AddUser(usr.sessionStr, domain, newUser);
            }
        }

        /// <summary>
        /// Before sending, a sort option that mentions date but not internal is rewritten to use
        /// internaldate; after a successful call the user cache is refreshed.
        /// </summary>
        public static void SetUsersMailSettings(UserData usr, string email, UserMailSettingsData settings)
        {
            // settings.sortBy must not be null, since ToLowerInvariant is called on it before any
            // remote call.
            string sortOption = settings.sortBy.ToLowerInvariant();
            // The check runs on the lower-cased copy, so "Date" and "DATE" both match, while the
            // second condition leaves "InternalDate" alone.
            if (sortOption.IndexOf("date") > -1 && sortOption.IndexOf("internal") == -1)
            {
                // Replace changes every "date" in the lower-cased value, so "Date desc" becomes
                // "internaldate desc"; when no rewrite happens, sortBy keeps its original casing.
                settings.sortBy = sortOption.Replace("date", "internaldate");
            }

            try
            {
                RemoteMail.SetUsersMailSettings(usr.sessionStr, email, settings);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteMail.SetUsersMailSettings(usr.sessionStr, email, settings);
            }
            // Runs only after the remote call succeeded, since an exception from either attempt
            // skips it; when a retry happened, it receives the re-logged-in user.
            QualeLio.HelperClasses.UserCache.UpdateUsersMailSettings(usr, email);
        }

        #region Custom Variables
        /// <summary>
        /// Returns the service's array for this email address directly, with the timeout-only
        /// retry.
        /// </summary>
        public static CustomVariableData[] GetUserCustomVariables(UserData usr, string emailAddress)
        {
            try
            {
                return RemoteMail.GetUserCustomVariables(usr.sessionStr, emailAddress);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                return RemoteMail.GetUserCustomVariables(usr.sessionStr, emailAddress);
            }
        }

        /// <summary>
        /// Sets one named variable for the email address; name and value go to the service
        /// unchanged on both attempts.
        /// </summary>
        public static void SetUserCustomVariable(UserData usr, string emailAddress, string name, string val)
        {
            try
            {
                RemoteMail.SetUserCustomVariable(usr.sessionStr, emailAddress, name, val);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteMail.SetUserCustomVariable(usr.sessionStr, emailAddress, name, val);
            }
        }

        #endregion
        #endregion

        #region Domains/Settings
        /// <summary>
        /// The local starts as null and is overwritten whenever the call completes, so a null
        /// result can only come from the service.
        /// </summary>
        public static DomainSettingsData GetDomainSettings(UserData usr, string domain)
        {
            DomainSettingsData settings = null;
            try
            {
                settings = RemoteMail.GetDomainSettings(usr.sessionStr, domain);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                settings = RemoteMail.GetDomainSettings(usr.sessionStr, domain);
            }
            return settings;
        }

        /// <summary>
        /// Sends the whole array of updates in one service call; a timeout resends the same array
        /// after re-login.
        /// </summary>
        public static void UpdateAllDomainSettings(UserData usr, GlobalUpdate[] updateItems)
        {
            try
            {
                RemoteMail.UpdateAllDomainSettings(usr.sessionStr, updateItems);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteMail.UpdateAllDomainSettings(usr.sessionStr, updateItems);
            }
        }

        /// <summary>
        /// The domain and updateType both pass through unchanged, so which users are affected is
        /// decided by the service from these values.
        /// </summary>
        public static void UpdateAllUserSettings(UserData usr, string domain, GlobalUserUpdateType updateType, GlobalUpdate[] updateItems)
        {
            try
            {
                RemoteMail.UpdateAllUserSettings(usr.sessionStr, domain, updateType, updateItems);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteMail.UpdateAllUserSettings(usr.sessionStr, domain, updateType, updateItems);
            }
        }

        /// <summary>
        /// Applies the updates to a single email address in one call, resent once after a session
        /// timeout.
        /// </summary>
        public static void UpdateUserSettings(UserData usr, string email, GlobalUpdate[] updateItems)
        {
            try
            {
                RemoteMail.UpdateUserSettings(usr.sessionStr, email, updateItems);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteMail.UpdateUserSettings(usr.sessionStr, email, updateItems);
            }
        }

        #region Custom Variables
        /// <summary>
        /// Domain-level counterpart of GetUserCustomVariables, returning the service's array for
        /// domainName.
        /// </summary>
        public static CustomVariableData[] GetDomainCustomVariables(UserData usr, string domainName)
        {
            try
            {
                return RemoteMail.GetDomainCustomVariables(usr.sessionStr, domainName);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                return RemoteMail.GetDomainCustomVariables(usr.sessionStr, domainName);
            }
        }
        #endregion

        #endregion
    }
}
