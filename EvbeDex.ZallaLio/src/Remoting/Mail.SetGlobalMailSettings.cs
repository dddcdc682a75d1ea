/*
 * Applies an administrator-submitted GlobalMailSettingsData to the running server by copying its
 * values into mailman.settings, converting remoting-side types into their MailStore counterparts,
 * saving, and then pushing selected values into components reached through static members. The
 * steps run in a fixed order: session check, a MailServerSettingsUpdated event whose failures are
 * ignored, a snapshot of the subaddressing port values, the field-by-field copy with list rebuilds
 * and enum switches, Save, and finally updates to Mailbox, MailServer log levels, GreyListManager,
 * resolved DNS and the subaddressing SMTP endpoint. The settings object on mailman is the shared
 * state these steps write and read. An exception thrown during the copy, for example from
 * IPAddress.Parse or Enum.Parse, leaves the earlier assignments in memory and skips Save and
 * everything after it, while failures in the event, DNS and sub port steps are swallowed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Management;
using System.Net;
using EvbeDex.Events;
using EvbeDex.ZallaLio.MailStore;
using System.Security.Cryptography.X509Certificates;

namespace EvbeDex.ZallaLio.Remoting
{
    /// <summary>
    /// Class Mail
    /// </summary>
    public partial class Mail : MarshalByRefObject, IMail
    {
        /// <summary>
        /// Sets the global mail settings.
        /// </summary>
        /// <param name="sessionStr">The session STR.</param>
        /// <param name="globalSettings">The global settings.</param>
        /// <exception cref="EvbeDex.ZallaLio.Remoting.SessionTimeOutException"></exception>
        public void SetGlobalMailSettings(string sessionStr, GlobalMailSettingsData globalSettings)
        {
            // The session is checked before anything else, so an invalid session throws
            // SessionTimeOutException with no event fired and no setting touched.
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new EvbeDex.ZallaLio.Remoting.SessionTimeOutException();

            // The update event is raised before any value is copied, and the empty catch means a
            // failure while building or firing it never stops the settings from being applied.
            try
            {
                List<EventArgument> arguments = new List<EventArgument>();
                // The only argument is mailman.HostName, read here before the incoming hostName is
                // assigned further down.
                arguments.Add(new EventArgumentString("servername", mailman.HostName));
                mailman.eventManager.FireEvent(EventType.MailServerSettingsUpdated, arguments);
            }
            catch { }

            // options that require a service restart
            string oldSubPortIP = mailman.settings.SubPortIP;
            // These three values are captured before the copy overwrites SubPortIP, SubPort and
            // SubEnabled; the sub port region at the end compares them with the new values to
            // decide whether the SMTP endpoint must be opened again.
            int oldSubPort = mailman.settings.SubPort;
            bool oldSubEnabled = mailman.settings.SubEnabled;

            // update mailman settings (general)
            mailman.settings.rootMailPath = globalSettings.rootMailPath;
            // The raw DNS strings are stored here; the same values are handed to ResolvedDns1 and
            // ResolvedDns2 near the end, inside their own try block.
            mailman.settings.dns1 = globalSettings.dns1;
            mailman.settings.dns2 = globalSettings.dns2;
            mailman.settings.imapCommandIdleTimeoutInMinutes = globalSettings.imapCommandIdleTimeoutInMinutes;
            mailman.settings.imapMaxBadCommands = globalSettings.imapMaxBadCommands;
            mailman.settings.imapHelloMessage = globalSettings.imapHelloMessage;
            mailman.settings.logPath = globalSettings.logPath;
            mailman.settings.hostName = globalSettings.hostName;
            mailman.settings.maxPopThreads = globalSettings.maxPopThreads;
            mailman.settings.maxPopRetrievalThreads = globalSettings.maxPopRetrievalThreads;
            mailman.settings.ipHostnameMaps = globalSettings.ipHostnameMaps;

            // update ssl settings
            mailman.settings.sslSettings.Clear();
            // Because the stored SSL list is cleared first, the submitted list replaces it
            // completely; an empty submission leaves no SSL settings. Each incoming entry is
            // rebuilt as a MailStore.SSLSetting with its guid, IP, the three port numbers, type
            // and certificate passed positionally.
            foreach (SSLSetting setting in globalSettings.sslSettings.settings)
            {
                mailman.settings.sslSettings.Add(new MailStore.SSLSetting(setting.guid, setting.IP, setting.SMTP, setting.POP, setting.IMAP, setting.Type, setting.Certificate));
            }
            // This second loop walks the rebuilt stored list, not the incoming one, so the
            // endpoints registered match what was just stored.
            foreach (MailStore.SSLSetting setting in mailman.settings.sslSettings.settings)
            {
                // A port greater than zero turns that protocol on for the entry's IP; zero or a
                // negative value skips it. For an entry with SMTP 465, POP 0 and IMAP 993, only an
                // SMTP endpoint on 465 and an IMAP endpoint on 993 are added.
                if(setting.SMTP > 0)
                    MailServer.AddSmtpEndPoint(new IPEndPoint(IPAddress.Parse(setting.IP), setting.SMTP), setting);
                if(setting.POP > 0)
                    MailServer.AddPopEndPoint(new IPEndPoint(IPAddress.Parse(setting.IP), setting.POP), setting);
                if(setting.IMAP > 0)
                    MailServer.AddImapEndPoint(new IPEndPoint(IPAddress.Parse(setting.IP), setting.IMAP), setting);
            }
            
            // update gateway IPs
            mailman.settings.gatewayIPs = new System.Collections.Generic.List<MailStore.GatewayIP>();
            // The gateway list is replaced by a new list object rather than cleared in place, and
            // SkipIPs is set to null each time that happens.
            mailman.settings.SkipIPs = null;
            // One variable is reused, but each pass assigns it a freshly constructed GatewayIP, so
            // every list entry is a separate object.
            MailStore.GatewayIP ip;
            // Only UID, Description and IP are carried over from each submitted gateway; an empty
            // submission yields an empty, non-null list.
            foreach (GatewayIP currentIP in globalSettings.gatewayIPs)
            {
                ip = new MailStore.GatewayIP();
                ip.UID = currentIP.UID;
                ip.Description = currentIP.Description;
                ip.IP = currentIP.IP;
                
                mailman.settings.gatewayIPs.Add(ip);
            }

            // update mailman settings (general)
            mailman.settings.maxRelayThreads = globalSettings.maxRelayThreads;
            mailman.settings.maxSpamThreads = globalSettings.maxSpamThreads;
            mailman.settings.imapIdle = globalSettings.imapIdle;
            mailman.settings.imapConnections = globalSettings.imapConnections;
            mailman.settings.imapIdleConnections = globalSettings.imapIdleConnections;
            mailman.settings.maxSmtpThreads = globalSettings.maxSmtpThreads;
            mailman.settings.maxMessageSizeInMB = globalSettings.maxMessageSizeInMB;
            mailman.settings.popCommandIdleTimeoutInMinutes = globalSettings.popCommandIdleTimeoutInMinutes;
            mailman.settings.popMaxBadCommands = globalSettings.popMaxBadCommands;
            mailman.settings.popHelloMessage = globalSettings.popHelloMessage;
            mailman.settings.popRetrievalDownloadPath = globalSettings.popRetrievalDownloadPath;
            // A zero interval is stored as 1, so 0 becomes 1 while 5 stays 5; negative values are
            // passed through unchanged.
            mailman.settings.popRetrievalInterval = globalSettings.popRetrievalInterval == 0 ? 1 : globalSettings.popRetrievalInterval;
            mailman.settings.relay = globalSettings.relay;
            mailman.settings.relayGateway = globalSettings.relayGateway;
            mailman.settings.relayInterval = globalSettings.relayInterval;
            // The incoming attemptsBeforeDNSBounce value feeds the differently named
            // bounceDNSErrorsAfterXAttempts setting.
            mailman.settings.bounceDNSErrorsAfterXAttempts = globalSettings.attemptsBeforeDNSBounce;
            mailman.settings.deliveryCommandTimeout = globalSettings.deliveryCommandTimeout;
            mailman.settings.relayToGatewayOnRetry = globalSettings.relayToGatewayOnRetry;
            mailman.settings.passLengthEnabled = globalSettings.passLengthEnabled;
            mailman.settings.passLength = globalSettings.passLength;
            mailman.settings.passNumber = globalSettings.passNumber;
            mailman.settings.passCapital = globalSettings.passCapital;
            mailman.settings.passLower = globalSettings.passLower;
            mailman.settings.passSymbol = globalSettings.passSymbol;
            mailman.settings.passNotUsername = globalSettings.passNotUsername;
            mailman.settings.disablePassStrength = globalSettings.disablePassStrength;
            mailman.settings.allowDomainsToOverrideUrl = globalSettings.allowDomainsToOverrideUrl;
            mailman.settings.redirectOnLogout = globalSettings.redirectOnLogout;
            mailman.settings.serverUrl = globalSettings.serverUrl;
            mailman.settings.relayRetryTimes = globalSettings.relayRetryTimes;
            mailman.settings.smtpCommandIdleTimeout = globalSettings.smtpCommandIdleTimeout;
            mailman.settings.smtpMaxBadCommands = globalSettings.smtpMaxBadCommands;
            mailman.settings.smtpMaxHopCount = globalSettings.smtpMaxHopCount;
            mailman.settings.MaxBadConsecutiveRecipients = globalSettings.MaxBadConsecutiveRecipients;
            mailman.settings.smtpSessionTimeoutEnabled = globalSettings.smtpSessionTimeoutEnabled;
            mailman.settings.smtpSessionTimeout = globalSettings.smtpSessionTimeout;
            mailman.settings.smtpHelloMessage = globalSettings.smtpHelloMessage;
            mailman.settings.smtpEnableExpn = globalSettings.smtpEnableExpn;
            mailman.settings.smtpNoAuthLogin = globalSettings.smtpNoAuthLogin;
            mailman.settings.smtpEnableVrfy = globalSettings.smtpEnableVrfy;
            mailman.settings.spoolPath = globalSettings.spoolPath;
            mailman.settings.LogLevel = globalSettings.logLevel;
            // The per-protocol log levels stored here are also passed to
            // MailServer.UpdateLogLevels after Save; the general LogLevel and messageIDLogLevel
            // are only stored.
            mailman.settings.smtpLogLevel = globalSettings.smtpLogLevel;
            mailman.settings.imapLogLevel = globalSettings.imapLogLevel;
            mailman.settings.disableOriginatingIP = globalSettings.disableOriginatingIP;
            mailman.settings.popLogLevel = globalSettings.popLogLevel;
            mailman.settings.popRetrievalLogLevel = globalSettings.popRetrievalLogLevel;
            mailman.settings.deliveryLogLevel = globalSettings.deliveryLogLevel;
            mailman.settings.syncMLLogLevel = globalSettings.syncMLLogLevel;
            mailman.settings.eventsLogLevel = globalSettings.eventsLogLevel;
            mailman.settings.messageIDLogLevel = globalSettings.messageIDLogLevel;
            mailman.settings.spamCheckTimeout = globalSettings.spamCheckTimeout;
            mailman.settings.postMasterMailbox = globalSettings.postMasterMailbox;
            // webmail
            mailman.settings.rowsPerPage = globalSettings.rowsPerPage;
            // mailboxCacheTimeout is only stored, whereas messageCacheTimeout below is also
            // written to the static Mailbox.MessageCacheTimeout after Save.
            mailman.settings.mailboxCacheTimeout = globalSettings.mailboxCacheTimeout;
            mailman.settings.messageCacheTimeout = globalSettings.messageCacheTimeout;
            mailman.settings.defaultSkin = globalSettings.defaultSkin;
            // ui
            mailman.settings.allowSkinSettingForDomains = globalSettings.allowSkinSettingForDomains;
            // The virus action and scanner are not assigned directly but passed through
            // GetVirusActionOption and GetVirusScannerType, which return the values kept on the
            // store.
            mailman.settings.virusAction = GetVirusActionOption(globalSettings.virusAction);
            mailman.settings.virusScanner = GetVirusScannerType(globalSettings.virusScanner);
            mailman.settings.virusQuarentineDirectory = globalSettings.virusQuarentineDirectory;
            mailman.settings.virusCommandPath = globalSettings.virusCommandPath;
            mailman.settings.virusCommandEnabled = globalSettings.virusCommandEnabled;
            mailman.settings.welcomeWizardProgress = globalSettings.welcomeWizardProgress;
            // Spool executables
            mailman.settings.runExecutableOnSpoolMessages = globalSettings.runExecutableOnSpoolMessages;
            mailman.settings.spoolExecutableCmdLine = globalSettings.spoolExecutableCmdLine;
            mailman.settings.spoolExecutableTimeOut = globalSettings.spoolExecutableTimeOut;
            mailman.settings.spoolExecutableVisible = globalSettings.spoolExecutableVisible;
            // Log cleaning
            mailman.settings.logCleaningInterval = globalSettings.logCleaningInterval;
            mailman.settings.logCleaningEnabled = globalSettings.logCleaningEnabled;
            mailman.settings.syncMLServiceEnabled = globalSettings.syncMLServiceEnabled;
            mailman.settings.sideBarHelpEnabled = globalSettings.sideBarHelpEnabled;
            mailman.settings.enableAsSmarthost = globalSettings.enableAsSmarthost;
            mailman.settings.smtpAuthBypassRelay = globalSettings.smtpAuthBypassRelay;
            mailman.settings.EnforceSMTPAuth = globalSettings.EnforceSMTPAuth;
            // The stored flag is the inverse of the submitted one: enableDnsCache true stores
            // bypassDnsCache false, and enableDnsCache false stores true.
            mailman.settings.bypassDnsCache = !globalSettings.enableDnsCache;
            mailman.settings.fallbackToPrimary = globalSettings.fallbackToPrimary;
            mailman.settings.allowSystemResponsesToCatchallMessages = globalSettings.allowSystemResponsesToCatchallMessages;
            mailman.settings.archivePath = globalSettings.archivePath;

            mailman.settings.archiveAllOutgoingMessages = globalSettings.archiveAllOutgoingMessages;
            mailman.settings.archiveAllIncomingMessages = globalSettings.archiveAllIncomingMessages;
            // The new subaddressing port and IP overwrite the values snapshotted above; the
            // comparison in the sub port region depends on that snapshot having been taken first.
            mailman.settings.SubPort = globalSettings.SubPort;
            mailman.settings.SubPortIP = globalSettings.SubPortIP;

            mailman.settings.showNewFeatures3_5 = globalSettings.showNewFeatures3_5;

            // Subaddressing
            mailman.settings.SubEnabled = globalSettings.SubEnabled;
            mailman.settings.spoolSubSpools = globalSettings.spoolSubSpools;
            // The sub-spool value goes both to the stored settings and straight to the static
            // SpoolManager.SubSpools, and the static one is set before Save is called.
            SpoolManager.SubSpools = globalSettings.spoolSubSpools;

            //Stat Cleaner
            mailman.settings.statCleanerAutoDeleteServerStats = globalSettings.statCleanerAutoDeleteServerStats;
            mailman.settings.statCleanerAutoDeleteDomainStats = globalSettings.statCleanerAutoDeleteDomainStats;
            mailman.settings.statCleanerAutoDeleteUserStats = globalSettings.statCleanerAutoDeleteUserStats;
            mailman.settings.statCleanerAutoDeleteServerStatsMonths = globalSettings.statCleanerAutoDeleteServerStatsMonths;
            mailman.settings.statCleanerAutoDeleteDomainStatsMonths = globalSettings.statCleanerAutoDeleteDomainStatsMonths;
            mailman.settings.statCleanerAutoDeleteUserStatsMonths = globalSettings.statCleanerAutoDeleteUserStatsMonths;
            
            // Global Shared Items
            mailman.settings.defaultRestrictedEvents = globalSettings.defaultRestrictedEvents;
            mailman.settings.defaultSharedCal = globalSettings.defaultSharedCal;
            mailman.settings.defaultSharedContact = globalSettings.defaultSharedContact;
            mailman.settings.defaultSharedFolder = globalSettings.defaultSharedFolder;
            mailman.settings.defaultSharedGAL = globalSettings.defaultSharedGAL;
            mailman.settings.defaultSharedTasks = globalSettings.defaultSharedTasks;
            mailman.settings.defaultSharedNotes = globalSettings.defaultSharedNotes;

            // LDAP
            mailman.settings.LDAP_CommandIdleTimeout = globalSettings.LDAP_CommandIdleTimeout;
            mailman.settings.LDAP_SessionIdleTimeout = globalSettings.LDAP_SessionIdleTimeout;
            mailman.settings.LDAP_DisallowOptOut = globalSettings.LDAP_DisallowOptOut;
            mailman.settings.LDAP_LogLevel = globalSettings.LDAP_LogLevel;
            mailman.settings.LDAP_Port = globalSettings.LDAP_Port;

            // ReportEngine
            mailman.settings.eventGroups = globalSettings.eventGroups;
            mailman.settings.alertProfiles = globalSettings.alertProfiles;


            // create ugly switches to force type safety for enums
            switch (globalSettings.relayOption)
            {
                case RelayOptionType.any:
                    mailman.settings.relayOption = RelayOption.any;
                    break;
                case RelayOptionType.none:
                    mailman.settings.relayOption = RelayOption.none;
                    break;
                case RelayOptionType.only_with_authentication:
                    mailman.settings.relayOption = RelayOption.only_with_authentication;
                    break;
                case RelayOptionType.smtp_auth_to_ip:
                    mailman.settings.relayOption = RelayOption.smtp_auth_to_ip;
                    break;
            }
            // The case labels compare against the incoming value's own type while the assignments
            // use MailStore.RelayForwardSpamType; any value outside the four cases keeps the
            // previous spamForwardOption.
            switch (globalSettings.spamForwardOption)
            {
                case RelayForwardSpamType.Bounce:
                    mailman.settings.spamForwardOption = MailStore.RelayForwardSpamType.Bounce;
                    break;
                case RelayForwardSpamType.Default:
                    mailman.settings.spamForwardOption = MailStore.RelayForwardSpamType.Default;
                    break;
                case RelayForwardSpamType.Deliver:
                    mailman.settings.spamForwardOption = MailStore.RelayForwardSpamType.Deliver;
                    break;
                case RelayForwardSpamType.Delete:
                    mailman.settings.spamForwardOption = MailStore.RelayForwardSpamType.Delete;
                    break;
            }
            // spamRelayOption is mapped by a separate switch with the same four cases and the same
            // rule, so it can differ from spamForwardOption.
            switch (globalSettings.spamRelayOption)
            {
                case RelayForwardSpamType.Bounce:
                    mailman.settings.spamRelayOption = MailStore.RelayForwardSpamType.Bounce;
                    break;
                case RelayForwardSpamType.Default:
                    mailman.settings.spamRelayOption = MailStore.RelayForwardSpamType.Default;
                    break;
                case RelayForwardSpamType.Deliver:
                    mailman.settings.spamRelayOption = MailStore.RelayForwardSpamType.Deliver;
                    break;
                case RelayForwardSpamType.Delete:
                    mailman.settings.spamRelayOption = MailStore.RelayForwardSpamType.Delete;
                    break;
            }
            // Only Alias and NoAllow are handled; any other incoming level leaves the stored
            // caRestrictionLevel unchanged.
            switch (globalSettings.caRestrictionLevel)
            {
                case Remoting.CatchAllRestrictionLevel.Alias:
                    mailman.settings.caRestrictionLevel = MailStore.CatchAllRestrictionLevel.Alias;
                    break;
                case Remoting.CatchAllRestrictionLevel.NoAllow:
                    mailman.settings.caRestrictionLevel = MailStore.CatchAllRestrictionLevel.NoAllow;
                    break;
            }
            // Four levels are mapped one to one; with no default, an unlisted value keeps the
            // prior stored arRestrictionLevel.
            switch (globalSettings.arRestrictionLevel)
            {
                case Remoting.AutoResponseRestrictionLevel.AllowEmail:
                    mailman.settings.arRestrictionLevel = MailStore.AutoResponseRestrictionLevel.AllowEmail;
                    break;
                case Remoting.AutoResponseRestrictionLevel.AllowSMS:
                    mailman.settings.arRestrictionLevel = MailStore.AutoResponseRestrictionLevel.AllowSMS;
                    break;
                case Remoting.AutoResponseRestrictionLevel.CampaignAllowEmail:
                    mailman.settings.arRestrictionLevel = MailStore.AutoResponseRestrictionLevel.CampaignAllowEmail;
                    break;
                case Remoting.AutoResponseRestrictionLevel.CampaignNoAllow:
                    mailman.settings.arRestrictionLevel = MailStore.AutoResponseRestrictionLevel.CampaignNoAllow;
                    break;
            }
            // The four bounce levels map one to one, and an unmatched value leaves the stored
            // cfBounceRestrictionLevel as it was.
            switch (globalSettings.cfBounceRestrictionLevel)
            {
                case Remoting.ContentFilterBounceRestrictionLevel.Blackhole:
                    mailman.settings.cfBounceRestrictionLevel = MailStore.ContentFilterBounceRestrictionLevel.Blackhole;
                    break;
                case Remoting.ContentFilterBounceRestrictionLevel.Bounce:
                    mailman.settings.cfBounceRestrictionLevel = MailStore.ContentFilterBounceRestrictionLevel.Bounce;
                    break;
                case Remoting.ContentFilterBounceRestrictionLevel.FrozenSpool:
                    mailman.settings.cfBounceRestrictionLevel = MailStore.ContentFilterBounceRestrictionLevel.FrozenSpool;
                    break;
                case Remoting.ContentFilterBounceRestrictionLevel.ReplyToSender:
                    mailman.settings.cfBounceRestrictionLevel = MailStore.ContentFilterBounceRestrictionLevel.ReplyToSender;
                    break;
            }
            // Unlike the switches above, this one has a default, so every value other than
            // Postmaster is stored as Catchall and the previous setting is never kept.
            switch (globalSettings.doubleBounceOption)
            {
                case Remoting.DoubleBounceOptionType.Catchall:
                    mailman.settings.doubleBounceOption = MailStore.DoubleBounceOption.Catchall;
                    break;
                case DoubleBounceOptionType.Postmaster:
                    mailman.settings.doubleBounceOption = MailStore.DoubleBounceOption.Postmaster;
                    break;
                default:
                    mailman.settings.doubleBounceOption = MailStore.DoubleBounceOption.Catchall;
                    break;
            }
            mailman.settings.defaultImapPort = globalSettings.defaultImapPort;
            mailman.settings.defaultMaxAliases = globalSettings.defaultMaxAliases;
            mailman.settings.defaultMaxLists = globalSettings.defaultMaxLists;
            mailman.settings.defaultMaxDomainSize = globalSettings.defaultMaxDomainSize;
            mailman.settings.defaultMaxDomainAliases = globalSettings.defaultMaxDomainAliases;
            // The stored defaultMaxUsers takes its value from the incoming defaultMaxDomainUsers
            // field.
            mailman.settings.defaultMaxUsers = globalSettings.defaultMaxDomainUsers;
            mailman.settings.defaultMaxMailboxSize = globalSettings.defaultMaxMailboxSize;
            mailman.settings.defaultMaxMessageSize = globalSettings.defaultMaxMessageSize;
            mailman.settings.defaultMaxRecipients = globalSettings.defaultMaxRecipients;
            mailman.settings.defaultPopPort = globalSettings.defaultPopPort;
            mailman.settings.defaultSmtpAuthenticationRequired = globalSettings.defaultSmtpAuthenticationRequired;
            mailman.settings.defaultAltSmtpPortEnabled = globalSettings.defaultAltSmtpPortEnabled;
            mailman.settings.defaultSmtpPort = globalSettings.defaultSmtpPort;
            mailman.settings.defaultAltSmtpPort = globalSettings.defaultAltSmtpPort;
            mailman.settings.defaultBypassForwardBlackList = globalSettings.defaultBypassForwardBlackList;
            mailman.settings.defaultBypassGreyListing = globalSettings.defaultBypassGreyListing;
            mailman.settings.defaultAllowUnlimitedAutoResponders = globalSettings.defaultAllowUnlimitedAutoResponders;
            mailman.settings.defaultEnablePopRetrieval = globalSettings.defaultEnablePopRetrieval;
            mailman.settings.defaultMaxPopRetrievalAccounts = globalSettings.defaultMaxPopRetrievalAccounts;
            // The domain-default catch-all level goes through GetCaMailStoreLevel rather than a
            // switch like the one above.
            mailman.settings.defaultCaRestrictionLevel = GetCaMailStoreLevel(globalSettings.defaultCaRestrictionLevel);
            // Both default spam options go through CopySpamForwardOption, one call for forwarding
            // and one for relaying.
            mailman.settings.defaultSpamForwardOption = CopySpamForwardOption(globalSettings.defaultSpamForwardOption);
            mailman.settings.defaultSpamRelayOption = CopySpamForwardOption(globalSettings.defaultSpamRelayOption);
            mailman.settings.defaultMaxMessagesPerHourEnabled = globalSettings.defaultMaxMessagesPerHourEnabled;
            mailman.settings.defaultMaxMessagesPerHour = globalSettings.defaultMaxMessagesPerHour;
            mailman.settings.defaultMaxSmtpOutBandwidthPerHourEnabled = globalSettings.defaultMaxSmtpOutBandwidthPerHourEnabled;
            mailman.settings.defaultMaxSmtpOutBandwidthPerHour = globalSettings.defaultMaxSmtpOutBandwidthPerHour;
            mailman.settings.defaultMaxBouncesReceivedPerHourEnabled = globalSettings.defaultMaxBouncesReceivedPerHourEnabled;
            mailman.settings.defaultMaxBouncesReceivedPerHour = globalSettings.defaultMaxBouncesReceivedPerHour;
            mailman.settings.defaultMessagePriority = globalSettings.defaultMessagePriority;
            mailman.settings.defaultMessagePriorityEnabled = globalSettings.defaultMessagePriorityEnabled;
            mailman.settings.defaultMessagePriority_AutoResponderPriority = globalSettings.defaultMessagePriority_AutoResponderPriority;
            mailman.settings.defaultMessagePriority_AutoResponderPriorityEnabled = globalSettings.defaultMessagePriority_AutoResponderPriorityEnabled;
            mailman.settings.defaultMessagePriority_BouncePriority = globalSettings.defaultMessagePriority_BouncePriority;
            mailman.settings.defaultMessagePriority_BouncePriorityEnabled = globalSettings.defaultMessagePriority_BouncePriorityEnabled;
            mailman.settings.defaultMessagePriority_EmailReportPriority = globalSettings.defaultMessagePriority_EmailReportPriority;
            mailman.settings.defaultMessagePriority_EmailReportPriorityEnabled = globalSettings.defaultMessagePriority_EmailReportPriorityEnabled;
            mailman.settings.defaultMessagePriority_EventEmailPriority = globalSettings.defaultMessagePriority_EventEmailPriority;
            mailman.settings.defaultMessagePriority_EventEmailPriorityEnabled = globalSettings.defaultMessagePriority_EventEmailPriorityEnabled;
            mailman.settings.defaultMessagePriority_FirstRetryPriority = globalSettings.defaultMessagePriority_FirstRetryPriority;
            mailman.settings.defaultMessagePriority_FirstRetryPriorityEnabled = globalSettings.defaultMessagePriority_FirstRetryPriorityEnabled;
            mailman.settings.defaultMessagePriority_MailingListPriority = globalSettings.defaultMessagePriority_MailingListPriority;
            mailman.settings.defaultMessagePriority_MailingListPriorityEnabled = globalSettings.defaultMessagePriority_MailingListPriorityEnabled;
            mailman.settings.defaultMessagePriority_SecondRetryPriority = globalSettings.defaultMessagePriority_SecondRetryPriority;
            mailman.settings.defaultMessagePriority_SecondRetryPriorityEnabled = globalSettings.defaultMessagePriority_SecondRetryPriorityEnabled;
            mailman.settings.defaultMessagePriority_SizeThreshold = globalSettings.defaultMessagePriority_SizeThreshold;
            mailman.settings.defaultMessagePriority_SizeThresholdEnabled = globalSettings.defaultMessagePriority_SizeThresholdEnabled;
            mailman.settings.defaultMessagePriority_SizeThresholdPriority = globalSettings.defaultMessagePriority_SizeThresholdPriority;
            mailman.settings.defaultBlockImages = globalSettings.defaultBlockImages;
            mailman.settings.defaultTimeZoneIndex = globalSettings.defaultTimeZoneIndex;
            mailman.settings.defaultMailboxSize = globalSettings.defaultMailboxSize;
            mailman.settings.defaultWindowsDomainName = globalSettings.defaultWindowsDomainName;
            mailman.settings.defaultLockPassword = globalSettings.defaultLockPassword;
            mailman.settings.defaultHideFromLdap = globalSettings.defaultHideFromLdap;
            mailman.settings.defaultForwardingAddress = globalSettings.defaultForwardingAddress;
            mailman.settings.defaultDeleteMailOnForward = globalSettings.defaultDeleteMailOnForward;
            mailman.settings.defaultPreviewAutoPreview = globalSettings.defaultPreviewAutoPreview;
            mailman.settings.defaultPreviewUsePreview = globalSettings.defaultPreviewUsePreview;
            mailman.settings.defaultPreviewOnRight = globalSettings.defaultPreviewOnRight;
            mailman.settings.defaultAutoPopupReminders = globalSettings.defaultAutoPopupReminders;
            mailman.settings.defaultDisableReminders = globalSettings.defaultDisableReminders;
            mailman.settings.defaultEnableSounds = globalSettings.defaultEnableSounds;
            mailman.settings.defaultSyncPanels = globalSettings.defaultSyncPanels;
            mailman.settings.defaultPlusAddressingEnable = globalSettings.defaultPlusAddressingEnable;
            mailman.settings.defaultPlusAddressingFolder = globalSettings.defaultPlusAddressingFolder;
            mailman.settings.defaultSortBy = globalSettings.defaultSortBy;
            mailman.settings.defaultSortDescending = globalSettings.defaultSortDescending;
            mailman.settings.defaultMessagesPerPage = globalSettings.defaultMessagesPerPage;
            mailman.settings.defaultUpcomingEventsDuration = globalSettings.defaultUpcomingEventsDuration;
            mailman.settings.defaultMessageRefreshRateInSeconds = globalSettings.defaultMessageRefreshRateInSeconds;
            mailman.settings.defaultViewMessagesAs = globalSettings.defaultViewMessagesAs;
            // The default delete option is converted through GetDelOptMailStoreLevel before it is
            // stored.
            mailman.settings.defaultDeleteOption = GetDelOptMailStoreLevel(globalSettings.defaultDeleteOption);
            mailman.settings.defaultStartupPage = globalSettings.defaultStartupPage;
            mailman.settings.defaultOpenMessageInWindow = globalSettings.defaultOpenMessageInWindow;
            mailman.settings.defaultPopupCalendars = globalSettings.defaultPopupCalendars;
            mailman.settings.defaultPopupContacts = globalSettings.defaultPopupContacts;
            mailman.settings.defaultPopupNotes = globalSettings.defaultPopupNotes;
            mailman.settings.defaultPopupTasks = globalSettings.defaultPopupTasks;
            mailman.settings.defaultScrollMenu = globalSettings.defaultScrollMenu;
            mailman.settings.defaultDictionaryLanguage = globalSettings.defaultDictionaryLanguage;
            mailman.settings.defaultComposeMethod = globalSettings.defaultComposeMethod;
            mailman.settings.defaultTextEncoding = globalSettings.defaultTextEncoding;
            mailman.settings.defaultForwardAs = globalSettings.defaultForwardAs;
            mailman.settings.defaultAutoSaveDraftTime = globalSettings.defaultAutoSaveDraftTime;
            mailman.settings.defaultHeaderDisplay = globalSettings.defaultHeaderDisplay;
            mailman.settings.defaultComposeFont = globalSettings.defaultComposeFont;
            mailman.settings.defaultComposeFontSize = globalSettings.defaultComposeFontSize;
            mailman.settings.defaultReplyMessageIndicator = globalSettings.defaultReplyMessageIndicator;
            mailman.settings.defaultEmbedReplies = globalSettings.defaultEmbedReplies;
            mailman.settings.defaultPopupNewMessage = globalSettings.defaultPopupNewMessage;
            mailman.settings.defaultCloseMessage = globalSettings.defaultCloseMessage;
            mailman.settings.defaultSaveCopyAsSent = globalSettings.defaultSaveCopyAsSent;
            mailman.settings.defaultRequestReceipts = globalSettings.defaultRequestReceipts;
            mailman.settings.defaultEnableDomainKeySigning = globalSettings.defaultEnableDomainKeySigning;
            mailman.settings.defaultDisableGreylisting = globalSettings.defaultDisableGreylisting;
            mailman.settings.defaultUserEnablePopRetrieval = globalSettings.defaultUserEnablePopRetrieval; //intentional - user and domain default override each other
            // The default authentication type is converted through GetDfltAuthMailStoreLevel.
            mailman.settings.defaultAuthType = GetDfltAuthMailStoreLevel(globalSettings.defaultAuthType);
            mailman.settings.spamCheckReverseDnsEnabled = globalSettings.spamCheckReverseDnsEnabled;
            mailman.settings.spamCheckReverseDnsWeight = globalSettings.spamCheckReverseDnsWeight;
            mailman.settings.spamCheckBayesianFilteringEnabled = globalSettings.spamCheckBayesianFilteringEnabled;
            mailman.settings.spamCheckBayesianFilteringWeight = globalSettings.spamCheckBayesianFilteringWeight;
            // SPF and DomainKeys settings are each converted into store objects by GetSPFSettings
            // and GetDKSettings.
            mailman.settings.spfSettings = GetSPFSettings(globalSettings.spfSettings);
            mailman.settings.dkSettings = GetDKSettings(globalSettings.dkSettings);
            mailman.settings.dkMaxMessageSign = globalSettings.dkMaxMessageSign;
            mailman.settings.dkMaxMessageVerify = globalSettings.dkMaxMessageVerify;
            mailman.settings.dkMaxKeySize = globalSettings.dkMaxKeySize;
            mailman.settings.spamCheckAllowDomainOverride = globalSettings.spamCheckAllowDomainOverride;
            mailman.settings.spamCheckAllowUserOverride = globalSettings.spamCheckAllowUserOverride;
            mailman.settings.spamLevelLowWeight = globalSettings.spamLevelLowWeight;
            mailman.settings.spamLevelMedWeight = globalSettings.spamLevelMedWeight;
            mailman.settings.spamLevelHighWeight = globalSettings.spamLevelHighWeight;
            mailman.settings.spamMaxMBForBayesianStats = globalSettings.spamMaxMBForBayesianStats;
            mailman.settings.spamProcessBayesianStatsThreshold = globalSettings.spamProcessBayesianStatsThreshold;
            // Each spam level action is rebuilt as a new ContentFilterAction2. Its type is turned
            // into a string with ToString and its argument is passed as is; the first constructor
            // argument is always false here. The low, medium and high actions must all be
            // non-null, as their members are read directly.
            mailman.settings.spamLevelLowAction = new MailStore.ContentFilterAction2(false, globalSettings.spamLevelLowAction.type.ToString(), globalSettings.spamLevelLowAction.argument);
            mailman.settings.spamLevelMedAction = new MailStore.ContentFilterAction2(false, globalSettings.spamLevelMedAction.type.ToString(), globalSettings.spamLevelMedAction.argument);
            mailman.settings.spamLevelHighAction = new MailStore.ContentFilterAction2(false, globalSettings.spamLevelHighAction.type.ToString(), globalSettings.spamLevelHighAction.argument);
            // The greylist values are stored here. The block period, passed-message expiry and
            // record expiry are also written to GreyListManager after Save, while the enabled
            // flag, user override and smarthost setting are only stored.
            mailman.settings.greyList_UserOverrideEnabled = globalSettings.greyList_UserOverrideEnabled;
            mailman.settings.greyList_Enabled = globalSettings.greyList_Enabled;
            mailman.settings.greyList_BlockPeriodInMinutes = globalSettings.greyList_BlockPeriodInMinutes;
            mailman.settings.greyList_PassedMessageExpirationInMinutes = globalSettings.greyList_PassedMessageExpirationInMinutes;
            mailman.settings.greyList_RecordExpirationInDays = globalSettings.greyList_RecordExpirationInDays;
            mailman.settings.greyList_Smarthost = globalSettings.greyList_Smarthost;
            mailman.settings.autoCleanAllowDomainOverride = globalSettings.autoCleanAllowDomainOverride;
            mailman.settings.autoCleanAllowInbox = globalSettings.autoCleanAllowInbox;
            // Each submitted auto-clean setting is converted by its Type. Size entries use the
            // constructor taking ProcessThresholdMB and ProcessGoalMB, such as a 500 MB threshold
            // cleaned down to 400 MB. Any other type uses the constructor taking ThresholdDays,
            // such as 30.
            ArrayList autoCleanSettings = new ArrayList();
            foreach (AutoCleanSetting setting in globalSettings.autoCleanGlobalSettings)
            {
                if (setting.Type == AutoCleanType.Size)
                    autoCleanSettings.Add(new MailStore.AutoCleanSetting(setting.Guid, setting.FolderName, setting.Enabled, setting.ProcessThresholdMB, setting.ProcessGoalMB));
                else
                    autoCleanSettings.Add(new MailStore.AutoCleanSetting(setting.Guid, setting.FolderName, setting.Enabled, setting.ThresholdDays));
            }
            // ToArray with the element type yields a typed array, and the cast holds because only
            // MailStore.AutoCleanSetting objects were added; an empty submission stores an empty
            // array, not null.
            mailman.settings.autoCleanGlobalSettings = (MailStore.AutoCleanSetting[])autoCleanSettings.ToArray(typeof(MailStore.AutoCleanSetting));
            mailman.settings.defaultShowTasks = globalSettings.defaultShowTasks;
            mailman.settings.defaultShowNotes = globalSettings.defaultShowNotes;
            mailman.settings.defaultSyncML = globalSettings.defaultSyncML;
            mailman.settings.defaultShowContacts = globalSettings.defaultShowContacts;
            mailman.settings.defaultShowCalendar = globalSettings.defaultShowCalendar;
            mailman.settings.defaultShowSpamMenu = globalSettings.defaultShowSpamMenu;
            mailman.settings.defaultShowContentFilteringMenu = globalSettings.defaultShowContentFilteringMenu;
            mailman.settings.defaultShowUserReports = globalSettings.defaultShowUserReports;
            mailman.settings.defaultShowDomainReports = globalSettings.defaultShowDomainReports;
            mailman.settings.defaultShowDomainAliasMenu = globalSettings.defaultShowDomainAliasMenu;
            mailman.settings.defaultShowListMenu = globalSettings.defaultShowListMenu;
            mailman.settings.defaultEnableEmailReports = globalSettings.defaultEnableEmailReports;
            mailman.settings.defaultEnableDomainKeys = globalSettings.defaultEnableDomainKeys;
            // SMTP Auth Bypass List
            mailman.settings.smtpAuthBypassList = ConvertFromRemote(globalSettings.smtpAuthBypassList);

            // Outbound Delivery IP Bindings
            mailman.settings.OutboundDeliveryBindings = globalSettings.OutboundDeliveryBindings;
            mailman.settings.DefaultOutboundDeliveryBinding = globalSettings.DefaultOutboundDeliveryBinding;
            // The binding option is converted by name: the incoming value's string form is parsed
            // case-insensitively into MailStore.OutboundDeliveryBindingOption. If Enum.Parse
            // cannot match that string it throws ArgumentException, which is not caught and skips
            // Save.
            mailman.settings.outboundDeliveryBinding = (MailStore.OutboundDeliveryBindingOption)Enum.Parse(typeof(MailStore.OutboundDeliveryBindingOption), globalSettings.outboundDeliveryBinding.ToString(), true);

            // Save runs only after every field above has been copied and converted; the runtime
            // updates that follow run only once Save has returned without throwing.
            mailman.settings.Save();

            // The message cache timeout is written to the static Mailbox value as well as to the
            // settings stored above.
            Mailbox.MessageCacheTimeout = globalSettings.messageCacheTimeout;

            // The eight log levels are passed in this fixed order: SyncML, events, SMTP, IMAP,
            // POP, LDAP, delivery and POP retrieval.
            MailServer.UpdateLogLevels(globalSettings.syncMLLogLevel, globalSettings.eventsLogLevel,
                                       globalSettings.smtpLogLevel, globalSettings.imapLogLevel,
                                       globalSettings.popLogLevel, globalSettings.LDAP_LogLevel,
                                       globalSettings.deliveryLogLevel,
                                       globalSettings.popRetrievalLogLevel);

            // The three greylist timings are written straight onto GreyListManager's static
            // fields, using the same submitted values that were stored above.
            GreyListManager.blockPeriodInMinutes = globalSettings.greyList_BlockPeriodInMinutes;
            GreyListManager.passedMessageExpirationInMinutes = globalSettings.greyList_PassedMessageExpirationInMinutes;
            GreyListManager.recordExpirationInDays = globalSettings.greyList_RecordExpirationInDays;

            // Any exception from the ResolvedDns setters is discarded, so an unusable DNS entry
            // never prevents the subaddressing step below from running.
            try
            {
                mailman.settings.ResolvedDns1 = globalSettings.dns1;
                mailman.settings.ResolvedDns2 = globalSettings.dns2;
            }
            catch
            {
            }

            #region Sub Port
            // The SMTP endpoint is opened only when subaddressing is enabled and it was just
            // turned on or its port or IP changed. Turning it on with port 25 from a disabled
            // state opens the endpoint; leaving the IP and port as they were while it stays
            // enabled does nothing. Turning it off takes no action here.
            if (mailman.settings.SubEnabled)
            {
                if (!oldSubEnabled || mailman.settings.SubPort != oldSubPort || mailman.settings.SubPortIP != oldSubPortIP)
                {
                    // re-open sub port
                    try
                    {
                        // An empty IP or the word unassigned, in any letter case, skips the
                        // endpoint. A null IP, a parse failure or an AddSmtpEndPoint error is
                        // swallowed by the surrounding catch. Unlike the SSL endpoints, this call
                        // passes no SSL setting.
                        if (mailman.settings.SubPortIP != "" && mailman.settings.SubPortIP.ToLowerInvariant() != "unassigned")
                            MailServer.AddSmtpEndPoint(new IPEndPoint(IPAddress.Parse(mailman.settings.SubPortIP), mailman.settings.SubPort));
                    }
                    catch
                    {
                    }
                }
            }
            #endregion
        }
    }
}
