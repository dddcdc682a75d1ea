/*
 * Remote-callable operations that read and replace event-group lists and popup-alert lists kept at
 * three levels: the whole server (mailman.settings), a domain, and a single user. A further call
 * returns a flattened snapshot of one user's mail settings. Every call except CheckForActiveAlerts
 * first checks the session string and throws SessionTimeOutException before touching stored data.
 * Users are found by splitting an address at '@' and passing the domain part, then the local part,
 * to mailman.GetUser; domains come from mailman.GetDomain. Reading a level's popup alerts stamps
 * its popupAlertTimeUTC with DateTime.MaxValue and saves it, and CheckForActiveAlerts reads that
 * same timestamp to choose the sign of each count it reports.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EvbeDex.Events;
using EvbeDex.ZallaLio.MailStore;

namespace EvbeDex.ZallaLio.Remoting
{
    #region Mail

    /// <summary>
    /// Class for public configuration methods
    /// </summary>
    public partial class Mail : MarshalByRefObject, IMail
    {
        #region Additional Zallalio Stuff

        #region Event Groups

        #region Domain Event Groups

        /// <summary>
        /// Returns a copy of the domain's event-group names, so the caller can change the returned
        /// list without altering the stored settings; an unknown domain yields an empty list rather
        /// than an error.
        /// </summary>
        public List<string> GetDomainsEventGroups(string sessionStr, string domainName)
        {
            // An invalid or expired session ends the call here, before any domain lookup is made.
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            Domain domain;
            if (!mailman.GetDomain(domainName, out domain))
                return new List<string>();

            return new List<string>(domain.settings.eventGroups);
        }

        public void SetDomainsEventGroups(string sessionStr, string domainName, List<string> eventGroups)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            Domain domain;
            // An unknown domain makes the call return quietly, with nothing stored or saved.
            if (!mailman.GetDomain(domainName, out domain))
                return;

            // The caller's list object itself is stored, not a copy, and SaveSettings then
            // persists the domain's settings.
            domain.settings.eventGroups = eventGroups;
            domain.SaveSettings();
        }

        #endregion

        #region System Event Groups

        public List<string> GetSystemEventGroups(string sessionStr)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            // Copies the server-wide list so callers cannot change the stored settings through the
            // returned reference.
            return new List<string>(mailman.settings.eventGroups);
        }

        public void SetSystemEventGroups(string sessionStr, List<string> eventGroups)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            // As with the domain version, the passed list is stored as given and then written out
            // by settings.Save.
            mailman.settings.eventGroups = eventGroups;
            mailman.settings.Save();
        }

        #endregion

        #region User Event Groups

        /// <summary>
        /// Returns a map of alert counts. The keys are domain.name for each domain found, the
        /// address string exactly as passed for each user found, and "systemadmin", which is always
        /// present. The size of each value is the number of alerts whose snooze time has passed.
        /// The value is negative when that level's popupAlertTimeUTC is already in the past. For
        /// example, 3 alerts with 2 snoozes expired and a popupAlertTimeUTC one hour ago gives -2.
        /// </summary>
        public Dictionary<string, int> CheckForActiveAlerts(string sessionStr, List<string> addresses)
        {
            Dictionary<string, int> ret = new Dictionary<string, int>();
            Dictionary<string, bool> handledDomains = new Dictionary<string, bool>();

            // One counter is shared by the domain, user and system passes, so each pass resets it
            // to zero before counting.
            int activeAlertCount = 0;

            // A null addresses list makes foreach throw NullReferenceException, and a null element
            // throws at Trim.
            foreach (string emailAddr in addresses)
            {
                User user = null;
                Domain domain = null;
                string[] tmpAddr;

                #region Fix Email
                // Trim removes only outer whitespace; an address such as a@b@c splits into three
                // parts and is skipped by the length check below.
                tmpAddr = emailAddr.Trim().Split('@');
                #endregion

                // Addresses that do not split into exactly two parts are skipped silently and add
                // no key, unlike the other methods, which throw.
                if (tmpAddr.Length == 2)
                {
                    if (!handledDomains.ContainsKey(tmpAddr[1].ToLowerInvariant()))
                    {
                        if (mailman.GetDomain(tmpAddr[1], out domain))
                        {
                            activeAlertCount = 0;
                            foreach (PopupAlertItem item in domain.settings.popupAlerts)
                            {
                                // An alert counts as active once its SnoozeTimeUTC lies before
                                // now; DateTime.UtcNow is read afresh on each comparison.
                                if (item.SnoozeTimeUTC < DateTime.UtcNow) activeAlertCount++;
                            }

                            // The sign reports whether the level's alert time has passed. After
                            // GetDomainsPopupAlerts has set it to DateTime.MaxValue, the same 2
                            // active alerts give +2. A count of zero is 0 either way, so the sign
                            // carries no meaning then.
                            if (domain.settings.popupAlertTimeUTC < DateTime.UtcNow)
                                ret[domain.name] = activeAlertCount * -1;
                            else
                                ret[domain.name] = activeAlertCount;
                        }
                        // The domain is marked handled even when GetDomain fails, so an unknown
                        // domain is not looked up again for later addresses in the list.
                        handledDomains[tmpAddr[1].ToLowerInvariant()] = true;
                    }

                    // The user lookup runs for every address, including repeats, and takes the
                    // domain part first and the local part second.
                    if (mailman.GetUser(tmpAddr[1], tmpAddr[0], ref user))
                    {
                        activeAlertCount = 0;
                        foreach (PopupAlertItem item in user.Settings.popupAlerts)
                        {
                            if (item.SnoozeTimeUTC < DateTime.UtcNow) activeAlertCount++;
                        }

                        // The entry is keyed by the untrimmed original string, so " a@b" and "a@b"
                        // produce two entries, while a repeated identical address only overwrites
                        // its own value.
                        if (user.Settings.popupAlertTimeUTC < DateTime.UtcNow)
                            ret[emailAddr] = activeAlertCount * -1;
                        else
                            ret[emailAddr] = activeAlertCount;
                    }
                }
            }

            // The system-level count is computed once after the loop, so the "systemadmin" entry
            // appears even for an empty address list.
            activeAlertCount = 0;
            foreach (PopupAlertItem item in mailman.settings.popupAlerts)
            {
                if (item.SnoozeTimeUTC < DateTime.UtcNow) activeAlertCount++;
            }

            if (mailman.settings.popupAlertTimeUTC < DateTime.UtcNow)
                ret["systemadmin"] = activeAlertCount * -1;
            else
                ret["systemadmin"] = activeAlertCount;

            return ret;
        }


        /// <summary>
        /// Reading a user's alerts also stamps popupAlertTimeUTC with DateTime.MaxValue and saves
        /// the user. From then on CheckForActiveAlerts reports this user's count as zero or
        /// positive until popupAlertTimeUTC holds a time before now again.
        /// </summary>
        public List<PopupAlertItem> GetUsersPopupAlerts(string sessionStr, string emailAddress)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            User user = null;
            string[] tmpAddr;

            #region Fix Email
            // Here a malformed address throws a plain Exception. An address such as "@example.com"
            // still splits into two parts and is passed on with an empty local part.
            tmpAddr = emailAddress.Trim().Split('@');
            if (tmpAddr.Length != 2)
                throw new Exception("Invalid email syntax.");
            #endregion

            // An unknown user yields an empty list, and no timestamp is changed.
            if (!mailman.GetUser(tmpAddr[1], tmpAddr[0], ref user))
                return new List<PopupAlertItem>();

            // The timestamp is saved before the copy is returned, and it is saved even when the
            // user has no alerts.
            user.Settings.popupAlertTimeUTC = DateTime.MaxValue;
            user.Save();

            return new List<PopupAlertItem>(user.Settings.popupAlerts);
        }

        public void SetUsersPopupAlerts(string sessionStr, string emailAddress, List<PopupAlertItem> alertPopups)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            User user = null;
            string[] tmpAddr;

            #region Fix Email
            tmpAddr = emailAddress.Trim().Split('@');
            if (tmpAddr.Length != 2)
                throw new Exception("Invalid email syntax.");
            #endregion

            if (!mailman.GetUser(tmpAddr[1], tmpAddr[0], ref user))
                return;

            // The caller's list is copied, so later changes to alertPopups do not reach the stored
            // settings. Resetting the timestamp to DateTime.MaxValue keeps this user's
            // CheckForActiveAlerts value non-negative after the replacement.
            user.Settings.popupAlerts = new List<PopupAlertItem>(alertPopups);
            user.Settings.popupAlertTimeUTC = DateTime.MaxValue;
            // The new list and the timestamp are persisted by a single Save.
            user.Save();
        }

        #endregion

        #region Domain Popup Alerts

        /// <summary>
        /// Mirrors the user version for a domain: it stamps popupAlertTimeUTC, saves through
        /// SaveSettings, and returns a copy; an unknown domain gives an empty list.
        /// </summary>
        public List<PopupAlertItem> GetDomainsPopupAlerts(string sessionStr, string domain)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            Domain d;
            if (!mailman.GetDomain(domain, out d))
                return new List<PopupAlertItem>();

            d.settings.popupAlertTimeUTC = DateTime.MaxValue;
            d.SaveSettings();

            return new List<PopupAlertItem>(d.settings.popupAlerts);
        }

        public void SetDomainsPopupAlerts(string sessionStr, string domain, List<PopupAlertItem> alertPopups)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            Domain d;
            if (!mailman.GetDomain(domain, out d))
                return;

            // The list is copied, but unlike the user and system setters, popupAlertTimeUTC is
            // left unchanged, so the domain's sign in CheckForActiveAlerts stays as it was.
            d.settings.popupAlerts = new List<PopupAlertItem>(alertPopups);
            d.SaveSettings();
        }

        #endregion

        #region System Popup Alerts

        public List<PopupAlertItem> GetSystemPopupAlerts(string sessionStr)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            // Stamps the server-wide timestamp before returning the copy, so the "systemadmin"
            // count turns non-negative once an administrator has read the alerts.
            mailman.settings.popupAlertTimeUTC = DateTime.MaxValue;
            mailman.settings.Save();

            return new List<PopupAlertItem>(mailman.settings.popupAlerts);
        }

        public void SetSystemPopupAlerts(string sessionStr, List<PopupAlertItem> alertPopups)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            // Copies the caller's list and resets the server timestamp, then writes both in one
            // Save.
            mailman.settings.popupAlerts = new List<PopupAlertItem>(alertPopups);
            mailman.settings.popupAlertTimeUTC = DateTime.MaxValue;
            mailman.settings.Save();
        }

        #endregion

        #endregion

        #region UserMailSettings


        #region GetEventGroups

        /// <summary>
        /// Same address parsing as the popup-alert methods; an unknown user gives an empty list,
        /// and the result is a copy of the stored names.
        /// </summary>
        public List<string> GetUsersEventGroups(string sessionStr, string emailAddress)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            User user = null;
            string[] tmpAddr;

            #region Fix Email
            tmpAddr = emailAddress.Trim().Split('@');
            if (tmpAddr.Length != 2)
                throw new Exception("Invalid email syntax.");
            #endregion

            if (!mailman.GetUser(tmpAddr[1], tmpAddr[0], ref user))
                return new List<string>();

            return new List<string>(user.Settings.eventGroups);
        }
        #endregion

        #region SetEventGroups

        public void SetUsersEventGroups(string sessionStr, string emailAddress, List<string> eventGroups)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            User user = null;
            string[] tmpAddr;

            #region Fix Email
            tmpAddr = emailAddress.Trim().Split('@');
            if (tmpAddr.Length != 2)
                throw new Exception("Invalid email syntax.");
            #endregion

            if (!mailman.GetUser(tmpAddr[1], tmpAddr[0], ref user))
                return;

            // Stores the caller's list object itself, then persists the user through Save.
            user.Settings.eventGroups = eventGroups;
            user.Save();
        }
        #endregion


        #region GetUsersMailSettings

        /// <summary>
        /// Builds a detached UserMailSettingsData from the user's settings, contact information and
        /// a few User members. An unknown user returns UserMailSettingsData.Empty instead of the
        /// partly created data object.
        /// </summary>
        public UserMailSettingsData GetUsersMailSettings(string sessionStr, string emailAddress)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            UserMailSettingsData data = new UserMailSettingsData();
            User user = null;
            string[] tmpAddr;

            #region Fix Email
            tmpAddr = emailAddress.Trim().Split('@');
            if (tmpAddr.Length != 2)
                throw new Exception("Invalid email syntax.");
            #endregion

            if (!mailman.GetUser(tmpAddr[1], tmpAddr[0], ref user))
                return UserMailSettingsData.Empty;

            #region User Settings
            data.autoCleanOverrideActive = user.Settings.autoCleanOverrideActive;
            ArrayList autoCleanSettingsList = new ArrayList();
            // Each auto-clean rule is converted by type. Size rules keep their MB threshold and
            // goal through the five-argument constructor, and every other type keeps
            // ThresholdDays.
            foreach (EvbeDex.ZallaLio.MailStore.AutoCleanSetting d in user.Settings.autoCleanUserSettings)
            {
                if (d.Type == MailStore.AutoCleanType.Size)
                    autoCleanSettingsList.Add(new AutoCleanSetting(d.Guid, d.FolderName, d.Enabled, d.ProcessThresholdMB, d.ProcessGoalMB));
                else
                    autoCleanSettingsList.Add(new AutoCleanSetting(d.Guid, d.FolderName, d.Enabled, d.ThresholdDays));
            }

            // ArrayList.ToArray(Type) builds an array of that element type, which is what lets the
            // cast to AutoCleanSetting[] succeed.
            data.autoCleanUserSettings = (AutoCleanSetting[])autoCleanSettingsList.ToArray(typeof(AutoCleanSetting));
            data.blockImages = user.Settings.blockImages;
            data.syncPanels = user.Settings.syncPanels;
            data.previewAutoPreview = user.Settings.previewAutoPreview;
            data.previewOnRight = user.Settings.previewOnRight;
            data.previewUsePreview = user.Settings.previewUsePreview;
            data.openMessageInWindow = user.Settings.openMessageInWindow;
            data.popupCalendars = user.Settings.popupCalendars;
            data.popupContacts = user.Settings.popupContacts;
            data.popupNotes = user.Settings.popupNotes;
            data.popupTasks = user.Settings.popupTasks;
            // The sort enum crosses the boundary as its name string, not as a number.
            data.sortBy = user.Settings.sortBy.ToString();
            data.sortDescending = user.Settings.sortDescending;
            data.messageRefreshRateInSeconds = user.Settings.messageRefreshRateInSeconds;
            data.messagesPerPage = user.Settings.messagesPerPage;
            data.upcomingEventsDuration = user.Settings.upcomingEventsDuration;
            data.viewMessagesAs = user.Settings.viewMessagesAs;
            data.disableReminders = user.Settings.disableReminders;
            data.autoPopupReminders = user.Settings.autoPopupReminders;
            data.enableSounds = user.Settings.enableSounds;
            // The event groups and alert profiles are assigned by reference rather than copied as
            // the event-group getters do.
            data.eventGroups = user.Settings.eventGroups;
            data.alertProfiles = user.Settings.alertProfiles;

            #region Compose Settings
            data.autoRespondOnDirectMailOnly = user.Settings.autoRespondOnDirectMailOnly;
            data.composeMethod = user.Settings.composeMethod;
            data.textEncoding = user.Settings.textEncoding;
            data.composeFont = user.Settings.composeFont;
            data.composeFontSize = user.Settings.composeFontSize;
            data.saveCopyAsSent = user.Settings.saveCopyAsSent;
            data.popupNewMessage = user.Settings.popupNewMessage;
            data.closeMessage = user.Settings.closeMessage;
            data.requestReceipts = user.Settings.requestReceipts;
            data.enableDomainKeySigning = user.Settings.enableDomainKeySigning;
            data.embedReplies = user.Settings.embedReplies;
            // The header display setting is also sent as its enum name string.
            data.headerDisplay = user.Settings.headerDisplay.ToString();
            data.replyMessageIndicator = user.Settings.replyMessageIndicator;
            data.signature = user.Settings.signature;
            data.replyToAddress = user.Settings.replyToAddress;
            data.forwardAs = user.Settings.forwardAs;
            data.autoSaveDraftTime = user.Settings.autoSaveDraftTime;
            #endregion
            data.plusAddressingEnabled = user.Settings.plusAddressingEnabled;
            data.plusAddressingFolder = user.Settings.plusAddressingFolder;
            data.maxMessagesSentPerHourEnabled = user.Settings.maxMessagesSentPerHourEnabled;
            data.maxMessagesSentPerHour = user.Settings.maxMessagesSentPerHour;
            data.maxSmtpOutBandwidthPerHourEnabled = user.Settings.maxSmtpOutBandwidthPerHourEnabled;
            data.maxSmtpOutBandwidthPerHour = user.Settings.maxSmtpOutBandwidthPerHour;
            data.defaultSkin = user.Settings.defaultSkin;
            data.disableGreylisting = user.Settings.disableGreylisting;
            data.isEnabled = user.Settings.isEnabled;
            data.enableAnimations = user.Settings.enableAnimations;
            data.scrollMenu = user.Settings.scrollMenu;
            #endregion

            // lockPassword comes from the User object itself, not from its Settings, as does
            // maxSize further down.
            data.lockPassword = user.LockPassword;
            data.timeZoneIndex = user.Settings.timeZoneIndex;
            data.seenWelcome = user.Settings.seenWelcome;
            data.welcomeWizardProgress = user.Settings.welcomeWizardProgress;
            data.startupPage = user.Settings.startupPage;
            data.dictionaryLanguage = user.Settings.dictionaryLanguage;
            data.maxMessagesSentPerHourEnabled = user.Settings.maxMessagesSentPerHourEnabled;
            data.maxMessagesSentPerHour = user.Settings.maxMessagesSentPerHour;
            data.maxSmtpOutBandwidthPerHourEnabled = user.Settings.maxSmtpOutBandwidthPerHourEnabled;
            data.maxSmtpOutBandwidthPerHour = user.Settings.maxSmtpOutBandwidthPerHour;

            #region Whitelist
            // The whitelist addresses and domains are assigned straight from the user's
            // emailWhitelist.
            data.whitelistAddresses = user.Settings.emailWhitelist.EmailAddresses;
            data.whitelistDomains = user.Settings.emailWhitelist.Domains;
            #endregion

            data.maxSize = user.maxMailboxSize;
            data.previewLines = user.Settings.previewLines;

            #region Contact Info
            // A fresh ContactData is filled field by field, and several names change on the way:
            // WorkPhone becomes busPhone, CompanyName becomes company, and HomePostalCode becomes
            // homeZip.
            data.UserContactInfo = new ContactData();

            data.UserContactInfo.DisplayAs = user.ContactInformation.Name.DisplayAs;
            data.UserContactInfo.FirstName = user.ContactInformation.Name.FirstName;
            data.UserContactInfo.MiddleName = user.ContactInformation.Name.MiddleName;
            data.UserContactInfo.LastName = user.ContactInformation.Name.LastName;
            data.UserContactInfo.Title = user.ContactInformation.Name.Title;
            data.UserContactInfo.Suffix = user.ContactInformation.Name.Suffix;
            data.UserContactInfo.email = user.ContactInformation.EmailAddress;
            data.UserContactInfo.im = user.ContactInformation.InstantMessenger;
            data.UserContactInfo.webPage = user.ContactInformation.PersonalWebSite;
            data.UserContactInfo.birthDate = user.ContactInformation.BirthDate;
            data.UserContactInfo.homePhone = user.ContactInformation.HomePhone;
            data.UserContactInfo.mobilePhone = user.ContactInformation.MobilePhone;
            data.UserContactInfo.busPhone = user.ContactInformation.WorkPhone;
            data.UserContactInfo.homeStreet = user.ContactInformation.HomeAddress;
            data.UserContactInfo.homeCity = user.ContactInformation.HomeCity;
            data.UserContactInfo.homeState = user.ContactInformation.HomeState;
            data.UserContactInfo.homeZip = user.ContactInformation.HomePostalCode;
            data.UserContactInfo.homeCountry = user.ContactInformation.HomeCountry;
            data.UserContactInfo.company = user.ContactInformation.CompanyName;
            data.UserContactInfo.jobTitle = user.ContactInformation.BusinessTitle;
            data.UserContactInfo.busStreet = user.ContactInformation.CompanyAddress;
            data.UserContactInfo.busCity = user.ContactInformation.CompanyCity;
            data.UserContactInfo.busState = user.ContactInformation.CompanyState;
            data.UserContactInfo.busZip = user.ContactInformation.CompanyPostalCode;
            data.UserContactInfo.busCountry = user.ContactInformation.CompanyCountry;
            data.UserContactInfo.HideFromLdap = user.ContactInformation.HideFromLdap;
            data.UserContactInfo.CompanyUrl = user.ContactInformation.CompanyUrl;
            data.UserContactInfo.CompanyFax = user.ContactInformation.CompanyFax;
            data.UserContactInfo.CompanyDepartment = user.ContactInformation.CompanyDepartment;
            data.UserContactInfo.CompanyOffice = user.ContactInformation.CompanyOffice;
            data.UserContactInfo.PersonalFax = user.ContactInformation.PersonalFax;
            data.UserContactInfo.BusinessPager = user.ContactInformation.BusinessPager;
            data.UserContactInfo.BusinessIpPhone = user.ContactInformation.BusinessIpPhone;
            data.UserContactInfo.AdditionalInfo = user.ContactInformation.AdditionalInfo;
            #endregion

            #region Spam
            data.spamCheckOverrideActive = user.Settings.spamCheckOverrideActive;
            // Each spam level's action is rebuilt as a ContentFilterAction2, with its type passed
            // as the enum name string together with its argument.
            data.spamLevelLowAction = new ContentFilterAction2(user.Settings.spamLevelLowAction.type.ToString(), user.Settings.spamLevelLowAction.argument);
            data.spamLevelMedAction = new ContentFilterAction2(user.Settings.spamLevelMedAction.type.ToString(), user.Settings.spamLevelMedAction.argument);
            data.spamLevelHighAction = new ContentFilterAction2(user.Settings.spamLevelHighAction.type.ToString(), user.Settings.spamLevelHighAction.argument);
            #endregion

            // Maps the stored DeleteOptions value onto DeleteOptionType one for one. Any value not
            // listed, such as an out-of-range number cast to the enum, falls back to MoveToTrash.
            switch (user.Settings.deleteOption)
            {
                case DeleteOptions.None:
                    data.deleteOption = DeleteOptionType.None;
                    break;

                case DeleteOptions.MoveToFolder:
                    data.deleteOption = DeleteOptionType.MoveToFolder;
                    break;

                case DeleteOptions.MoveToTrash:
                    data.deleteOption = DeleteOptionType.MoveToTrash;
                    break;

                case DeleteOptions.ShiftDelete:
                    data.deleteOption = DeleteOptionType.ShiftDelete;
                    break;

                default:
                    data.deleteOption = DeleteOptionType.MoveToTrash;
                    break;
            }

            // Custom variables are copied into name/value CustomVariableData objects and then into
            // a typed array, the same way as the auto-clean rules.
            ArrayList customVars = new ArrayList();
            foreach (CustomVariable cv in user.Settings.customVars)
            {
                customVars.Add(new CustomVariableData(cv.name, cv.val));
            }
            data.customVars = (CustomVariableData[])customVars.ToArray(typeof(CustomVariableData));

            return data;
        }
        #endregion
        #endregion
        #endregion
    }
    #endregion
}
