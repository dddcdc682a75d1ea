/*
 * Holds one domain's settings as public fields with default values: size and count limits, hourly
 * sending caps, feature visibility flags, ports, spam weights and actions, message priorities and
 * assorted lists. The class has no methods, so each default below is what a new instance carries
 * until a caller assigns something else.
 */
using System;
using EvbeDex.Common;
using System.Collections.Generic;
using EvbeDex.Events;

namespace EvbeDex.ZallaLio.Remoting
{
	[Serializable()]
	public class DomainSettingsData
	{
		public bool allowSkinSettingForUsers = false;

		public bool overrideRedirect = false;

		public bool redirectOnLogout = false;

		public string defaultSkin = "Use Server Default";

		/// <summary>
		/// Every limit from here through maxPopRetrievalAccounts starts at 0; what 0 means is
		/// decided by the code that reads these fields.
		/// </summary>
		public int maxMailboxSize = 0;

		public int maxMessages = 0;

		public int maxMessageSize = 0;

		public int maxRecipients = 0;

		public int maxSize = 0;

		public int maxUsers = 0;

		public int maxAliases = 0;

		public int maxDomainAliases = 0;

		public int maxLists = 0;

		public int maxPopRetrievalAccounts = 0;

		/// <summary>
		/// Each hourly cap has its own Enabled flag, and all three flags default to false, while
		/// the caps themselves default to 5000, 100 and 1000.
		/// </summary>
		public bool maxMessagesPerHourEnabled = false;

		/// <summary>
		/// Determines whether to use up to the maximum out bandwidth per hour.
		/// </summary>
		public bool maxSmtpOutBandwidthPerHourEnabled = false;

		/// <summary>
		/// Determines whether to count emails against the Max Bounces Received per Hour
		/// </summary>
		public bool maxBouncesReceivedPerHourEnabled = false;

		public string domainUrl = "";

		public bool publicAvailability = true;

		public int maxMessagesPerHour = 5000;

		public int maxSmtpOutBandwidthPerHour = 100;

		public int maxBouncesReceivedPerHour = 1000;

		public bool isEnabled = true;

		public bool requireSmtpAuthentication = false;

		public bool altSmtpPortEnabled = true;

		public bool showDomainAliasMenu = true;

		/// <summary>
		/// showListMenu is the only show flag that defaults to false.
		/// </summary>
		public bool showListMenu = false;

		public bool showSpamMenu = true;

		public bool showContentFilteringMenu = true;

		public bool showUserReports = true;

		public bool showDomainReports = true;

		public bool showCalendar = true;

		public bool showContacts = true;

		public bool showNotes = true;

		public bool syncML = true;

		public bool showTasks = true;

		public bool enablePopRetrieval = false;

		public CatchAllRestrictionLevel caRestrictionLevel = CatchAllRestrictionLevel.Disabled;

		public bool enableEmailReports = true;

		public bool enableDomainKeySigning = true;

		public bool enableDomainKeySigning_DA = true;


		/// <summary>
		/// This DK_DomainInfo and dkDomainInfo further down start as two distinct objects.
		/// </summary>
		public DK_DomainInfo domainKeysSettings = new DK_DomainInfo();


		public bool allowUnlimitedAutoResponders = true;

		public bool bypassForwardBlackList = false;

		public bool bypassGreyListing = false;

		public bool ActiveDirectoryIntegration = false;

		public bool LDAP_DisallowOptOut = true;

		public SyncToolLicense[] syncLicense = new SyncToolLicense[0];

		public string catchAll = "";


		public string serverIP = "";

		/// <summary>
		/// The defaults are the standard SMTP, POP3, IMAP and LDAP ports; altSmtpPort starts at 0
		/// even though altSmtpPortEnabled is true.
		/// </summary>
		public int smtpPort = 25;

		public int popPort = 110;

		public int imapPort = 143;

		public int altSmtpPort = 0;

		public int LDAP_Port = 389;

		/// <summary>
		/// Restricted event codes
		/// </summary>
		public System.Collections.Generic.List<int> restrictedEvents = new System.Collections.Generic.List<int>();

		/// <summary>
		/// Sharing of each item kind starts enabled.
		/// </summary>
		public bool sharedCalendars = true;

