/*
 * Holds server-wide mail settings in one serializable object that is passed around as a whole:
 * storage paths, protocol thread limits and timeouts, logging levels, virus and spam handling,
 * greylisting, message priorities, and the defaults given to new domains and users. The class has
 * no logic. Every value comes from a public field and its initializer, so a new instance already
 * holds usable defaults. Callers read and assign the fields directly. Because these are public
 * fields of a [Serializable] type, their names and types are the shape of the serialized data, so
 * renaming one is not a local change.
 */
using System;
using System.Collections;

using EvbeDex.ZallaLio.Remoting.DataClasses;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.Events;
using System.Collections.Generic;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// Contains all the settings available for system-wide powers
	/// </summary>
	[Serializable]
	public class GlobalMailSettingsData
	{
		/// <summary>
		/// General Settings
		/// </summary>
		public string rootMailPath = @"c:\SmarterMail\Domains";
		/// <summary>
		/// These strings start as empty strings, not null, so they can be read without a null
		/// check.
		/// </summary>
		public string serverUrl = "";
		public string spoolPath = "";
		public string logPath = "";
		public string archivePath = "";
		public string hostName = "";
		public string postMasterMailbox = "";
		public int rowsPerPage = 20;
		public int maxMessageSizeInMB = 30;
		
		/// <summary>
		/// Password strength attributes
		/// </summary>
		public bool passNumber;
		/// <summary>
		/// On a new instance only passLengthEnabled and passNotUsername start true. The
		/// character-class flags and disablePassStrength start false, and passLength is 5.
		/// </summary>
		public bool passCapital;
		public bool passLower;
		public bool passSymbol;
		public bool disablePassStrength;
		public bool passLengthEnabled = true;
		public int passLength = 5;
		public bool passNotUsername = true;

		public bool allowDomainsToOverrideUrl;

		public bool redirectOnLogout;

		public bool disableOriginatingIP;

		/// <summary>
		/// These thread limits have no initializer, so they start at 0.
		/// </summary>
		public int maxSmtpThreads;
		public int maxPopThreads;
		public int maxImapThreads;

		public bool smtpSessionTimeoutEnabled;
		/// <summary>
		/// The timeout value of 15 is set, but smtpSessionTimeoutEnabled starts false, so the value
		/// and its switch can disagree until someone enables the switch.
		/// </summary>
		public int smtpSessionTimeout = 15;

		public int smtpSessionIdleTimeout;
		public int smtpCommandIdleTimeout;
		public int smtpMaxBadCommands;
		/// <summary>
		/// Both limits start at 20. MaxBadConsecutiveRecipients uses a different casing from its
		/// neighbours, and that name is its serialized name.
		/// </summary>
		public int smtpMaxHopCount = 20;
		public int MaxBadConsecutiveRecipients = 20;
		public string smtpHelloMessage = "";

		public bool smtpEnableVrfy;
		public bool smtpEnableExpn;
		public bool smtpNoAuthLogin;

		/// <summary>
		/// As with SMTP, the value and its Enabled flag are separate fields. Both start at 0 or
		/// false.
		/// </summary>
		public int popCommandIdleTimeoutInMinutes;
		public bool popCommandIdleTimeoutEnabled;
		public int popMaxBadCommands;
		public string popHelloMessage = "";

		public string popRetrievalDownloadPath = "";
		/// <summary>
		/// A new instance runs up to 10 retrieval threads, with an interval value of 10.
		/// </summary>
		public int popRetrievalInterval = 10;
		public int maxPopRetrievalThreads = 10;

		public int imapCommandIdleTimeoutInMinutes;
		public bool imapCommandIdleTimeoutEnabled;
		public int LDAP_SessionIdleTimeout;
		public int LDAP_CommandIdleTimeout;

		public int imapMaxBadCommands;
		public int maxRelayThreads;
		public int maxSpamThreads;

		public bool imapIdle;
		public string imapHelloMessage = "";
		/// <summary>
		/// The IMAP connection limit starts at 1000, and the idle-connection limit starts at half
		/// that, 500.
		/// </summary>
		public int imapConnections = 1000;
		public int imapIdleConnections = 500;

		/// <summary>
		/// This is one string, not an array. It holds four comma-separated values ("15, 30, 60,
		/// 90") with a space after each comma.
		/// </summary>
		public string relayRetryTimes = "15, 30, 60, 90";
		public int relayInterval = 15000;
		public int deliveryCommandTimeout = 60;
		public int relayToGatewayOnRetry = -1;
		public string relayGateway = "";

		/// <summary>
		/// The field is still declared and set to 30. Because the second argument of Obsolete is
		/// true, any code that reads or writes it fails to compile.
		/// </summary>
		[Obsolete("Replaced with relayRetryWait1-4", true)]
		public int timeBetweenRetriesInMinutes = 30;

		public int attemptsBeforeDNSBounce = 2;

		public DoubleBounceOptionType doubleBounceOption;

		#region Logging
		/// <summary>
		/// Every per-service log level starts at the same value as logLevel, so each one must be
		/// changed on its own.
		/// </summary>
		public int logLevel = 1000;
		public int smtpLogLevel = 1000;
		public int imapLogLevel = 1000;
		public int popLogLevel = 1000;
		public int popRetrievalLogLevel = 1000;
		public int LDAP_LogLevel = 1000;
		public int deliveryLogLevel = 1000;
		public int eventsLogLevel = 1000;
		public int syncMLLogLevel = 1000;
		public int messageIDLogLevel = 1000;
		public bool logFlushEveryLine = true;
		#endregion

		public int mailboxCacheTimeout = 10;
		public int messageCacheTimeout = 5;
		
		/// <summary>
		/// Virus scanning starts with the command disabled and empty paths. virusAction is still
		/// preset to InformSender.
		/// </summary>
		public bool virusCommandEnabled;
		public VirusScannerType virusScanner;
		public string virusQuarentineDirectory = "";
		public string virusCommandPath = "";
		public VirusActionOption virusAction = VirusActionOption.InformSender;

		public bool runExecutableOnSpoolMessages;
		public bool spoolExecutableVisible;
		public string spoolExecutableCmdLine = "";
		/// <summary>
		/// The 5 is set even though running the spool executable starts off, and the command line
		/// starts empty.
		/// </summary>
		public int spoolExecutableTimeOut = 5;

		public int logCleaningInterval;
		public bool logCleaningEnabled;

		public bool syncMLServiceEnabled = true;

		public bool SubEnabled;
		public string SubPortIP = "";
		/// <summary>
		/// SubPort starts at 587, while SubEnabled starts false and SubPortIP is empty.
		/// </summary>
		public int SubPort = 587;
		public int spoolSubSpools;
		public int welcomeWizardProgress;
		public bool showNewFeatures3_5 = true;

		public bool greyList_UserOverrideEnabled;
		public bool greyList_Enabled;
		/// <summary>
		/// Greylisting starts disabled, but its timings are preset. Blocks last 15 minutes, passed
		/// messages expire after 360 minutes (6 hours), and records expire after 36 days.
		/// </summary>
		public int greyList_BlockPeriodInMinutes = 15;
		public int greyList_PassedMessageExpirationInMinutes = 360;
		public int greyList_RecordExpirationInDays = 36;
		public bool greyList_Smarthost = true;

		public TemporaryIPBlockingData d;

		public bool enableAsSmarthost;

		public bool EnforceSMTPAuth;

		public bool enableDnsCache;

		public bool allowSystemResponsesToCatchallMessages;

		public bool archiveAllIncomingMessages;
		public bool archiveAllOutgoingMessages;

		/// <summary>
		/// Unlike the field above, which has no initializer and starts null, these collections
		/// start as empty instances, so callers can add to them right away.
		/// </summary>
		public List<GatewayIP> gatewayIPs = new List<GatewayIP>();
		public SSLSettings sslSettings = new SSLSettings();
		public List<string> ipHostnameMaps = new List<string>();

		public bool smtpAuthBypassRelay = true;
		public bool fallbackToPrimary = true;
		public bool skipIntraDomainSpamFiltering = true;
		/// <summary>
		/// This starts as an empty array, so code can loop over it without a null check.
		/// </summary>
		public SMTPAuthBypass[] smtpAuthBypassList = new SMTPAuthBypass[0];

		#region Default Settings

		#region Domain-Specific
		/// <summary>
		/// Some settings exist twice: caRestrictionLevel and defaultCaRestrictionLevel,
		/// spamForwardOption and defaultSpamForwardOption, and spamRelayOption and
		/// defaultSpamRelayOption. Each pair starts equal, but they are separate fields, so
		/// changing one does not change the other.
		/// </summary>
		public string dns1 = "";
		public string dns2 = "";

		public bool relay = true;
		public bool sideBarHelpEnabled = true;

		public CatchAllRestrictionLevel caRestrictionLevel = CatchAllRestrictionLevel.Disabled;
		public AutoResponseRestrictionLevel arRestrictionLevel = AutoResponseRestrictionLevel.Enabled;
		public ContentFilterBounceRestrictionLevel cfBounceRestrictionLevel = ContentFilterBounceRestrictionLevel.Enabled;

		public RelayOptionType relayOption = RelayOptionType.LocalUsers;
		public RelayForwardSpamType spamForwardOption = RelayForwardSpamType.Medium;
		public RelayForwardSpamType spamRelayOption = RelayForwardSpamType.Low;

		public bool defaultAllowUnlimitedAutoResponders = true;

		public bool defaultBypassForwardBlackList;
		public bool defaultBypassGreyListing;
		public bool defaultSmtpAuthenticationRequired;

		/// <summary>
		/// The default ports are 143 (IMAP), 389 (LDAP), 25 (SMTP) and 110 (POP).
		/// defaultAltSmtpPortEnabled starts true while defaultAltSmtpPort starts at 0.
		/// </summary>
		public int defaultImapPort = 143;
		public int LDAP_Port = 389;
		public string defaultIp = "";
		public int defaultSmtpPort = 25;
		public bool defaultAltSmtpPortEnabled = true;
		public int defaultAltSmtpPort;
		public int defaultPopPort = 110;

		/// <summary>
		/// These per-domain limits have no initializer and start at 0.
		/// </summary>
		public int defaultMaxRecipients;
		public int defaultMaxMessageSize;
		public int defaultMaxMailboxSize;
		public int defaultMaxDomainUsers;
		public int defaultMaxDomainSize;
		public int defaultMaxAliases;
		public int defaultMaxDomainAliases;
		public int defaultMaxLists;
		public int defaultMaxPopRetrievalAccounts;
		public bool defaultMaxMessagesPerHourEnabled;
		/// <summary>
		/// Each hourly limit has its value preset (5000 messages, 100 bandwidth, 1000 bounces),
		/// while its Enabled flag starts false.
		/// </summary>
		public int defaultMaxMessagesPerHour = 5000;
		public bool defaultMaxSmtpOutBandwidthPerHourEnabled;
		public int defaultMaxSmtpOutBandwidthPerHour = 100;
		public bool defaultMaxBouncesReceivedPerHourEnabled;
		public int defaultMaxBouncesReceivedPerHour = 1000;
		
		public int defaultMaxIMUsers;
		public bool defaultShowListMenu;
		public bool defaultShowDomainAliasMenu = true;
		public bool defaultShowSpamMenu = true;
		public bool defaultShowContentFilteringMenu = true;
		public bool defaultShowUserReports = true;
		public bool defaultShowDomainReports = true;
		public bool defaultShowCalendar = true;
		public bool defaultShowContacts = true;
		public bool defaultShowNotes = true;
		public bool defaultSyncML = true;
		public bool defaultShowTasks = true;

		public CatchAllRestrictionLevel defaultCaRestrictionLevel = CatchAllRestrictionLevel.Disabled;
		public RelayForwardSpamType defaultSpamForwardOption = RelayForwardSpamType.Medium;
		public RelayForwardSpamType defaultSpamRelayOption = RelayForwardSpamType.Low;
		
		#region Message Priority Settings
		/// <summary>
		/// Each priority setting is a pair of an Enabled flag and a value. Every flag starts false
		/// and every priority starts at 5, while the size threshold starts at 2.
		/// </summary>
		public bool defaultMessagePriorityEnabled;
		public int defaultMessagePriority = 5;
		public bool defaultMessagePriority_MailingListPriorityEnabled;
		public int defaultMessagePriority_MailingListPriority = 5;
		public bool defaultMessagePriority_SizeThresholdEnabled;
		public int defaultMessagePriority_SizeThreshold = 2;
		public int defaultMessagePriority_SizeThresholdPriority = 5;
		public bool defaultMessagePriority_AutoResponderPriorityEnabled;
		public int defaultMessagePriority_AutoResponderPriority = 5;
		public bool defaultMessagePriority_BouncePriorityEnabled;
		public int defaultMessagePriority_BouncePriority = 5;
		public bool defaultMessagePriority_EmailReportPriorityEnabled;
		public int defaultMessagePriority_EmailReportPriority = 5;
		public bool defaultMessagePriority_EventEmailPriorityEnabled;
		public int defaultMessagePriority_EventEmailPriority = 5;
		public bool defaultMessagePriority_FirstRetryPriorityEnabled;
		public int defaultMessagePriority_FirstRetryPriority = 5;
		public bool defaultMessagePriority_SecondRetryPriorityEnabled;
		public int defaultMessagePriority_SecondRetryPriority = 5;
		#endregion

		public bool defaultShowIMMenu;

		public bool defaultSharedCal;
		public bool defaultSharedContact;
		public bool defaultSharedFolder;
		public bool defaultSharedNotes;
		public bool defaultSharedTasks;
		public bool defaultSharedGAL;

		public bool defaultEnablePopRetrieval;
		public bool defaultEnableEmailReports = true;
		public bool defaultEnableDomainKeys = true;

		/// <summary>
		/// This list starts empty, so no events are restricted until entries are added.
		/// </summary>
		public List<int> defaultRestrictedEvents = new List<int>();

		public bool LDAP_DisallowOptOut = true;
		#endregion

		#region User-Specific
		/// <summary>
		/// The -1 lies outside the zero-based index range. It is the same value that
		/// DomainStatRequest's timeZoneIndex comment sets aside for server time.
		/// </summary>
		public int defaultTimeZoneIndex = -1;
		public int defaultMailboxSize = 100;
		public string defaultWindowsDomainName = "";
		public string defaultForwardingAddress = "";

		public bool defaultLockPassword;
		public bool defaultHideFromLdap;
		public bool defaultDeleteMailOnForward;
		public bool defaultBlockImages;
		public bool defaultDisableReminders;
		public bool defaultPlusAddressingEnable;
		public string defaultPlusAddressingFolder = "";

		public bool defaultPreviewAutoPreview = true;
		public bool defaultPreviewUsePreview = true;
		public bool defaultPreviewOnRight = true;
		public bool defaultAutoPopupReminders = true;
		public bool defaultEnableSounds = true;
		public bool defaultSyncPanels = true;

		/// <summary>
		/// This field has no initializer and starts at 0.
		/// </summary>
		public int defaultMessageRefreshRateInSeconds;

		public string defaultSortBy = "InternalDate";
		public bool defaultSortDescending = true;
		public int defaultMessagesPerPage = 20;
		public int defaultUpcomingEventsDuration = 3;
		public string defaultViewMessagesAs = "html";
		public string defaultStartupPage = "today";
		public bool defaultOpenMessageInWindow = true;
		public bool defaultPopupCalendars = true;
		public bool defaultPopupContacts = true;
		public bool defaultPopupNotes = true;
		public bool defaultPopupTasks = true;
		public bool defaultScrollMenu = true;
		public string defaultDictionaryLanguage = "";
		public string defaultComposeMethod = "html";
		public int defaultTextEncoding = 28591;
		public string defaultForwardAs = "normal";
		public int defaultAutoSaveDraftTime = 120000;
		public string defaultHeaderDisplay = "basic";
		public string defaultComposeFont = "Tahoma";
		public string defaultComposeFontSize = "10pt";
		public string defaultReplyMessageIndicator = ">";
		public bool defaultEmbedReplies = true;
		public bool defaultPopupNewMessage = true;
		public bool defaultCloseMessage = true;
		public bool defaultSaveCopyAsSent = true;
		public bool defaultEnableDomainKeySigning = true;
		public string defaultSkin = "Default";

		public DeleteOptionType defaultDeleteOption;
		public bool defaultRequestReceipts;
		public bool defaultDisableGreylisting;
		public bool defaultUserEnablePopRetrieval;

		public AuthenticationType defaultAuthType;
		#endregion

		public bool allowSkinSettingForDomains;
		public bool allowSkinSettingForUsers;
		#endregion
		
		#region Spam-Related Settings
		/// <summary>
		/// The field is declared but unusable. The true argument of Obsolete makes any reference to
		/// it a compile error.
		/// </summary>
		[Obsolete("Verify Sender is no longer a supported option due to its ineffectiveness", true)]
		public bool spamCheckVerifySenderEnabled;

		/// <summary>
		/// Reverse DNS and Bayesian filtering both start enabled, each with weight 10, which equals
		/// spamLevelLowWeight.
		/// </summary>
		public int spamCheckTimeout = 2;

		public bool spamCheckReverseDnsEnabled = true;
		public int spamCheckReverseDnsWeight = 10;
		public bool spamCheckBayesianFilteringEnabled = true;
		public int spamCheckBayesianFilteringWeight = 10;

		public SPF_SettingsData spfSettings = new SPF_SettingsData();
		public DK_SettingsData dkSettings = new DK_SettingsData();

		public bool spamCheckAllowDomainOverride = true;
		public bool spamCheckAllowUserOverride = true;

		/// <summary>
		/// The three spam thresholds rise in steps of 10: 10 for low, 20 for medium and 30 for
		/// high.
		/// </summary>
		public int spamLevelLowWeight = 10;
		public int spamLevelMedWeight = 20;
		public int spamLevelHighWeight = 30;

		/// <summary>
		/// Each level gets its own ContentFilterAction2 instance built with "None", so editing one
		/// level's action does not affect the others.
		/// </summary>
		public ContentFilterAction2 spamLevelLowAction = new ContentFilterAction2("None", "");
		public ContentFilterAction2 spamLevelMedAction = new ContentFilterAction2("None", "");
		public ContentFilterAction2 spamLevelHighAction = new ContentFilterAction2("None", "");

		public int spamMaxMBForBayesianStats = 10;
		public int spamProcessBayesianStatsThreshold = 3000;
		#endregion

		#region DomainKeys
		/// <summary>
		/// Signing starts at 0, verifying at 1, and the key size limit at 1024.
		/// </summary>
		public int dkMaxMessageSign;
		public int dkMaxMessageVerify = 1;
		public int dkMaxKeySize = 1024;
		#endregion

		#region Shared Elements Settings
		/// <summary>
		/// Domain and user statistics are deleted automatically after 13 months by default. The
		/// server statistics option also holds 13 months, but its switch starts false.
		/// </summary>
		public bool statCleanerAutoDeleteServerStats;
		public bool statCleanerAutoDeleteDomainStats = true;
		public bool statCleanerAutoDeleteUserStats = true;
		public int statCleanerAutoDeleteServerStatsMonths = 13;
		public int statCleanerAutoDeleteDomainStatsMonths = 13;
		public int statCleanerAutoDeleteUserStatsMonths = 13;
		#endregion

		#region Auto Cleaner Global Settings
		public bool autoCleanAllowInbox;
		public bool autoCleanAllowDomainOverride = true;
		/// <summary>
		/// This starts as an empty array, not null.
		/// </summary>
		public AutoCleanSetting[] autoCleanGlobalSettings = new AutoCleanSetting[0];
		#endregion

		#region Backup Servers

		public OutboundDeliveryBindingOption outboundDeliveryBinding;
		/// <summary>
		/// This is a non-generic ArrayList, so the type of its elements is not checked when items
		/// are added, and readers must cast each item.
		/// </summary>
		public ArrayList OutboundDeliveryBindings = new ArrayList();
		public string DefaultOutboundDeliveryBinding = "";
		
		#endregion

		#region Events
		/// <summary>
		/// Both lists start empty rather than null.
		/// </summary>
		public List<string> eventGroups = new List<string>();
		public List<AlertProfile> alertProfiles = new List<AlertProfile>();
		#endregion

		/// <summary>
		/// The constructor body is empty. Every default above comes from a field initializer, which
		/// C# runs whenever this constructor is called.
		/// </summary>
		public GlobalMailSettingsData()
		{
			
		}
	}
}
