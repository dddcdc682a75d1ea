/*
 * Serializable per-user mail and webmail preferences: overrides of domain settings, display and
 * compose options, alerts, filters, sending limits, spam actions, contact data and whitelists.
 * Every collection and nested object is created at construction, so a new instance holds no null
 * references among them. Equals and == compare the same twelve fields, and GetHashCode uses eleven
 * of them, leaving out maxSize. Any other setting can differ between objects that compare equal.
 */
namespace EvbeDex.ZallaLio.Remoting {
    using System;
    using System.Collections.Generic;
    using EvbeDex.Events;

    // UserMailSettingsData
    [Serializable]
    public class UserMailSettingsData {
        // Whether or not to override the domain's spam check settings
        public bool spamCheckOverrideActive = false;

        // Whether or not to override the domain's auto clean settings
        public bool autoCleanOverrideActive = false;

        // User's autoclean settings
        public AutoCleanSetting[] autoCleanUserSettings = new AutoCleanSetting[] { };

        // Whether or not to block images in received messages
        public bool blockImages = false;

        // How often, in seconds, to refresh the page when the webmail interface is open. 
        public int messageRefreshRateInSeconds = 0;

        // Reminder Disable
        public bool disableReminders = false;

        //Auto Respond Direct Only
        public bool autoRespondOnDirectMailOnly = false;

        //Default Receipt Check
        public bool requestReceipts = false;

        //PlusAddressing
        public bool plusAddressingEnabled = false;

        //Greylisting
        public bool disableGreylisting = false;

        // For locking password
        public bool lockPassword = false;

        // Welcome stuff
        public bool seenWelcome = false;
        public int welcomeWizardProgress = 0;

        // Delete Options
        public DeleteOptionType deleteOption;

        // Preview
        public int previewLines;

        // Max Message Control
        public bool maxMessagesSentPerHourEnabled = false;

        // Max SMTP Out Bandwidth Control
        public bool maxSmtpOutBandwidthPerHourEnabled = false;

        // UserPreferences
        public bool syncPanels = true;
        public int messagesPerPage = 20;
        public int upcomingEventsDuration = 3;

        public bool openMessageInWindow = true;
        public bool popupCalendars = true;
        public bool popupContacts = true;
        public bool popupNotes = true;
        public bool popupTasks = true;
        public bool previewAutoPreview = true;
        public bool previewOnRight = true;
        public bool previewUsePreview = true;
        public string sortBy = "INTERNALDATE";
        public bool sortDescending = true;
        public string viewMessagesAs = "html";

        // Alert stuff
        public bool autoPopupReminders = true;
        public bool enableSounds = true;
        /// <summary>
        /// Both lists start empty, so items can be added without a null check.
        /// </summary>
        public List<string> eventGroups = new List<string>();
        public List<AlertProfile> alertProfiles = new List<AlertProfile>();

        public int autoSaveDraftTime = 120000;
        public string composeFont = "Tahoma";
        public string composeFontSize = "10pt";
        public string composeMethod = "html";

        public bool embedReplies = true;
        public string forwardAs = "normal";
        public string headerDisplay = "BASIC";
        public bool popupNewMessage = true;
        public bool closeMessage = true;
        public bool enableDomainKeySigning = true;

        public string replyMessageIndicator = ">";
        public string replyToAddress = string.Empty;
        public bool saveCopyAsSent = true;
        public string signature = "";
        public int textEncoding = 28591;
        public string plusAddressingFolder = "";

        public string defaultSkin = "Use Domain Default";
        public string dictionaryLanguage = "";
        public bool enableAnimations = true;
        public bool isEnabled = true;
        public bool scrollMenu = true;
        public string startupPage = "today";
        public int timeZoneIndex = -1;

        // Filters
        public ContentFilterRule[] contentFilterRules = new ContentFilterRule[] { };
        // User defined variables
        public CustomVariableData[] customVars = new CustomVariableData[] { };
        public int maxSize = 100;

        // This will control how many messages and how much bandwidth the user can take through the server for outgoing messages
        public int maxMessagesSentPerHour = 1000;
        public int maxSmtpOutBandwidthPerHour = 100;