		public bool sharedContacts = true;

		public bool sharedFolders = true;

		public bool sharedNotes = true;

		public bool sharedTasks = true;

		public bool sharedGlobalAddressList = true;

		/// <summary>
		/// Determines how to handle spam forwarded by the domain.
		/// </summary>
		public RelayForwardSpamType spamForwardOption = RelayForwardSpamType.Medium;

		/// <summary>
		/// Flag determining whether to tag the Spam Forward Option.
		/// </summary>
		public bool spamForwardOverrideActive = false;

		/// <summary>
		/// Determines how to handle relayed spam.
		/// </summary>
		public RelayForwardSpamType spamRelayOption = RelayForwardSpamType.Low;

		/// <summary>
		/// Determines whether to tag the Spam Relay option.
		/// </summary>
		public bool spamRelayOverrideActive = false;

		/// <summary>
		/// Each messagePriority_ value, mostly 5, pairs with an Enabled flag that starts false;
		/// messagePriority_SizeThreshold starts at 2 instead.
		/// </summary>
		public int messagePriority = 5;

		public bool messagePriorityEnabled = false;

		public int messagePriority_MailingListPriority = 5;

		public bool messagePriority_MailingListPriorityEnabled = false;

		public int messagePriority_SizeThreshold = 2;

		public int messagePriority_SizeThresholdPriority = 5;

		public bool messagePriority_SizeThresholdEnabled = false;

		public int messagePriority_AutoResponderPriority = 5;

		public bool messagePriority_AutoResponderPriorityEnabled = false;

		public int messagePriority_BouncePriority = 5;

		public bool messagePriority_BouncePriorityEnabled = false;

		public int messagePriority_EmailReportPriority = 5;

		public bool messagePriority_EmailReportPriorityEnabled = false;

		public int messagePriority_EventEmailPriority = 5;

		public bool messagePriority_EventEmailPriorityEnabled = false;

		public int messagePriority_FirstRetryPriority = 5;

		public bool messagePriority_FirstRetryPriorityEnabled = false;

		public int messagePriority_SecondRetryPriority = 5;

		public bool messagePriority_SecondRetryPriorityEnabled = false;

		/// <summary>
		/// Determines whether to override the server's default for spam checking.
		/// </summary>
		public bool spamCheckOverrideActive = false;
		
		/// <summary>
		/// The three spam levels rise in weight from 10 to 20 to 30, and each has an action below
		/// that starts as "None" with an empty argument.
		/// </summary>
		public int spamLevelLowWeight = 10;

		public int spamLevelMedWeight = 20;

		public int spamLevelHighWeight = 30;

		public int spamCheckBayesianFilteringWeight = 10;

		public int spamCheckReverseDNSWeight = 10;

		public SPF_SettingsData spfSettings = new SPF_SettingsData();

		public DK_SettingsData dkSettings = new DK_SettingsData();

		public DK_DomainInfo dkDomainInfo = new DK_DomainInfo();

		public ContentFilterAction2 spamLevelLowAction = new ContentFilterAction2( "None", "" );

		public ContentFilterAction2 spamLevelMedAction = new ContentFilterAction2( "None", "" );

		public ContentFilterAction2 spamLevelHighAction = new ContentFilterAction2( "None", "" );
		
		public bool autoCleanOverrideActive = false;

		public bool autoCleanAllowUserOverride = true;

		/// <summary>
		/// Array and list fields start empty rather than null, so they can be enumerated on a new
		/// instance without a null check.
		/// </summary>
		public AutoCleanSetting[] autoCleanDomainSettings = new AutoCleanSetting[0];

		public string listCommandAddress = string.Empty;

		public CustomVariableData[] customVars = new CustomVariableData[0];

		public ContentFilterRule[] contentFilterRules = new ContentFilterRule[0];

		public IPAccessData[] ipAccessList = new IPAccessData[0];

		public SpamCheckData[] spamChecks = new SpamCheckData[0];

		public string[] whitelistAddresses = new string[0];

		public string[] whitelistDomains = new string[0];

		public List<String> eventGroups = new List<String>();

		public List<AlertProfile> alertProfiles = new List<AlertProfile>();
	}
}
