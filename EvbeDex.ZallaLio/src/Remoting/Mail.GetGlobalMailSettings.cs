/*
 * Serves the server-wide mail configuration to remote callers as a single GlobalMailSettingsData
 * object. GetGlobalMailSettings first validates the session string through RemoteSecurity, then
 * reads the shared mailman.settings object group by group. Plain values are copied straight
 * across, while SSL entries, gateway IPs and auto-clean rules are rebuilt as new objects. Store
 * enums are translated through inline switches, Enum.Parse or helper methods such as
 * GetDfltAuthRemotingLevel, which handles the default authentication type. Besides building the
 * result, the getter also writes the sub-spool value into the static SpoolManager.SubSpools.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EvbeDex.ZallaLio.MailStore;

namespace EvbeDex.ZallaLio.Remoting {
    public partial class Mail : MarshalByRefObject, IMail {
        #region Global Mail Settings
        ///<summary>Gets the global mail settings.</summary>
        ///<returns>GlobalMailSettingsData object for the given username and password.</returns>
        public GlobalMailSettingsData GetGlobalMailSettings(string sessionStr)
        {
            // The session check runs before any setting is read, so a caller whose session fails
            // validation receives a SessionTimeOutException and none of the configuration.
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            // A new transfer object is built on each call. Any field not assigned below keeps
            // whatever value the GlobalMailSettingsData constructor gives it.
            GlobalMailSettingsData returnVal = new GlobalMailSettingsData();
            // Fields from here to the SSL block are copied as they are, with no range or null
            // checks, so whatever mailman.settings holds reaches the caller unchanged.
            returnVal.allowSkinSettingForDomains = mailman.settings.allowSkinSettingForDomains;
            returnVal.rootMailPath = mailman.settings.rootMailPath;
            returnVal.dns1 = mailman.settings.dns1;
            returnVal.dns2 = mailman.settings.dns2;
            // IMAP and POP idle timeouts are minute counts and the bad-command limits are plain
            // counts; all of them are reported exactly as stored.
            returnVal.imapCommandIdleTimeoutInMinutes = mailman.settings.imapCommandIdleTimeoutInMinutes;
            returnVal.imapMaxBadCommands = mailman.settings.imapMaxBadCommands;
            returnVal.imapHelloMessage = mailman.settings.imapHelloMessage;
            returnVal.logPath = mailman.settings.logPath;
            returnVal.hostName = mailman.settings.hostName;
            // The thread-count limits are passed through with no minimum applied, so a stored 0 is
            // returned as 0.
            returnVal.maxPopThreads = mailman.settings.maxPopThreads;
            returnVal.maxPopRetrievalThreads = mailman.settings.maxPopRetrievalThreads;
            returnVal.maxRelayThreads = mailman.settings.maxRelayThreads;
            returnVal.maxSpamThreads = mailman.settings.maxSpamThreads;
            returnVal.maxSmtpThreads = mailman.settings.maxSmtpThreads;
            returnVal.maxMessageSizeInMB = mailman.settings.maxMessageSizeInMB;
            returnVal.popCommandIdleTimeoutInMinutes = mailman.settings.popCommandIdleTimeoutInMinutes;
            returnVal.popMaxBadCommands = mailman.settings.popMaxBadCommands;
            returnVal.popHelloMessage = mailman.settings.popHelloMessage;
            returnVal.popRetrievalDownloadPath = mailman.settings.popRetrievalDownloadPath;
            // A stored interval of 0 is reported as 1, and any other value passes through: stored
            // 0 gives 1, stored 10 gives 10. Only the returned copy changes; nothing here writes 1
            // back into mailman.settings.
            returnVal.popRetrievalInterval = (mailman.settings.popRetrievalInterval == 0) ? 1 : mailman.settings.popRetrievalInterval; //upgrade path for users possibly skipping the upgraders
            // The host-name map is handed over by assignment rather than rebuilt entry by entry,
            // unlike the SSL and gateway lists below.
            returnVal.ipHostnameMaps = mailman.settings.ipHostnameMaps;


            ///SSL Settings
            returnVal.sslSettings.Clear();
            // The Clear call above needs sslSettings to exist already on the new result object.
            // Each stored MailStore.SSLSetting is then turned into a new SSLSetting, in stored
            // order, and an empty store list leaves an empty collection.
            foreach (MailStore.SSLSetting ssl in mailman.settings.sslSettings.settings)
            {
                // The guid, IP, the three protocol flags, type and certificate are passed
                // positionally, so the argument order must match the SSLSetting constructor.
                returnVal.sslSettings.Add(new SSLSetting(ssl.guid, ssl.IP, ssl.SMTP, ssl.POP, ssl.IMAP, ssl.Type, ssl.Certificate));
            }

            // In this relay group, attemptsBeforeDNSBounce is read from the store field
            // bounceDNSErrorsAfterXAttempts; the names differ but the number is copied unchanged.
            returnVal.relay = mailman.settings.relay;
            returnVal.relayGateway = mailman.settings.relayGateway;
            returnVal.relayInterval = mailman.settings.relayInterval;
            returnVal.attemptsBeforeDNSBounce = mailman.settings.bounceDNSErrorsAfterXAttempts;
            returnVal.deliveryCommandTimeout = mailman.settings.deliveryCommandTimeout;
            returnVal.relayToGatewayOnRetry = mailman.settings.relayToGatewayOnRetry;

            /// Password Settings
            returnVal.passLengthEnabled = mailman.settings.passLengthEnabled;
            returnVal.passLength = mailman.settings.passLength;
            returnVal.passNumber = mailman.settings.passNumber;
            returnVal.passCapital = mailman.settings.passCapital;
            returnVal.passLower = mailman.settings.passLower;
            returnVal.passSymbol = mailman.settings.passSymbol;
            returnVal.passNotUsername = mailman.settings.passNotUsername;
            returnVal.disablePassStrength = mailman.settings.disablePassStrength;

            // gatewayIPs is replaced with a new list rather than cleared, so it only ever holds
            // entries built from the store. With no stored gateways it is an empty list, not null.
            returnVal.gatewayIPs = new List<GatewayIP>();
            // retVal is reused across iterations, but a new GatewayIP is assigned to it each time,
            // so every list entry is a separate object.
            GatewayIP retVal = null;
            foreach (MailStore.GatewayIP gatewayIP in mailman.settings.gatewayIPs)
            {
                retVal = new GatewayIP();
                // Only UID, Description and IP are carried over to the returned GatewayIP.
                retVal.UID = gatewayIP.UID;
                retVal.Description = gatewayIP.Description;
                retVal.IP = gatewayIP.IP;
                returnVal.gatewayIPs.Add(retVal);
            }

            returnVal.redirectOnLogout = mailman.settings.redirectOnLogout;
            returnVal.serverUrl = mailman.settings.serverUrl;
            returnVal.allowDomainsToOverrideUrl = mailman.settings.allowDomainsToOverrideUrl;

            //SMTP Settings
            returnVal.relayRetryTimes = mailman.settings.relayRetryTimes;
            returnVal.smtpCommandIdleTimeout = mailman.settings.smtpCommandIdleTimeout;
            returnVal.smtpMaxBadCommands = mailman.settings.smtpMaxBadCommands;
            returnVal.smtpMaxHopCount = mailman.settings.smtpMaxHopCount;
            returnVal.MaxBadConsecutiveRecipients = mailman.settings.MaxBadConsecutiveRecipients;
            returnVal.smtpSessionTimeoutEnabled = mailman.settings.smtpSessionTimeoutEnabled;
            // The session timeout value is copied whether or not smtpSessionTimeoutEnabled is set,
            // so callers see the stored timeout even when the timeout is switched off.
            returnVal.smtpSessionTimeout = mailman.settings.smtpSessionTimeout;
            returnVal.smtpHelloMessage = mailman.settings.smtpHelloMessage;
            returnVal.smtpEnableExpn = mailman.settings.smtpEnableExpn;
            returnVal.smtpNoAuthLogin = mailman.settings.smtpNoAuthLogin;
            returnVal.smtpEnableVrfy = mailman.settings.smtpEnableVrfy;


            //IMAP Settings
            returnVal.spoolPath = mailman.settings.spoolPath;
            returnVal.imapIdle = mailman.settings.imapIdle;
            returnVal.imapConnections = mailman.settings.imapConnections;
            returnVal.imapIdleConnections = mailman.settings.imapIdleConnections;
            // The general log level is read from the store's capitalised LogLevel member, while
            // the per-protocol levels that follow use lower-case names.
            returnVal.logLevel = mailman.settings.LogLevel;
            returnVal.smtpLogLevel = mailman.settings.smtpLogLevel;
            returnVal.imapLogLevel = mailman.settings.imapLogLevel;
            returnVal.popLogLevel = mailman.settings.popLogLevel;
            returnVal.disableOriginatingIP = mailman.settings.disableOriginatingIP;
            returnVal.popRetrievalLogLevel = mailman.settings.popRetrievalLogLevel;
            returnVal.deliveryLogLevel = mailman.settings.deliveryLogLevel;
            returnVal.eventsLogLevel = mailman.settings.eventsLogLevel;
            returnVal.syncMLLogLevel = mailman.settings.syncMLLogLevel;
            returnVal.messageIDLogLevel = mailman.settings.messageIDLogLevel;
            returnVal.spamCheckTimeout = mailman.settings.spamCheckTimeout;

            returnVal.postMasterMailbox = mailman.settings.postMasterMailbox;

            //WebMail Settings
            returnVal.rowsPerPage = mailman.settings.rowsPerPage;
            returnVal.mailboxCacheTimeout = mailman.settings.mailboxCacheTimeout;
            returnVal.messageCacheTimeout = mailman.settings.messageCacheTimeout;
            returnVal.defaultSkin = mailman.settings.defaultSkin;
            returnVal.allowSkinSettingForDomains = mailman.settings.allowSkinSettingForDomains;

            //antivirus settings
            returnVal.virusAction = GetVirusActionOption(mailman.settings.virusAction);
            // The virus action and scanner are passed through GetVirusActionOption and
            // GetVirusScannerType rather than assigned directly. The quarantine directory and
            // command settings after them are plain copies.
            returnVal.virusScanner = GetVirusScannerType(mailman.settings.virusScanner);
            returnVal.virusQuarentineDirectory = mailman.settings.virusQuarentineDirectory;
            returnVal.virusCommandPath = mailman.settings.virusCommandPath;
            returnVal.virusCommandEnabled = mailman.settings.virusCommandEnabled;

            //executable settings
            returnVal.runExecutableOnSpoolMessages = mailman.settings.runExecutableOnSpoolMessages;
            // The spool executable's command line, timeout and visibility are reported regardless
            // of whether runExecutableOnSpoolMessages is on.
            returnVal.spoolExecutableCmdLine = mailman.settings.spoolExecutableCmdLine;
            returnVal.spoolExecutableTimeOut = mailman.settings.spoolExecutableTimeOut;
            returnVal.spoolExecutableVisible = mailman.settings.spoolExecutableVisible;


            //Log Cleaning Settings
            returnVal.logCleaningInterval = mailman.settings.logCleaningInterval;
            returnVal.logCleaningEnabled = mailman.settings.logCleaningEnabled;

            ///Sync Service Enabled
            returnVal.syncMLServiceEnabled = mailman.settings.syncMLServiceEnabled;
            returnVal.sideBarHelpEnabled = mailman.settings.sideBarHelpEnabled;

            returnVal.enableAsSmarthost = mailman.settings.enableAsSmarthost;

            returnVal.smtpAuthBypassRelay = mailman.settings.smtpAuthBypassRelay;
            // The SMTP auth enforcement flag and the relay bypass flag are reported separately;
            // this method does not reconcile them.
            returnVal.EnforceSMTPAuth = mailman.settings.EnforceSMTPAuth;
            returnVal.fallbackToPrimary = mailman.settings.fallbackToPrimary;
            // The store keeps a bypass flag and the result exposes an enable flag, so the value is
            // negated: bypassDnsCache true gives enableDnsCache false, and false gives true.
            // Turning enableDnsCache back into the store value requires the opposite negation.
            returnVal.enableDnsCache = !mailman.settings.bypassDnsCache;
            returnVal.allowSystemResponsesToCatchallMessages = mailman.settings.allowSystemResponsesToCatchallMessages;

            // The archive path and the two archive flags are copied independently, so the flags
            // are reported as stored whatever the path holds.
            returnVal.archivePath = mailman.settings.archivePath;
            returnVal.archiveAllOutgoingMessages = mailman.settings.archiveAllOutgoingMessages;
            returnVal.archiveAllIncomingMessages = mailman.settings.archiveAllIncomingMessages;

            returnVal.SubPort = mailman.settings.SubPort;
            returnVal.SubPortIP = mailman.settings.SubPortIP;

            returnVal.showNewFeatures3_5 = mailman.settings.showNewFeatures3_5;
            returnVal.welcomeWizardProgress = mailman.settings.welcomeWizardProgress;
            returnVal.SubEnabled = mailman.settings.SubEnabled;
            returnVal.spoolSubSpools = mailman.settings.spoolSubSpools;
            // Besides filling the result, this writes the stored sub-spool value into the static
            // SpoolManager.SubSpools. Each call that gets this far therefore also refreshes that
            // shared static from the current settings, and removing the line would stop this
            // getter from doing so.
            EvbeDex.ZallaLio.MailStore.SpoolManager.SubSpools = mailman.settings.spoolSubSpools;

            // Each auto-delete flag has a month count that is copied separately below; neither
            // value is checked against the other.
            returnVal.statCleanerAutoDeleteServerStats = mailman.settings.statCleanerAutoDeleteServerStats;
            returnVal.statCleanerAutoDeleteDomainStats = mailman.settings.statCleanerAutoDeleteDomainStats;
            returnVal.statCleanerAutoDeleteUserStats = mailman.settings.statCleanerAutoDeleteUserStats;
            returnVal.statCleanerAutoDeleteServerStatsMonths = mailman.settings.statCleanerAutoDeleteServerStatsMonths;
            returnVal.statCleanerAutoDeleteDomainStatsMonths = mailman.settings.statCleanerAutoDeleteDomainStatsMonths;
            returnVal.statCleanerAutoDeleteUserStatsMonths = mailman.settings.statCleanerAutoDeleteUserStatsMonths;

            returnVal.defaultRestrictedEvents = mailman.settings.defaultRestrictedEvents;
            returnVal.defaultSharedCal = mailman.settings.defaultSharedCal;
            returnVal.defaultSharedContact = mailman.settings.defaultSharedContact;
            returnVal.defaultSharedFolder = mailman.settings.defaultSharedFolder;
            returnVal.defaultSharedGAL = mailman.settings.defaultSharedGAL;
            returnVal.defaultSharedTasks = mailman.settings.defaultSharedTasks;
            returnVal.defaultSharedNotes = mailman.settings.defaultSharedNotes;

            // LDAP port, log level and timeouts are copied without any range check.
            returnVal.LDAP_Port = mailman.settings.LDAP_Port;
            returnVal.LDAP_LogLevel = mailman.settings.LDAP_LogLevel;
            returnVal.LDAP_CommandIdleTimeout = mailman.settings.LDAP_CommandIdleTimeout;
            returnVal.LDAP_SessionIdleTimeout = mailman.settings.LDAP_SessionIdleTimeout;
            returnVal.LDAP_DisallowOptOut = mailman.settings.LDAP_DisallowOptOut;

            // Event groups and alert profiles are assigned as they are, with no conversion into
            // other types.
            returnVal.eventGroups = mailman.settings.eventGroups;
            returnVal.alertProfiles = mailman.settings.alertProfiles;

            #region Enums
            // Each store relay option maps to the result option of the same name. There is no
            // default branch, so a stored value outside the four listed leaves
            // returnVal.relayOption at the value the constructor set.
            switch (mailman.settings.relayOption)
            {
                case MailStore.RelayOption.SendDirectly: returnVal.relayOption = RelayOptionType.SendDirectly; break;
                case MailStore.RelayOption.UseGateway: returnVal.relayOption = RelayOptionType.UseGateway; break;
                case MailStore.RelayOption.UseGatewayIP: returnVal.relayOption = RelayOptionType.UseGatewayIP; break;
                case MailStore.RelayOption.UseGatewayWhenAvailable: returnVal.relayOption = RelayOptionType.UseGatewayWhenAvailable; break;
            }

            // The forward and relay spam options share the RelayForwardSpamType mapping. As with
            // the relay switch, an unlisted stored value leaves the result field unassigned here.
            switch (mailman.settings.spamForwardOption)
            {
                case MailStore.RelayForwardSpamType.OverrideUser: returnVal.spamForwardOption = RelayForwardSpamType.OverrideUser; break;
                case MailStore.RelayForwardSpamType.ForwardNoSpam: returnVal.spamForwardOption = RelayForwardSpamType.ForwardNoSpam; break;
                case MailStore.RelayForwardSpamType.ForwardAllMail: returnVal.spamForwardOption = RelayForwardSpamType.ForwardAllMail; break;
                case MailStore.RelayForwardSpamType.ForwardSpamOnly: returnVal.spamForwardOption = RelayForwardSpamType.ForwardSpamOnly; break;
            }

            // This is the same four-way mapping as for spamForwardOption, applied to
            // spamRelayOption, so the two switches have to be kept in step when either enum
            // changes.
            switch (mailman.settings.spamRelayOption)
            {
                case MailStore.RelayForwardSpamType.OverrideUser: returnVal.spamRelayOption = RelayForwardSpamType.OverrideUser; break;
                case MailStore.RelayForwardSpamType.ForwardNoSpam: returnVal.spamRelayOption = RelayForwardSpamType.ForwardNoSpam; break;
                case MailStore.RelayForwardSpamType.ForwardAllMail: returnVal.spamRelayOption = RelayForwardSpamType.ForwardAllMail; break;
                case MailStore.RelayForwardSpamType.ForwardSpamOnly: returnVal.spamRelayOption = RelayForwardSpamType.ForwardSpamOnly; break;
            }

            // Only OverrideUser and NoSpam are mapped for catch-all restrictions; any other stored
            // level leaves caRestrictionLevel as constructed.
            switch (mailman.settings.caRestrictionLevel)
            {
                case MailStore.CatchAllRestrictionLevel.OverrideUser: returnVal.caRestrictionLevel = CatchAllRestrictionLevel.OverrideUser; break;
                case MailStore.CatchAllRestrictionLevel.NoSpam: returnVal.caRestrictionLevel = CatchAllRestrictionLevel.NoSpam; break;
            }

            // The auto-response switch and the content-filter bounce switch each map four named
            // levels one to one, with no default branch.
            switch (mailman.settings.arRestrictionLevel)
            {
                case MailStore.AutoResponseRestrictionLevel.OverrideUser: returnVal.arRestrictionLevel = AutoResponseRestrictionLevel.OverrideUser; break;
                case MailStore.AutoResponseRestrictionLevel.NoSpam: returnVal.arRestrictionLevel = AutoResponseRestrictionLevel.NoSpam; break;
                case MailStore.AutoResponseRestrictionLevel.NoWarnings: returnVal.arRestrictionLevel = AutoResponseRestrictionLevel.NoWarnings; break;
                case MailStore.AutoResponseRestrictionLevel.ConfirmedAddress: returnVal.arRestrictionLevel = AutoResponseRestrictionLevel.ConfirmedAddress; break;
            }

            switch (mailman.settings.cfBounceRestrictionLevel)
            {
                case MailStore.ContentFilterBounceRestrictionLevel.OverrideUser: returnVal.cfBounceRestrictionLevel = ContentFilterBounceRestrictionLevel.OverrideUser; break;
                case MailStore.ContentFilterBounceRestrictionLevel.NoSpam: returnVal.cfBounceRestrictionLevel = ContentFilterBounceRestrictionLevel.NoSpam; break;
                case MailStore.ContentFilterBounceRestrictionLevel.NoWarnings: returnVal.cfBounceRestrictionLevel = ContentFilterBounceRestrictionLevel.NoWarnings; break;
                case MailStore.ContentFilterBounceRestrictionLevel.ConfirmedAddress: returnVal.cfBounceRestrictionLevel = ContentFilterBounceRestrictionLevel.ConfirmedAddress; break;
            }

            // Unlike the switches above, this one has a default branch, so any stored
            // double-bounce option other than Drop or Rename is reported as Drop rather than left
            // unset.
            switch (mailman.settings.doubleBounceOption)
            {
                case MailStore.DoubleBounceOption.Drop: returnVal.doubleBounceOption = DoubleBounceOptionType.Drop; break;
                case MailStore.DoubleBounceOption.Rename: returnVal.doubleBounceOption = DoubleBounceOptionType.Rename; break;
                default: returnVal.doubleBounceOption = DoubleBounceOptionType.Drop; break;
            }
            #endregion

            //Domain Defaults
            returnVal.defaultBypassForwardBlackList = mailman.settings.defaultBypassForwardBlackList;
            returnVal.defaultBypassGreyListing = mailman.settings.defaultBypassGreyListing;
            returnVal.defaultSmtpAuthenticationRequired = mailman.settings.defaultSmtpAuthenticationRequired;
            returnVal.defaultAllowUnlimitedAutoResponders = mailman.settings.defaultAllowUnlimitedAutoResponders;
            returnVal.defaultImapPort = mailman.settings.defaultImapPort;
            returnVal.defaultSmtpPort = mailman.settings.defaultSmtpPort;
            // The alternate SMTP port is copied whether or not defaultAltSmtpPortEnabled is set.
            returnVal.defaultAltSmtpPortEnabled = mailman.settings.defaultAltSmtpPortEnabled;
            returnVal.defaultAltSmtpPort = mailman.settings.defaultAltSmtpPort;
            returnVal.defaultPopPort = mailman.settings.defaultPopPort;
            returnVal.defaultMaxRecipients = mailman.settings.defaultMaxRecipients;
            returnVal.defaultMaxMessageSize = mailman.settings.defaultMaxMessageSize;
            returnVal.defaultMaxMailboxSize = mailman.settings.defaultMaxMailboxSize;
            // The result's defaultMaxDomainUsers is read from the store's defaultMaxUsers; the
            // names differ but the value is unchanged.
            returnVal.defaultMaxDomainUsers = mailman.settings.defaultMaxUsers;
            returnVal.defaultMaxDomainSize = mailman.settings.defaultMaxDomainSize;
            returnVal.defaultMaxDomainAliases = mailman.settings.defaultMaxDomainAliases;
            returnVal.defaultMaxAliases = mailman.settings.defaultMaxAliases;
            returnVal.defaultMaxLists = mailman.settings.defaultMaxLists;
            returnVal.defaultEnablePopRetrieval = mailman.settings.defaultEnablePopRetrieval;
            returnVal.defaultMaxPopRetrievalAccounts = mailman.settings.defaultMaxPopRetrievalAccounts;
            returnVal.defaultMaxMessagesPerHourEnabled = mailman.settings.defaultMaxMessagesPerHourEnabled;
            returnVal.defaultMaxMessagesPerHour = mailman.settings.defaultMaxMessagesPerHour;
            returnVal.defaultMaxSmtpOutBandwidthPerHourEnabled = mailman.settings.defaultMaxSmtpOutBandwidthPerHourEnabled;
            returnVal.defaultMaxSmtpOutBandwidthPerHour = mailman.settings.defaultMaxSmtpOutBandwidthPerHour;
            returnVal.defaultMaxBouncesReceivedPerHour = mailman.settings.defaultMaxBouncesReceivedPerHour;
            returnVal.defaultMaxBouncesReceivedPerHourEnabled = mailman.settings.defaultMaxBouncesReceivedPerHourEnabled;
            // The default catch-all and spam options are converted through GetCaRemotingLevel and
            // GetSpamForwardOption instead of inline switches like those above, and the forward
            // and relay defaults share the same converter.
            returnVal.defaultCaRestrictionLevel = GetCaRemotingLevel(mailman.settings.defaultCaRestrictionLevel);
            returnVal.defaultSpamForwardOption = GetSpamForwardOption(mailman.settings.defaultSpamForwardOption);
            returnVal.defaultSpamRelayOption = GetSpamForwardOption(mailman.settings.defaultSpamRelayOption);
            // Each message-priority default is a value and Enabled pair copied independently, so a
            // disabled priority still reports its stored value. The size threshold has three
            // parts: the threshold, its Enabled flag and the priority to use.
            returnVal.defaultMessagePriority = mailman.settings.defaultMessagePriority;
            returnVal.defaultMessagePriorityEnabled = mailman.settings.defaultMessagePriorityEnabled;
            returnVal.defaultMessagePriority_AutoResponderPriority = mailman.settings.defaultMessagePriority_AutoResponderPriority;
            returnVal.defaultMessagePriority_AutoResponderPriorityEnabled = mailman.settings.defaultMessagePriority_AutoResponderPriorityEnabled;
            returnVal.defaultMessagePriority_BouncePriority = mailman.settings.defaultMessagePriority_BouncePriority;
            returnVal.defaultMessagePriority_BouncePriorityEnabled = mailman.settings.defaultMessagePriority_BouncePriorityEnabled;
            returnVal.defaultMessagePriority_EmailReportPriority = mailman.settings.defaultMessagePriority_EmailReportPriority;
            returnVal.defaultMessagePriority_EmailReportPriorityEnabled = mailman.settings.defaultMessagePriority_EmailReportPriorityEnabled;
            returnVal.defaultMessagePriority_EventEmailPriority = mailman.settings.defaultMessagePriority_EventEmailPriority;
            returnVal.defaultMessagePriority_EventEmailPriorityEnabled = mailman.settings.defaultMessagePriority_EventEmailPriorityEnabled;
            returnVal.defaultMessagePriority_FirstRetryPriority = mailman.settings.defaultMessagePriority_FirstRetryPriority;
            returnVal.defaultMessagePriority_FirstRetryPriorityEnabled = mailman.settings.defaultMessagePriority_FirstRetryPriorityEnabled;
            returnVal.defaultMessagePriority_MailingListPriority = mailman.settings.defaultMessagePriority_MailingListPriority;
            returnVal.defaultMessagePriority_MailingListPriorityEnabled = mailman.settings.defaultMessagePriority_MailingListPriorityEnabled;
            returnVal.defaultMessagePriority_SecondRetryPriority = mailman.settings.defaultMessagePriority_SecondRetryPriority;
            returnVal.defaultMessagePriority_SecondRetryPriorityEnabled = mailman.settings.defaultMessagePriority_SecondRetryPriorityEnabled;
            returnVal.defaultMessagePriority_SizeThreshold = mailman.settings.defaultMessagePriority_SizeThreshold;
            returnVal.defaultMessagePriority_SizeThresholdEnabled = mailman.settings.defaultMessagePriority_SizeThresholdEnabled;
            returnVal.defaultMessagePriority_SizeThresholdPriority = mailman.settings.defaultMessagePriority_SizeThresholdPriority;

            //User Defaults
            returnVal.defaultBlockImages = mailman.settings.defaultBlockImages;
            // The time zone default is copied as a raw index with no bounds check.
            returnVal.defaultTimeZoneIndex = mailman.settings.defaultTimeZoneIndex;
            returnVal.defaultMailboxSize = mailman.settings.defaultMailboxSize;
            returnVal.defaultWindowsDomainName = mailman.settings.defaultWindowsDomainName;
            returnVal.defaultLockPassword = mailman.settings.defaultLockPassword;
            returnVal.defaultHideFromLdap = mailman.settings.defaultHideFromLdap;

            returnVal.defaultForwardingAddress = mailman.settings.defaultForwardingAddress;
            returnVal.defaultDeleteMailOnForward = mailman.settings.defaultDeleteMailOnForward;
            returnVal.defaultPreviewAutoPreview = mailman.settings.defaultPreviewAutoPreview;
            returnVal.defaultPreviewUsePreview = mailman.settings.defaultPreviewUsePreview;
            returnVal.defaultPreviewOnRight = mailman.settings.defaultPreviewOnRight;
            returnVal.defaultAutoPopupReminders = mailman.settings.defaultAutoPopupReminders;
            returnVal.defaultDisableReminders = mailman.settings.defaultDisableReminders;
            returnVal.defaultEnableSounds = mailman.settings.defaultEnableSounds;
            returnVal.defaultSyncPanels = mailman.settings.defaultSyncPanels;
            returnVal.defaultPlusAddressingEnable = mailman.settings.defaultPlusAddressingEnable;
            // The plus-addressing folder is copied even when defaultPlusAddressingEnable is false.
            returnVal.defaultPlusAddressingFolder = mailman.settings.defaultPlusAddressingFolder;

            returnVal.defaultMessageRefreshRateInSeconds = mailman.settings.defaultMessageRefreshRateInSeconds;
            returnVal.defaultSortBy = mailman.settings.defaultSortBy;
            returnVal.defaultSortDescending = mailman.settings.defaultSortDescending;
            returnVal.defaultMessagesPerPage = mailman.settings.defaultMessagesPerPage;
            returnVal.defaultUpcomingEventsDuration = mailman.settings.defaultUpcomingEventsDuration;
            returnVal.defaultViewMessagesAs = mailman.settings.defaultViewMessagesAs;
            // The default delete option is converted through GetDelOptRemotingLevel, while the
            // view, sort and startup defaults around it are plain copies.
            returnVal.defaultDeleteOption = GetDelOptRemotingLevel(mailman.settings.defaultDeleteOption);
            returnVal.defaultStartupPage = mailman.settings.defaultStartupPage;
            returnVal.defaultOpenMessageInWindow = mailman.settings.defaultOpenMessageInWindow;
            returnVal.defaultPopupCalendars = mailman.settings.defaultPopupCalendars;
            returnVal.defaultPopupContacts = mailman.settings.defaultPopupContacts;
            returnVal.defaultPopupNotes = mailman.settings.defaultPopupNotes;
            returnVal.defaultPopupTasks = mailman.settings.defaultPopupTasks;
            returnVal.defaultScrollMenu = mailman.settings.defaultScrollMenu;
            returnVal.defaultDictionaryLanguage = mailman.settings.defaultDictionaryLanguage;

            returnVal.defaultComposeMethod = mailman.settings.defaultComposeMethod;
            returnVal.defaultTextEncoding = mailman.settings.defaultTextEncoding;
            returnVal.defaultForwardAs = mailman.settings.defaultForwardAs;
            returnVal.defaultAutoSaveDraftTime = mailman.settings.defaultAutoSaveDraftTime;
            returnVal.defaultHeaderDisplay = mailman.settings.defaultHeaderDisplay;
            returnVal.defaultComposeFont = mailman.settings.defaultComposeFont;
            returnVal.defaultComposeFontSize = mailman.settings.defaultComposeFontSize;
            returnVal.defaultReplyMessageIndicator = mailman.settings.defaultReplyMessageIndicator;
            returnVal.defaultEmbedReplies = mailman.settings.defaultEmbedReplies;
            returnVal.defaultPopupNewMessage = mailman.settings.defaultPopupNewMessage;
            returnVal.defaultCloseMessage = mailman.settings.defaultCloseMessage;
            returnVal.defaultSaveCopyAsSent = mailman.settings.defaultSaveCopyAsSent;

            returnVal.defaultRequestReceipts = mailman.settings.defaultRequestReceipts;
            returnVal.defaultEnableDomainKeySigning = mailman.settings.defaultEnableDomainKeySigning;
            returnVal.defaultDisableGreylisting = mailman.settings.defaultDisableGreylisting;
            returnVal.defaultUserEnablePopRetrieval = mailman.settings.defaultUserEnablePopRetrieval;
            // GetDfltAuthRemotingLevel, defined below, turns every store value other than SmtpAuth
            // into POPBeforeSMTPRestricted.
            returnVal.defaultAuthType = GetDfltAuthRemotingLevel(mailman.settings.defaultAuthType);

            // Each spam check is an enabled flag plus a weight, and both are copied as stored
            // without range checks.
            returnVal.spamCheckReverseDnsEnabled = mailman.settings.spamCheckReverseDnsEnabled;
            returnVal.spamCheckReverseDnsWeight = mailman.settings.spamCheckReverseDnsWeight;
            returnVal.spamCheckBayesianFilteringEnabled = mailman.settings.spamCheckBayesianFilteringEnabled;
            returnVal.spamCheckBayesianFilteringWeight = mailman.settings.spamCheckBayesianFilteringWeight;

            // SPF and DomainKeys settings are converted as whole objects through GetSPFSettings
            // and GetDKSettings, while the DomainKeys size limits below are plain copies.
            returnVal.spfSettings = GetSPFSettings(mailman.settings.spfSettings);
            returnVal.dkSettings = GetDKSettings(mailman.settings.dkSettings);

            returnVal.dkMaxMessageSign = mailman.settings.dkMaxMessageSign;
            returnVal.dkMaxMessageVerify = mailman.settings.dkMaxMessageVerify;
            returnVal.dkMaxKeySize = mailman.settings.dkMaxKeySize;


            returnVal.spamCheckAllowDomainOverride = mailman.settings.spamCheckAllowDomainOverride;
            returnVal.spamCheckAllowUserOverride = mailman.settings.spamCheckAllowUserOverride;
            // The low, medium and high weights are copied as stored; nothing here checks that they
            // rise from low to high.
            returnVal.spamLevelLowWeight = mailman.settings.spamLevelLowWeight;
            returnVal.spamLevelMedWeight = mailman.settings.spamLevelMedWeight;
            returnVal.spamLevelHighWeight = mailman.settings.spamLevelHighWeight;
            // Each spam-level action is rebuilt as a ContentFilterAction2 from the action type's
            // ToString result and its argument, so the caller receives the enum member name as
            // text rather than the enum itself. A stored value with no named member would give its
            // number as text. The three levels follow the same pattern.
            returnVal.spamLevelLowAction = new ContentFilterAction2(mailman.settings.spamLevelLowAction.type.ToString(), mailman.settings.spamLevelLowAction.argument);
            returnVal.spamLevelMedAction = new ContentFilterAction2(mailman.settings.spamLevelMedAction.type.ToString(), mailman.settings.spamLevelMedAction.argument);
            returnVal.spamLevelHighAction = new ContentFilterAction2(mailman.settings.spamLevelHighAction.type.ToString(), mailman.settings.spamLevelHighAction.argument);
            returnVal.spamMaxMBForBayesianStats = mailman.settings.spamMaxMBForBayesianStats;
            returnVal.spamProcessBayesianStatsThreshold = mailman.settings.spamProcessBayesianStatsThreshold;

            returnVal.autoCleanAllowDomainOverride = mailman.settings.autoCleanAllowDomainOverride;
            returnVal.autoCleanAllowInbox = mailman.settings.autoCleanAllowInbox;

            // An untyped ArrayList collects the converted auto-clean rules and is turned into a
            // typed array at the end; an empty store list yields a zero-length array, not null.
            ArrayList tempList = new ArrayList();
            foreach (MailStore.AutoCleanSetting setting in mailman.settings.autoCleanGlobalSettings)
            {
                // A Size rule with a threshold of 500 and a goal of 400 goes to the five-argument
                // constructor with those two MB figures. A rule of any other type goes to the
                // four-argument one with only ThresholdDays, so each kind carries just its own
                // limits.
                if (setting.Type == MailStore.AutoCleanType.Size)
                    tempList.Add(new AutoCleanSetting(setting.Guid, setting.FolderName, setting.Enabled, setting.ProcessThresholdMB, setting.ProcessGoalMB));
                else
                    tempList.Add(new AutoCleanSetting(setting.Guid, setting.FolderName, setting.Enabled, setting.ThresholdDays));
            }
            // ArrayList.ToArray(Type) returns a plain Array, so the cast to AutoCleanSetting[] is
            // needed. It works because both branches above add only AutoCleanSetting instances.
            returnVal.autoCleanGlobalSettings = (AutoCleanSetting[])tempList.ToArray(typeof(AutoCleanSetting));

            returnVal.defaultShowCalendar = mailman.settings.defaultShowCalendar;
            returnVal.defaultShowContacts = mailman.settings.defaultShowContacts;
            returnVal.defaultShowNotes = mailman.settings.defaultShowNotes;
            returnVal.defaultSyncML = mailman.settings.defaultSyncML;
            returnVal.defaultShowTasks = mailman.settings.defaultShowTasks;

            returnVal.defaultShowSpamMenu = mailman.settings.defaultShowSpamMenu;
            returnVal.defaultShowContentFilteringMenu = mailman.settings.defaultShowContentFilteringMenu;
            returnVal.defaultShowUserReports = mailman.settings.defaultShowUserReports;
            returnVal.defaultShowDomainReports = mailman.settings.defaultShowDomainReports;
            returnVal.defaultShowDomainAliasMenu = mailman.settings.defaultShowDomainAliasMenu;
            returnVal.defaultShowListMenu = mailman.settings.defaultShowListMenu;

            returnVal.defaultEnableEmailReports = mailman.settings.defaultEnableEmailReports;
            returnVal.defaultEnableDomainKeys = mailman.settings.defaultEnableDomainKeys;

            // The SMTP auth bypass list is converted with ConvertToRemote rather than assigned.
            returnVal.smtpAuthBypassList = ConvertToRemote(mailman.settings.smtpAuthBypassList);

            // The binding list and the default binding are assigned directly, whereas the binding
            // option two lines down is converted by name.
            returnVal.OutboundDeliveryBindings = mailman.settings.OutboundDeliveryBindings;
            returnVal.DefaultOutboundDeliveryBinding = mailman.settings.DefaultOutboundDeliveryBinding;
            // The store enum is turned into its name and parsed into OutboundDeliveryBindingOption
            // with case ignored, so the two enums are matched by member name, not by number. A
            // store member whose name has no counterpart makes Enum.Parse throw ArgumentException,
            // and the whole call then fails with no settings returned.
            returnVal.outboundDeliveryBinding = (OutboundDeliveryBindingOption)Enum.Parse(typeof(OutboundDeliveryBindingOption), mailman.settings.outboundDeliveryBinding.ToString(), true);

            //Greylisting
            returnVal.greyList_UserOverrideEnabled = mailman.settings.greyList_UserOverrideEnabled;
            // Greylisting timings are copied without unit conversion: the block period and
            // passed-message expiry are minute counts and the record expiry is a day count.
            returnVal.greyList_Smarthost = mailman.settings.greyList_Smarthost;
            returnVal.greyList_Enabled = mailman.settings.greyList_Enabled;
            returnVal.greyList_BlockPeriodInMinutes = mailman.settings.greyList_BlockPeriodInMinutes;
            returnVal.greyList_PassedMessageExpirationInMinutes = mailman.settings.greyList_PassedMessageExpirationInMinutes;
            returnVal.greyList_RecordExpirationInDays = mailman.settings.greyList_RecordExpirationInDays;

            // The object is returned only after every step above has succeeded; an exception in
            // any conversion means the caller gets no partly filled result.
            return returnVal;
        }

        /// <summary>
        /// Maps the store's authentication type onto the AuthenticationType used for the default
        /// auth setting. SmtpAuth becomes SMTPAuthentication, and PopBeforeSmtp or any value not
        /// listed becomes POPBeforeSMTPRestricted.
        /// </summary>
        private AuthenticationType GetDfltAuthRemotingLevel(MailStore.AuthenticationType authenticationType)
        {
            // Every branch of the switch below overwrites this initial value, so it would only
            // take effect if a branch stopped assigning.
            AuthenticationType returnValue = AuthenticationType.POPBeforeSMTPRestricted;

            switch (authenticationType)
            {
                case MailStore.AuthenticationType.SmtpAuth:
                    returnValue = AuthenticationType.SMTPAuthentication;
                    break;
                case MailStore.AuthenticationType.PopBeforeSmtp:
                    returnValue = AuthenticationType.POPBeforeSMTPRestricted;
                    break;
                // The default branch makes unexpected store values fall back to
                // POPBeforeSMTPRestricted, so this helper returns a value for any input instead of
                // throwing.
                default:
                    returnValue = AuthenticationType.POPBeforeSMTPRestricted;
                    break;
            }

            return returnValue;
        }

        #endregion
    }
}