        #region SpamCheck
        // SpamAction
        public ContentFilterAction2 spamLevelLowAction = new ContentFilterAction2("None", "");
        /// <summary>
        /// As in the server spam settings, each per-user action is parsed from "None" at
        /// construction.
        /// </summary>
        public ContentFilterAction2 spamLevelMedAction = new ContentFilterAction2("None", "");
        public ContentFilterAction2 spamLevelHighAction = new ContentFilterAction2("None", "");
        #endregion

        // User's Contact Information
        public ContactData UserContactInfo = new ContactData();
        /// <summary>
        /// Empty arrays, not null, as are the whitelists below.
        /// </summary>
        public UserGroup[] UserGroups = new UserGroup[0];

        //whitelist addresses and domains
        public string[] whitelistAddresses = new string[0];
        public string[] whitelistDomains = new string[0];

        /// <summary>
        /// Example: sortBy "INTERNALDATE" with sortDescending true gives "INTERNALDATE desc"; with
        /// false it gives just "INTERNALDATE".
        /// </summary>
        public string GetMessageSortString() {
            return sortBy + (sortDescending ? " desc" : "");
        }

        public override bool Equals(object obj) {
            // Any object that is not a UserMailSettingsData, and null, returns false.
            UserMailSettingsData testObj = obj as UserMailSettingsData;
            if (testObj == (UserMailSettingsData)null) {
                return false;
            }
            // Only these twelve fields count; filters, spam actions, limits other than maxSize,
            // contact data and whitelists are ignored.
            if (testObj.replyMessageIndicator == replyMessageIndicator &&
            testObj.headerDisplay == headerDisplay &&
            testObj.sortBy == sortBy &&
            testObj.messagesPerPage == messagesPerPage &&
            testObj.embedReplies == embedReplies &&
            testObj.saveCopyAsSent == saveCopyAsSent &&
            testObj.popupNewMessage == popupNewMessage &&
            testObj.requestReceipts == requestReceipts &&
            testObj.enableDomainKeySigning == enableDomainKeySigning &&
            testObj.signature == signature &&
            testObj.maxSize == maxSize &&
            testObj.textEncoding == textEncoding) {
                return true;
            }
            return false;
        }
        public override int GetHashCode() {
            // bool and int fields are appended through ToString, such as "True" or "20". Without
            // separators, different values can give the same key, for example ">a" plus "b" and
            // ">" plus "ab", which only produces equal hashes; Equals still tells the objects
            // apart.
            string key = replyMessageIndicator +
            headerDisplay +
            sortBy +
            signature +
            messagesPerPage +
            embedReplies +
            saveCopyAsSent +
            popupNewMessage +
            requestReceipts +
            textEncoding +
            enableDomainKeySigning;
            return key.GetHashCode();
        }
        /// <summary>
        /// A null on only one side gives false.
        /// </summary>
        public static bool operator ==(UserMailSettingsData lhs, UserMailSettingsData rhs) {
            if (System.Object.ReferenceEquals(rhs, lhs)) {
                return true;
            }
            if ((System.Object)rhs == null || (System.Object)lhs == null) {
                return false;
            }
            // The same twelve-field check as Equals, in a slightly different order.
            if (lhs.replyMessageIndicator == rhs.replyMessageIndicator &&
            lhs.headerDisplay == rhs.headerDisplay &&
            lhs.sortBy == rhs.sortBy &&
            lhs.messagesPerPage == rhs.messagesPerPage &&
            lhs.embedReplies == rhs.embedReplies &&
            lhs.saveCopyAsSent == rhs.saveCopyAsSent &&
            lhs.signature == rhs.signature &&
            lhs.popupNewMessage == rhs.popupNewMessage &&
            lhs.requestReceipts == rhs.requestReceipts &&
            lhs.enableDomainKeySigning == rhs.enableDomainKeySigning &&
            lhs.maxSize == rhs.maxSize &&
            lhs.textEncoding == rhs.textEncoding) {
                return true;
            }
            return false;
        }

        public static bool operator !=(UserMailSettingsData lhs, UserMailSettingsData rhs) {
            return !(lhs == rhs);
        }

        /// <summary>
        /// One shared default instance; its fields are public, so a change to it is seen by every
        /// reader of Empty.
        /// </summary>
        public static UserMailSettingsData Empty = new UserMailSettingsData();
    }
}
