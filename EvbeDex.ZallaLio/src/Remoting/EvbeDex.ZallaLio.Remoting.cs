/*
 * Remote-callable operations for reading and changing one mail user's stored settings, forwarding
 * list, contact categories, auto-response, POP retrieval accounts and custom variables, plus a DNS
 * cache flush. Every public method first checks the session string with RemoteSecurity and throws
 * SessionTimeOutException before touching any data. It then resolves the user through mailman,
 * copies values between the remoting data types and the MailStore types, and ends writes with the
 * user's Save. Lookups pass either the split domain and local part or the whole address, depending
 * on the method. Category changes cascade into contacts, tasks and calendar events before the new
 * list is stored. POP account changes also refresh and save mailman's per-domain retrieval cache.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace EvbeDex.ZallaLio.Remoting
{
    public partial class Mail : MarshalByRefObject, IMail
    {
        /// <summary>
        /// Copies a full UserMailSettingsData onto the stored user and persists it with one Save at
        /// the end. Most fields are copied one to one. Some are converted along the way: auto-clean
        /// entries, sort and header strings, spam actions, the delete option, custom variables, the
        /// whitelist and user groups. Every collection is replaced wholesale rather than merged.
        /// </summary>
        public void SetUsersMailSettings(string sessionStr, string emailAddress, UserMailSettingsData settings)
        {
            // The session is checked before the address is parsed, so a stale session fails with
            // SessionTimeOutException even when the address is malformed.
            if (!RemoteSecurity.IsSessionValid(sessionStr)) throw new SessionTimeOutException();
            EvbeDex.ZallaLio.MailStore.User m_user = null;
            string emailTrimmed = emailAddress.Trim();
            string[] emailParts = emailTrimmed.Split('@');
            int i;
            // Exactly one '@' is required. "a@b@c" splits into three parts and "alice" into one,
            // so both are rejected here.
            if (emailParts.Length != 2)
            {
                throw new Exception("Invalid email syntax.");
            }
            // This overload takes the domain part first and the local part second, and fills
            // m_user through the ref parameter.
            if (!mailman.GetUser(emailParts[1], emailParts[0], ref m_user))
            {
                throw new Exception("User does not exist");
            }
            m_user.Settings.autoCleanOverrideActive = settings.autoCleanOverrideActive;
            ArrayList autoCleanSettings = new ArrayList();
            // The stored setting is chosen by the entry's Type. Size entries carry the MB
            // threshold and goal, and every other type carries ThresholdDays. A day-based entry
            // therefore drops any MB values it holds, and a size entry drops its day count.
            foreach (AutoCleanSetting autoclean in settings.autoCleanUserSettings)
            {
                if (autoclean.Type == AutoCleanType.Size)
                {
                    autoCleanSettings.Add(new EvbeDex.ZallaLio.MailStore.AutoCleanSetting(autoclean.Guid, autoclean.FolderName, autoclean.Enabled, autoclean.ProcessThresholdMB, autoclean.ProcessGoalMB));
                }
                else
                {
                    autoCleanSettings.Add(new EvbeDex.ZallaLio.MailStore.AutoCleanSetting(autoclean.Guid, autoclean.FolderName, autoclean.Enabled, autoclean.ThresholdDays));
                }
            }
            // The typed ToArray turns the untyped ArrayList into a MailStore.AutoCleanSetting
            // array. That array replaces the user's previous auto-clean list entirely.
            m_user.Settings.autoCleanUserSettings = (EvbeDex.ZallaLio.MailStore.AutoCleanSetting[])autoCleanSettings.ToArray(typeof(EvbeDex.ZallaLio.MailStore.AutoCleanSetting));

            m_user.Settings.blockImages = settings.blockImages;
            m_user.Settings.syncPanels = settings.syncPanels;
            m_user.Settings.previewAutoPreview = settings.previewAutoPreview;
            m_user.Settings.previewOnRight = settings.previewOnRight;
            m_user.Settings.previewUsePreview = settings.previewUsePreview;
            m_user.Settings.openMessageInWindow = settings.openMessageInWindow;
            m_user.Settings.popupCalendars = settings.popupCalendars;
            m_user.Settings.popupContacts = settings.popupContacts;
            m_user.Settings.popupNotes = settings.popupNotes;
            m_user.Settings.popupTasks = settings.popupTasks;
            m_user.Settings.sortDescending = settings.sortDescending;
            m_user.Settings.messageRefreshRateInSeconds = settings.messageRefreshRateInSeconds;
            // Page size is capped at 1000. The cap is written back into the caller's settings
            // object as well, so 2500 becomes 1000 both here and in settings. Values of 1000 or
            // less, including zero and negatives, pass through unchanged.
            if (settings.messagesPerPage > 1000)
            {
                settings.messagesPerPage = 1000;
            }
            m_user.Settings.messagesPerPage = settings.messagesPerPage;
            m_user.Settings.upcomingEventsDuration = settings.upcomingEventsDuration;
            m_user.Settings.viewMessagesAs = settings.viewMessagesAs;
            // The match ignores case, so "date" and "Date" both map to Date. A string matching
            // none of the five cases leaves the user's existing sortBy untouched rather than
            // resetting it.
            switch (settings.sortBy.ToUpperInvariant())
            {
                case "INTERNALDATE":
                    {
                        m_user.Settings.sortBy = EvbeDex.ZallaLio.MailStore.MessageSortingOptions.InternalDate;
                        break;
                    }

                case "DATE":
                    {
                        m_user.Settings.sortBy = EvbeDex.ZallaLio.MailStore.MessageSortingOptions.Date;
                        break;
                    }

                case "FROM":
                    {
                        m_user.Settings.sortBy = EvbeDex.ZallaLio.MailStore.MessageSortingOptions.From;
                        break;
                    }

                case "SIZE":
                    {
                        m_user.Settings.sortBy = EvbeDex.ZallaLio.MailStore.MessageSortingOptions.Size;
                        break;
                    }

                case "SUBJECT":
                    {
                        m_user.Settings.sortBy = EvbeDex.ZallaLio.MailStore.MessageSortingOptions.Subject;
                        break;
                    }
            }
            m_user.Settings.enableSounds = settings.enableSounds;
            m_user.Settings.disableReminders = settings.disableReminders;
            m_user.Settings.autoPopupReminders = settings.autoPopupReminders;
            m_user.Settings.eventGroups = settings.eventGroups;
            m_user.Settings.alertProfiles = settings.alertProfiles;
            m_user.Settings.autoRespondOnDirectMailOnly = settings.autoRespondOnDirectMailOnly;
            m_user.Settings.composeMethod = settings.composeMethod;
            m_user.Settings.textEncoding = settings.textEncoding;
            m_user.Settings.composeFont = settings.composeFont;
            m_user.Settings.composeFontSize = settings.composeFontSize;
            m_user.Settings.saveCopyAsSent = settings.saveCopyAsSent;
            m_user.Settings.popupNewMessage = settings.popupNewMessage;
            m_user.Settings.closeMessage = settings.closeMessage;
            m_user.Settings.requestReceipts = settings.requestReceipts;
            m_user.Settings.enableDomainKeySigning = settings.enableDomainKeySigning;
            m_user.Settings.embedReplies = settings.embedReplies;
            m_user.Settings.replyMessageIndicator = settings.replyMessageIndicator;
            m_user.Settings.signature = settings.signature;
            m_user.Settings.replyToAddress = settings.replyToAddress;
            m_user.Settings.forwardAs = settings.forwardAs;
            m_user.Settings.autoSaveDraftTime = settings.autoSaveDraftTime;
            // Same rule as sortBy: "basic" or "FULL" in any case is accepted, and any other value
            // keeps the previous headerDisplay.
            switch (settings.headerDisplay.ToUpperInvariant())
            {
                case "BASIC":
                    {
                        m_user.Settings.headerDisplay = EvbeDex.ZallaLio.MailStore.HeaderDisplayOptions.Basic;
                        break;
                    }

                case "FULL":
                    {
                        m_user.Settings.headerDisplay = EvbeDex.ZallaLio.MailStore.HeaderDisplayOptions.Full;
                        break;
                    }
            }
            m_user.Settings.plusAddressingEnabled = settings.plusAddressingEnabled;
            m_user.Settings.plusAddressingFolder = settings.plusAddressingFolder;
            m_user.Settings.disableGreylisting = settings.disableGreylisting;
            m_user.Settings.defaultSkin = settings.defaultSkin;
            m_user.Settings.isEnabled = settings.isEnabled;
            m_user.Settings.dictionaryLanguage = settings.dictionaryLanguage;
            m_user.Settings.enableAnimations = settings.enableAnimations;
            m_user.Settings.scrollMenu = settings.scrollMenu;
            // LockPassword and, below, maxMailboxSize are set on the user object itself rather
            // than on Settings. Both are still persisted by the same Save at the end.
            m_user.LockPassword = settings.lockPassword;
            m_user.Settings.timeZoneIndex = settings.timeZoneIndex;
            m_user.Settings.seenWelcome = settings.seenWelcome;
            m_user.Settings.welcomeWizardProgress = settings.welcomeWizardProgress;
            m_user.Settings.startupPage = settings.startupPage;
            m_user.Settings.maxMessagesSentPerHourEnabled = settings.maxMessagesSentPerHourEnabled;
            m_user.Settings.maxMessagesSentPerHour = settings.maxMessagesSentPerHour;
            m_user.Settings.maxSmtpOutBandwidthPerHourEnabled = settings.maxSmtpOutBandwidthPerHourEnabled;
            m_user.Settings.maxSmtpOutBandwidthPerHour = settings.maxSmtpOutBandwidthPerHour;
            m_user.maxMailboxSize = settings.maxSize;
            m_user.Settings.previewLines = settings.previewLines;
            // Contact fields are copied across with some renaming. For example, busPhone becomes
            // WorkPhone, homeStreet becomes HomeAddress, homeZip becomes HomePostalCode and
            // jobTitle becomes BusinessTitle. When editing, keep both sides paired correctly.
            m_user.ContactInformation.Name.DisplayAs = settings.UserContactInfo.DisplayAs;
            m_user.ContactInformation.Name.FullName = settings.UserContactInfo.fullName;
            m_user.ContactInformation.Name.FirstName = settings.UserContactInfo.FirstName;
            m_user.ContactInformation.Name.MiddleName = settings.UserContactInfo.MiddleName;
            m_user.ContactInformation.Name.LastName = settings.UserContactInfo.LastName;
            m_user.ContactInformation.Name.Title = settings.UserContactInfo.Title;
            m_user.ContactInformation.Name.Suffix = settings.UserContactInfo.Suffix;
            m_user.ContactInformation.EmailAddress = settings.UserContactInfo.email;
            m_user.ContactInformation.InstantMessenger = settings.UserContactInfo.im;
            m_user.ContactInformation.PersonalWebSite = settings.UserContactInfo.webPage;
            m_user.ContactInformation.BirthDate = settings.UserContactInfo.birthDate;
            m_user.ContactInformation.HomePhone = settings.UserContactInfo.homePhone;
            m_user.ContactInformation.MobilePhone = settings.UserContactInfo.mobilePhone;
            m_user.ContactInformation.WorkPhone = settings.UserContactInfo.busPhone;
            m_user.ContactInformation.HomeAddress = settings.UserContactInfo.homeStreet;
            m_user.ContactInformation.HomeCity = settings.UserContactInfo.homeCity;
            m_user.ContactInformation.HomeState = settings.UserContactInfo.homeState;
            m_user.ContactInformation.HomePostalCode = settings.UserContactInfo.homeZip;
            m_user.ContactInformation.HomeCountry = settings.UserContactInfo.homeCountry;
            m_user.ContactInformation.CompanyName = settings.UserContactInfo.company;
            m_user.ContactInformation.BusinessTitle = settings.UserContactInfo.jobTitle;
            m_user.ContactInformation.CompanyAddress = settings.UserContactInfo.busStreet;
            m_user.ContactInformation.CompanyCity = settings.UserContactInfo.busCity;
            m_user.ContactInformation.CompanyState = settings.UserContactInfo.busState;
            m_user.ContactInformation.CompanyPostalCode = settings.UserContactInfo.busZip;
            m_user.ContactInformation.CompanyCountry = settings.UserContactInfo.busCountry;
            m_user.ContactInformation.HideFromLdap = settings.UserContactInfo.HideFromLdap;
            m_user.ContactInformation.CompanyUrl = settings.UserContactInfo.CompanyUrl;
            m_user.ContactInformation.CompanyFax = settings.UserContactInfo.CompanyFax;
            m_user.ContactInformation.CompanyDepartment = settings.UserContactInfo.CompanyDepartment;
            m_user.ContactInformation.CompanyOffice = settings.UserContactInfo.CompanyOffice;
            m_user.ContactInformation.PersonalFax = settings.UserContactInfo.PersonalFax;
            m_user.ContactInformation.BusinessPager = settings.UserContactInfo.BusinessPager;
            m_user.ContactInformation.BusinessIpPhone = settings.UserContactInfo.BusinessIpPhone;
            m_user.ContactInformation.AdditionalInfo = settings.UserContactInfo.AdditionalInfo;
            m_user.Settings.spamCheckOverrideActive = settings.spamCheckOverrideActive;
            // Each of the three spam-level actions is rebuilt as a new ContentFilterAction2 from
            // the action type's name and its argument. The leading constructor argument is always
            // false here.
            m_user.Settings.spamLevelLowAction = new EvbeDex.ZallaLio.MailStore.ContentFilterAction2(false, settings.spamLevelLowAction.type.ToString(), settings.spamLevelLowAction.argument);
            m_user.Settings.spamLevelMedAction = new EvbeDex.ZallaLio.MailStore.ContentFilterAction2(false, settings.spamLevelMedAction.type.ToString(), settings.spamLevelMedAction.argument);
            m_user.Settings.spamLevelHighAction = new EvbeDex.ZallaLio.MailStore.ContentFilterAction2(false, settings.spamLevelHighAction.type.ToString(), settings.spamLevelHighAction.argument);
            // Both an explicit Default and any value outside the four known members map to
            // DeleteOptions.Default.
            switch (settings.deleteOption)
            {
                case DeleteOptionType.SoftDelete:
                    {
                        m_user.Settings.deleteOption = EvbeDex.ZallaLio.MailStore.DeleteOptions.SoftDelete;
                        break;
                    }

                case DeleteOptionType.DeleteToFolder:
                    {
                        m_user.Settings.deleteOption = EvbeDex.ZallaLio.MailStore.DeleteOptions.DeleteToFolder;
                        break;
                    }

                case DeleteOptionType.HardDelete:
                    {
                        m_user.Settings.deleteOption = EvbeDex.ZallaLio.MailStore.DeleteOptions.HardDelete;
                        break;
                    }

                case DeleteOptionType.Default:
                    {
                        m_user.Settings.deleteOption = EvbeDex.ZallaLio.MailStore.DeleteOptions.Default;
                        break;
                    }

                default:
                    {
                        m_user.Settings.deleteOption = EvbeDex.ZallaLio.MailStore.DeleteOptions.Default;
                        break;
                    }
            }
            // The custom variable list is rebuilt from the incoming data and replaces the stored
            // one. Any variable missing from settings.customVars is removed.
            ArrayList customVars = new ArrayList();
            foreach (CustomVariableData var in settings.customVars)
            {
                customVars.Add(new EvbeDex.ZallaLio.MailStore.CustomVariable(var.name, var.val));
            }
            m_user.Settings.customVars = (EvbeDex.ZallaLio.MailStore.CustomVariable[])customVars.ToArray(typeof(EvbeDex.ZallaLio.MailStore.CustomVariable));

            // Whitelisted addresses and whitelisted domains are merged into one list, addresses
            // first, then domains. Duplicates are kept as given.
            List<string> whiteList = new List<string>();
            for (i = 0; i < settings.whitelistAddresses.Length; i++)
            {
                whiteList.Add(settings.whitelistAddresses[i]);
            }
            for (i = 0; i < settings.whitelistDomains.Length; i++)
            {
                whiteList.Add(settings.whitelistDomains[i]);
            }
            // SetList is handed the combined array as the whole new whitelist content.
            m_user.Settings.emailWhitelist.SetList(whiteList.ToArray());
            // User groups go through ObjectTranslator to convert from the remoting form to the
            // MailStore form.
            m_user.Settings.UserGroups = ObjectTranslator.ToMailStoreUserGroups(settings.UserGroups);
            // Persists every change above. This is the method's only Save, so an exception thrown
            // earlier ends the call before it is reached.
            m_user.Save();
        }

        /// <summary>
        /// Returns the user's forward targets together with the delete-on-forward flag and the spam
        /// forwarding option, packaged in one MailboxForwardList.
        /// </summary>
        public MailboxForwardList GetForwardList(string sessionStr, string emailAddress)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr)) throw new SessionTimeOutException();
            EvbeDex.ZallaLio.MailStore.User m_user = null;
            string emailTrimmed = emailAddress.Trim();
            string[] emailParts = emailTrimmed.Split('@');

            if (emailParts.Length != 2)
            {
                throw new Exception("Invalid email syntax.");
            }

            if (!mailman.GetUser(emailParts[1], emailParts[0], ref m_user))
            {
                throw new Exception("Failed to get user.");
            }

            // These three values are what SetForwardList writes back, so reading and then writing
            // the list round-trips them.
            return new MailboxForwardList(m_user.ForwardList, m_user.Settings.deleteMailOnForward, m_user.Settings.spamForwardOption);
        }

        /// <summary>
        /// Replaces the user's forwarding addresses after normalising each one and checking it
        /// against the server's forward blacklist. The domain's bypass flag can switch that check
        /// off. The list and both forwarding settings are saved together only if every entry is
        /// allowed.
        /// </summary>
        public void SetForwardList(string sessionStr, string emailAddress, MailboxForwardList forwardListData)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr)) throw new SessionTimeOutException();
            EvbeDex.ZallaLio.MailStore.User m_user = null;
            string emailTrimmed = emailAddress.Trim();
            string[] emailParts = emailTrimmed.Split('@');
            EvbeDex.ZallaLio.MailStore.Domain tempDomain = null;
            string domain_name;
            List<string> forwardList = null;
            int i;
            string forwardLower;

            // This path rejects a malformed address with the same message as a missing user.
            if (emailParts.Length != 2)
            {
                throw new Exception("Failed to get user.");
            }

            if (!mailman.GetUser(emailParts[1], emailParts[0], ref m_user))
            {
                throw new Exception("Failed to get user.");
            }

            tempDomain = null;
            domain_name = emailParts[1].Trim();
            // The domain is looked up by the trimmed part after '@'. It is needed only for its
            // bypassForwardBlackList setting.
            if (!mailman.GetDomain(domain_name, out tempDomain))
            {
                throw new Exception("Domain does not exist.");
            }

            forwardList = new List<string>();
            for (i = 0; i < forwardListData.ForwardList.Length; i++)
            {
                forwardLower = forwardListData.ForwardList[i].Trim().ToLowerInvariant();
                if (forwardLower.IndexOf('@') != -1)
                {
                    // Only add the forward if the user's domain has the bypass, or the forwarding domain is not blacklisted
                    if (tempDomain.settings.bypassForwardBlackList || !mailman.settings.forwardBlackList.IsBlackListed(StripDomain(forwardLower)))
                    {
                        forwardList.Add(forwardLower);
                    }
                    else
                    {
                        // The first blocked target aborts the whole call. No field is assigned
                        // before the loop ends, so the stored list stays as it was.
                        throw new ForwardNotAllowedException(new string[] { forwardLower });
                    }
                }
            }
            // The new array fully replaces the previous forward list. An input with no valid
            // entries clears it.
            m_user.ForwardList = forwardList.ToArray();
            m_user.Settings.deleteMailOnForward = forwardListData.DeleteOnForward;
            m_user.Settings.spamForwardOption = forwardListData.spamForwardOption;
            m_user.Save();
        }

        /// <summary>
        /// Returns the user's contact category names in sorted order.
        /// </summary>
        public string[] GetUsersCategories(string sessionStr, string email)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr)) throw new SessionTimeOutException();
            EvbeDex.ZallaLio.MailStore.User m_user = null;
            if (!mailman.GetUser(email, ref m_user))
            {
                throw new Exception("Failed to get user.");
            }

            // A sorted copy is returned, so sorting does not reorder the user's own
            // contactCategories array. The Sort uses the default string comparer.
            List<string> categoryList = new List<string>((string[])m_user.contactCategories.Clone());
            categoryList.Sort();
            return categoryList.ToArray();
        }

        /// <summary>
        /// Sets the user's category list and strips every category not in the new list from the
        /// user's contacts, tasks and calendar events. Contacts, tasks and events are written back
        /// only when they changed, and the new list is stored last.
        /// </summary>
        public void SetUsersCategories(string sessionStr, string email, string[] categories)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr)) throw new SessionTimeOutException();
            EvbeDex.ZallaLio.MailStore.User m_user = null;
            if (!mailman.GetUser(email, ref m_user))
            {
                throw new Exception("Failed to get user.");
            }

            EvbeDex.ZallaLio.MailStore.Domain tempDomain = null;
            // The value StripDomain returns for the address is used as the domain name. The
            // domain's name is then passed to the task and calendar calls below.
            if (!mailman.GetDomain(StripDomain(email), out tempDomain))
            {
                throw new Exception("Failed to get domain.");
            }

            // Only the keys matter, and the stored value 0 is never read. The keys are trimmed and
            // lower-cased, so "Work " in the new list keeps a contact category written as "work".
            Hashtable newCategoriesHash = new Hashtable();
            foreach (string newCategory in categories)
                newCategoriesHash[newCategory.Trim().ToLowerInvariant()] = 0;


            // One list is reused for contacts, tasks and events. It is cleared before each item so
            // earlier matches never leak into the next one.
            EvbeDex.ZallaLio.MailStore.ContactInfo[] contactInfoCollection = m_user.AddressBook.GetContacts();
            ArrayList newCategoriesList = new ArrayList();
            bool contactsModified = false;
            foreach (EvbeDex.ZallaLio.MailStore.ContactInfo info in contactInfoCollection)
            {
                newCategoriesList.Clear();
                foreach (string contactCategory in info.Categories)
                {
                    // Kept categories are added in their original spelling, not in the normalised
                    // key form, so a contact keeps its casing.
                    if (newCategoriesHash.Contains(contactCategory.Trim().ToLowerInvariant()))
                        newCategoriesList.Add(contactCategory);
                }
                // Categories are only ever removed, so a shorter kept list means at least one was
                // dropped. Only then is the contact's array replaced and the address book marked
                // for saving.
                if (info.Categories.Length != newCategoriesList.Count)
                {
                    contactsModified = true;
                    info.Categories = (string[])newCategoriesList.ToArray(typeof(string));
                }
            }


            // Clear unwanted categories from tasks
            bool taskCategoriesModified = false;
            // All of the user's tasks are read through GetTasks, with an empty string as the last
            // argument. The same TaskData object is later handed to UpdateTasks.
            TaskData tasks = GetTasks(sessionStr, tempDomain.name, m_user.UserName, "");
            EvbeDex.Standards.Calendaring.VCalendar taskCalendar = null;
            EvbeDex.Standards.Calendaring.Todo task = null;
            foreach (TaskEventData taskData in tasks.Events)
            {
                taskCalendar = EvbeDex.Standards.Calendaring.VCalendar.Parse(taskData.Data);
                task = taskCalendar.TodoList[0];
                if (task != null)
                {
                    // Categories are stored as a comma-separated string. Splitting keeps any
                    // spaces, so "Work, Home" yields "Work" and " Home", and the space survives
                    // into the rebuilt string.
                    string[] taskCategories = task.Categories.Split(',');
                    newCategoriesList.Clear();
                    foreach (string taskCategory in taskCategories)
                    {
                        if (newCategoriesHash.Contains(taskCategory.Trim().ToLowerInvariant()))
                            newCategoriesList.Add(taskCategory);
                    }
                    // Splitting an empty Categories string yields one empty entry. If "" is not a
                    // kept key, that entry is dropped, the counts differ, and the task is marked
                    // as modified.
                    if (newCategoriesList.Count != taskCategories.Length)
                    {
                        taskCategoriesModified = true;
                        // The kept entries are joined back with plain commas. Removing "Home" from
                        // "Work, Home, Misc" gives "Work, Misc".
                        task.Categories = ToCommaSeparatedList(newCategoriesList);
                    }
                }
            }


            // Clear unwanted categories from calendar events
            bool calendarCategoriesModified = false;
            EvbeDex.Standards.Calendaring.VCalendar eventCalendar = new EvbeDex.Standards.Calendaring.VCalendar();
            EvbeDex.Standards.Calendaring.Event calEvent = new EvbeDex.Standards.Calendaring.Event();
            // Calendar events are read the same way as tasks. Unlike tasks, every event in each
            // parsed calendar is filtered, not just the first.
            CalendarData calendarData = GetCalendarEvents(sessionStr, tempDomain.name, m_user.UserName, "");
            foreach (CalendarEventData eventData in calendarData.Events)
            {
                eventCalendar = EvbeDex.Standards.Calendaring.VCalendar.Parse(eventData.Data);
                foreach (EvbeDex.Standards.Calendaring.Event tempEvent in eventCalendar.EventList)
                {
                    string[] eventCategories = tempEvent.Categories.Split(',');
                    newCategoriesList.Clear();
                    foreach (string eventCategory in eventCategories)
                    {
                        if (newCategoriesHash.Contains(eventCategory.Trim().ToLowerInvariant()))
                            newCategoriesList.Add(eventCategory);
                    }
                    if (newCategoriesList.Count != eventCategories.Length)
                    {
                        calendarCategoriesModified = true;
                        tempEvent.Categories = ToCommaSeparatedList(newCategoriesList);
                    }
                }
            }

            // Each store is written only if something in it changed, which avoids rewriting
            // unchanged address books, tasks and calendars.
            if (contactsModified)
                m_user.SaveAddressBook();

            if (taskCategoriesModified)
                UpdateTasks(sessionStr, tempDomain.name, m_user.UserName, "", tasks);

            if (calendarCategoriesModified)
                UpdateCalendarEvents(sessionStr, tempDomain.name, m_user.UserName, "", calendarData);

            // The category list is stored exactly as supplied, without the trimming or
            // lower-casing used for matching. It is persisted by the Save that follows.
            m_user.contactCategories = categories;
            m_user.Save();
        }

        /// <summary>
        /// Converts the untyped list to a string array and delegates to the array overload.
        /// </summary>
        string ToCommaSeparatedList(ArrayList stringList)
        {
            return ToCommaSeparatedList((string[])stringList.ToArray(typeof(string)));
        }

        /// <summary>
        /// Joins the strings with a single comma and no added spaces. For example, {"a","b","c"}
        /// gives "a,b,c", a single element gives itself, and an empty array gives an empty string.
        /// </summary>
        string ToCommaSeparatedList(string[] strings)
        {
            System.Text.StringBuilder returnString = new System.Text.StringBuilder();
            int i;

            for (i = 0; i < strings.Length; i++)
            {
                // The separator is added before every element except the first, so no trailing
                // comma appears.
                if (i > 0)
                    returnString.Append(",");
                returnString.Append(strings[i]);
            }
            return returnString.ToString();
        }

        /// <summary>
        /// Builds the auto-responder view from the user's stored enabled flag, subject, body, HTML
        /// flag and restriction. The direct-mail-only flag is added after construction.
        /// </summary>
        public UserAutoResponseData GetUsersAutoResponseSettings(string sessionStr, string email)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr)) throw new SessionTimeOutException();

            EvbeDex.ZallaLio.MailStore.User m_user = null;
            if (!mailman.GetUser(email, ref m_user))
            {
                throw new Exception("User does not exist.");
            }

            // GetAutoResponseRestriction converts the stored restriction into the remoting form
            // here. SetUsersAutoResponseSettings calls it in the opposite direction.
            UserAutoResponseData data = new UserAutoResponseData(m_user.Settings.useAutoResponse, m_user.Settings.autoResponder.subject, m_user.Settings.autoResponder.body, m_user.Settings.autoResponder.ishtml, GetAutoResponseRestriction(m_user.Settings.autoResponder.restriction));
            data.autoRespondOnDirectMailOnly = m_user.Settings.autoRespondOnDirectMailOnly;
            return data;
        }

        /// <summary>
        /// Overwrites every auto-responder field with the supplied data, including the enabled flag
        /// and the direct-mail-only flag, then saves the user.
        /// </summary>
        public void SetUsersAutoResponseSettings(string sessionStr, string email, UserAutoResponseData responseData)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr)) throw new SessionTimeOutException();
            EvbeDex.ZallaLio.MailStore.User m_user = null;
            if (!mailman.GetUser(email, ref m_user))
            {
                throw new Exception("User does not exist.");
            }
            m_user.Settings.autoResponder.subject = responseData.Subject;
            m_user.Settings.autoResponder.body = responseData.Body;
            m_user.Settings.autoResponder.ishtml = responseData.IsHTML;
            m_user.Settings.autoResponder.restriction = GetAutoResponseRestriction(responseData.Restriction);
            m_user.Settings.useAutoResponse = responseData.Enabled;
            m_user.Settings.autoRespondOnDirectMailOnly = responseData.autoRespondOnDirectMailOnly;
            m_user.Save();
        }

        /// <summary>
        /// Returns every POP retrieval account of the user, converted one by one into the remoting
        /// PopAccount type in the same order. A user with no accounts yields an empty array.
        /// </summary>
        public PopAccount[] GetUsersPopAccounts(string sessionStr, string email)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr)) throw new SessionTimeOutException();
            EvbeDex.ZallaLio.MailStore.User m_user = null;
            if (!mailman.GetUser(email, ref m_user))
            {
                throw new Exception("User does not exist.");
            }
            EvbeDex.ZallaLio.MailStore.PopAccount[] accounts = m_user.popAccountCollection.PopAccounts;
            PopAccount[] accs = new PopAccount[accounts.Length];
            for (int i = 0; i < accounts.Length; i++)
            {
                accs[i] = ConvertPopAccount(accounts[i]);
            }
            return accs;
        }

        /// <summary>
        /// Looks up a single POP account by its guid and converts it. What GetPopAccount returns
        /// for an unknown guid decides what ConvertPopAccount receives.
        /// </summary>
        public PopAccount GetUsersPopAccount(string sessionStr, string email, string guid)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr)) throw new SessionTimeOutException();
            EvbeDex.ZallaLio.MailStore.User m_user = null;
            if (!mailman.GetUser(email, ref m_user))
            {
                throw new Exception("User does not exist.");
            }
            EvbeDex.ZallaLio.MailStore.PopAccount account = m_user.popAccountCollection.GetPopAccount(guid);
            return ConvertPopAccount(account);
        }

        /// <summary>
        /// Adds a POP retrieval account, subject to the domain's maxPopRetrievalAccounts limit.
        /// After saving the user, it updates and saves the per-domain retrieval count cache.
        /// </summary>
        public void AddUserPopAccount(string sessionStr, string email, PopAccount popAccount)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr)) throw new SessionTimeOutException();
            EvbeDex.ZallaLio.MailStore.User m_user = null;
            EvbeDex.ZallaLio.MailStore.Domain m_domain = null;
            if (!mailman.GetUser(email, ref m_user))
                throw new Exception("User does not exist.");

            string domain = StripDomain(email);
            if (!mailman.GetDomain(domain, out m_domain))
                throw new Exception("Domain does not exist.");
            int maxPops = m_domain.settings.maxPopRetrievalAccounts;
            // The current count comes from mailman's retrieval cache rather than from counting
            // user records. It stays accurate only because add and remove both refresh the cache.
            int currentPops = mailman.popRetrievalUserCache.GetDomainPopRetrievalCount(domain);

            // A limit of zero or less means unlimited. With a limit of 5, a domain already holding
            // 5 accounts is refused, while 4 allows one more.
            if (maxPops > 0 && currentPops >= maxPops)
                throw new DomainLimitExceededException();

            EvbeDex.ZallaLio.MailStore.PopAccount account = ConvertPopAccount(popAccount);
            m_user.popAccountCollection.AddPopAccount(account);
            m_user.Save();
            // The cache is updated with the user's new total account count only after the user has
            // been saved. The cache file is then persisted.
            mailman.popRetrievalUserCache.UpdateCache(email, m_user.popAccountCollection.Count);
            mailman.SavePopRetrievalCache();
        }

        /// <summary>
        /// Replaces an existing POP account with the converted data and saves the user. The account
        /// count does not change, so the retrieval cache is left alone.
        /// </summary>
        public void UpdateUserPopAccount(string sessionStr, string email, PopAccount popAccount)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr)) throw new SessionTimeOutException();
            EvbeDex.ZallaLio.MailStore.User m_user = null;
            if (!mailman.GetUser(email, ref m_user))
            {
                throw new Exception("User does not exist.");
            }
            EvbeDex.ZallaLio.MailStore.PopAccount account = ConvertPopAccount(popAccount);
            m_user.popAccountCollection.UpdatePopAccount(account);
            m_user.Save();
        }

        /// <summary>
        /// Removes the account with the given guid and saves the user. The cache is then refreshed
        /// with the reduced count, so the domain limit in AddUserPopAccount frees up.
        /// </summary>
        public void RemoveUsersPopAccount(string sessionStr, string email, string popAccountGuid)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr)) throw new SessionTimeOutException();
            EvbeDex.ZallaLio.MailStore.User m_user = null;
            if (!mailman.GetUser(email, ref m_user))
            {
                throw new Exception("User does not exist.");
            }
            m_user.popAccountCollection.RemovePopAccount(popAccountGuid);
            m_user.Save();
            mailman.popRetrievalUserCache.UpdateCache(email, m_user.popAccountCollection.Count);
            mailman.SavePopRetrievalCache();
        }

        /// <summary>
        /// Reports the domain's POP retrieval account count from mailman's cache, the same figure
        /// AddUserPopAccount checks against the domain limit.
        /// </summary>
        public int GetPopRetrievalCountForDomain(string sessionStr, string domainName)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr)) throw new SessionTimeOutException();
            return mailman.popRetrievalUserCache.GetDomainPopRetrievalCount(domainName);
        }

        /// <summary>
        /// Copies every POP field from the MailStore type into the remoting type, password
        /// included. The overload chosen is decided by the argument type.
        /// </summary>
        private PopAccount ConvertPopAccount(EvbeDex.ZallaLio.MailStore.PopAccount srcPopAccount)
        {
            PopAccount account = new PopAccount();
            account.guid = srcPopAccount.guid;
            account.leaveMailOnServer = srcPopAccount.leaveMailOnServer;
            account.password = srcPopAccount.password;
            account.port = srcPopAccount.port;
            account.server = srcPopAccount.server;
            account.useAPOP = srcPopAccount.useAPOP;
            account.userName = srcPopAccount.userName;
            account.useSSL = srcPopAccount.useSSL;
            account.downloadToFolder = srcPopAccount.downloadToFolder;
            return account;
        }

        /// <summary>
        /// The reverse of the overload above, copying the same nine fields from the remoting type
        /// into a new MailStore PopAccount.
        /// </summary>
        private EvbeDex.ZallaLio.MailStore.PopAccount ConvertPopAccount(PopAccount srcPopAccount)
        {
            EvbeDex.ZallaLio.MailStore.PopAccount account = new EvbeDex.ZallaLio.MailStore.PopAccount();
            account.guid = srcPopAccount.guid;
            account.leaveMailOnServer = srcPopAccount.leaveMailOnServer;
            account.password = srcPopAccount.password;
            account.port = srcPopAccount.port;
            account.server = srcPopAccount.server;
            account.useAPOP = srcPopAccount.useAPOP;
            account.userName = srcPopAccount.userName;
            account.useSSL = srcPopAccount.useSSL;
            account.downloadToFolder = srcPopAccount.downloadToFolder;
            return account;
        }

        /// <summary>
        /// Sets one custom variable by name, ignoring case. Every existing variable whose name
        /// matches is updated, and a new one is appended if none matches, then the user is saved.
        /// </summary>
        public void SetUserCustomVariable(string sessionStr, string emailAddress, string name, string val)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr)) throw new SessionTimeOutException();
            EvbeDex.ZallaLio.MailStore.User user = null;
            bool variableExists = false;
            if (!mailman.GetUser(emailAddress, ref user))
            {
                throw new Exception(String.Format("The user '{0}' could not be found", emailAddress));
            }

            // The name is lower-cased up front. A newly added variable is therefore stored in
            // lower case, while the names of existing matches keep their original spelling.
            name = name.ToLowerInvariant();
            foreach (EvbeDex.ZallaLio.MailStore.CustomVariable var in user.Settings.customVars)
            {
                // The loop does not stop at the first match, so if duplicate names differing only
                // in case exist, all of them get the new value.
                if (var.name.ToLowerInvariant() == name)
                {
                    var.val = val;
                    variableExists = true;
                }
            }

            // Adding requires a fresh array because the stored customVars array has a fixed
            // length. The old entries are copied into an ArrayList and the new variable is
            // appended.
            if (!variableExists)
            {
                ArrayList vars = new ArrayList(user.Settings.customVars);
                vars.Add(new EvbeDex.ZallaLio.MailStore.CustomVariable(name, val));
                user.Settings.customVars = (EvbeDex.ZallaLio.MailStore.CustomVariable[])vars.ToArray(typeof(EvbeDex.ZallaLio.MailStore.CustomVariable));
            }
            user.Save();
        }

        /// <summary>
        /// Returns the user's custom variables as CustomVariableData pairs in their stored order. A
        /// user with none yields an empty array.
        /// </summary>
        public CustomVariableData[] GetUserCustomVariables(string sessionStr, string emailAddress)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr)) throw new SessionTimeOutException();
            EvbeDex.ZallaLio.MailStore.User user = null;
            ArrayList vars = new ArrayList();
            if (!mailman.GetUser(emailAddress, ref user))
            {
                throw new Exception(String.Format("The user '{0}' could not be found", emailAddress));
            }

            foreach (EvbeDex.ZallaLio.MailStore.CustomVariable var in user.Settings.customVars)
            {
                vars.Add(new CustomVariableData(var.name, var.val));
            }

            return (CustomVariableData[])vars.ToArray(typeof(CustomVariableData));
        }

        /// <summary>
        /// Clears the process-wide DNS cache held by DnsManager once the session is valid. No user
        /// or domain is involved.
        /// </summary>
        public void FlushDNS(string sessionStr)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr)) throw new SessionTimeOutException();
            EvbeDex.DNS.DnsManager.ClearCache();
        }
    }
}
