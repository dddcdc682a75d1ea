using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Xml.Serialization;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// The server's global settings, kept in mailConfig.xml in the data folder. A fresh folder
	/// starts from the values below; paths left empty are folders of the data folder.
	/// </summary>
	[Serializable]
	public class MailmanSettings
	{
		#region fields

		public string DefaultOutboundDeliveryBinding = "";
		public bool EnforceSMTPAuth;
		public int LDAP_CommandIdleTimeout = 10;
		public bool LDAP_DisallowOptOut = true;
		public int LDAP_LogLevel = 1000;
		public int LDAP_Port = 389;
		public int LDAP_SessionIdleTimeout = 60;
		public int LogLevel = 1000;
		public int MaxBadConsecutiveRecipients = 20;
		public ArrayList OutboundDeliveryBindings = new ArrayList();
		public string ResolvedDns1 = "";
		public string ResolvedDns2 = "";
		public bool SubEnabled;
		public int SubPort = 587;
		public string SubPortIP = "";
		public bool allowDomainsToOverrideUrl;
		public bool allowSkinSettingForDomains;
		public bool allowSystemResponsesToCatchallMessages;
		public bool archiveAllIncomingMessages;
		public bool archiveAllOutgoingMessages;
		public string archivePath = "";
		public bool autoCleanAllowDomainOverride = true;
		public bool autoCleanAllowInbox;
		public int bounceDNSErrorsAfterXAttempts = 2;
		public bool bounceOutgoingBlocks = false;
		public bool defaultAllowUnlimitedAutoResponders = true;
		public int defaultAltSmtpPort;
		public bool defaultAltSmtpPortEnabled = true;
		public bool defaultAutoPopupReminders = true;
		public int defaultAutoSaveDraftTime = 120000;
		public bool defaultBlockImages;
		public bool defaultBypassForwardBlackList;
		public bool defaultBypassGreyListing;
		public bool defaultCloseMessage = true;
		public string defaultComposeFont = "Tahoma";
		public string defaultComposeFontSize = "10pt";
		public string defaultComposeMethod = "html";
		public bool defaultDeleteMailOnForward;
		public string defaultDictionaryLanguage = "";
		public bool defaultDisableGreylisting;
		public bool defaultDisableReminders;
		public bool defaultEmbedReplies = true;
		public bool defaultEnableDomainKeySigning = true;
		public bool defaultEnableDomainKeys = true;
		public bool defaultEnableEmailReports = true;
		public bool defaultEnablePopRetrieval;
		public bool defaultEnableSounds = true;
		public string defaultForwardAs = "normal";
		public string defaultForwardingAddress = "";
		public string defaultHeaderDisplay = "basic";
		public bool defaultHideFromLdap;
		public int defaultImapPort = 143;
		public bool defaultLockPassword;
		public int defaultMailboxSize = 100;
		public int defaultMaxAliases;
		public int defaultMaxBouncesReceivedPerHour = 1000;
		public bool defaultMaxBouncesReceivedPerHourEnabled;
		public int defaultMaxDomainAliases;
		public int defaultMaxDomainSize;
		public int defaultMaxLists;
		public int defaultMaxMailboxSize;
		public int defaultMaxMessageSize = 30720;
		public int defaultMaxMessagesPerHour = 5000;
		public bool defaultMaxMessagesPerHourEnabled;
		public int defaultMaxPopRetrievalAccounts;
		public int defaultMaxRecipients;
		public int defaultMaxSmtpOutBandwidthPerHour = 100;
		public bool defaultMaxSmtpOutBandwidthPerHourEnabled;
		public int defaultMaxUsers;
		public int defaultMessagePriority = 5;
		public bool defaultMessagePriorityEnabled;
		public int defaultMessagePriority_AutoResponderPriority = 5;
		public bool defaultMessagePriority_AutoResponderPriorityEnabled;
		public int defaultMessagePriority_BouncePriority = 5;
		public bool defaultMessagePriority_BouncePriorityEnabled;
		public int defaultMessagePriority_EmailReportPriority = 5;
		public bool defaultMessagePriority_EmailReportPriorityEnabled;
		public int defaultMessagePriority_EventEmailPriority = 5;
		public bool defaultMessagePriority_EventEmailPriorityEnabled;
		public int defaultMessagePriority_FirstRetryPriority = 5;
		public bool defaultMessagePriority_FirstRetryPriorityEnabled;
		public int defaultMessagePriority_MailingListPriority = 5;
		public bool defaultMessagePriority_MailingListPriorityEnabled;
		public int defaultMessagePriority_SecondRetryPriority = 5;
		public bool defaultMessagePriority_SecondRetryPriorityEnabled;
		public int defaultMessagePriority_SizeThreshold = 2;
		public bool defaultMessagePriority_SizeThresholdEnabled;
		public int defaultMessagePriority_SizeThresholdPriority = 5;
		public int defaultMessageRefreshRateInSeconds;
		public int defaultMessagesPerPage = 20;
		public bool defaultOpenMessageInWindow = true;
		public bool defaultPlusAddressingEnable;
		public string defaultPlusAddressingFolder = "";
		public int defaultPopPort = 110;
		public bool defaultPopupCalendars = true;
		public bool defaultPopupContacts = true;
		public bool defaultPopupNewMessage = true;
		public bool defaultPopupNotes = true;
		public bool defaultPopupTasks = true;
		public bool defaultPreviewAutoPreview = true;
		public bool defaultPreviewOnRight = true;
		public bool defaultPreviewUsePreview = true;
		public string defaultReplyMessageIndicator = ">";
		public bool defaultRequestReceipts;
		public List<int> defaultRestrictedEvents = new List<int>();
		public bool defaultSaveCopyAsSent = true;
		public bool defaultScrollMenu = true;
		public bool defaultSharedCal;
		public bool defaultSharedContact;
		public bool defaultSharedFolder;
		public bool defaultSharedGAL;
		public bool defaultSharedNotes;
		public bool defaultSharedTasks;
		public bool defaultShowCalendar = true;
		public bool defaultShowContacts = true;
		public bool defaultShowContentFilteringMenu = true;
		public bool defaultShowDomainAliasMenu = true;
		public bool defaultShowDomainReports = true;
		public bool defaultShowListMenu;
		public bool defaultShowNotes = true;
		public bool defaultShowSpamMenu = true;
		public bool defaultShowTasks = true;
		public bool defaultShowUserReports = true;
		public string defaultSkin = "Default";
		public bool defaultSmtpAuthenticationRequired;
		public int defaultSmtpPort = 25;
		public string defaultSortBy = "InternalDate";
		public bool defaultSortDescending = true;
		public string defaultStartupPage = "today";
		public bool defaultSyncML = true;
		public bool defaultSyncPanels = true;
		public int defaultTextEncoding = 28591;
		public int defaultTimeZoneIndex = -1;
		public int defaultUpcomingEventsDuration = 3;
		public bool defaultUserEnablePopRetrieval;
		public string defaultViewMessagesAs = "html";
		public string defaultWindowsDomainName = "";
		public int deliveryCommandTimeout = 60;
		public int deliveryLogLevel = 1000;
		public bool disableOriginatingIP;
		public bool disablePassStrength;
		public int dkMaxKeySize = 1024;
		public int dkMaxMessageSign;
		public int dkMaxMessageVerify = 1;
		public string dns1 = "";
		public string dns2 = "";
		public bool enableAsSmarthost;
		public List<string> eventGroups = new List<string>();
		public int eventsLogLevel = 1000;
		public bool fallbackToPrimary = true;
		public int greyList_BlockPeriodInMinutes = 15;
		public bool greyList_Enabled;
		public int greyList_PassedMessageExpirationInMinutes = 360;
		public int greyList_RecordExpirationInDays = 36;
		public bool greyList_Smarthost = true;
		public bool greyList_UserOverrideEnabled;
		public string hostName = "";
		public int imapCommandIdleTimeoutInMinutes = 30;
		public int imapConnections = 1000;
		public string imapHelloMessage = "";
		public bool imapIdle;
		public int imapIdleConnections = 500;
		public int imapLogLevel = 1000;
		public int imapMaxBadCommands = 5;
		public List<string> ipHostnameMaps = new List<string>();
		public bool isBeta = false;
		public string licenseKey = "";
		public bool logCleaningEnabled;
		public int logCleaningInterval;
		public string logPath = "";
		public int mailboxCacheTimeout = 10;
		public int maxMessageSizeInMB = 30;
		public int maxPopRetrievalThreads = 10;
		public int maxPopThreads = 10;
		public int maxRelayThreads = 30;
		public int maxSmtpThreads = 10;
		public int maxSpamThreads = 30;
		public int maxUsers = 10;
		public int messageCacheTimeout = 5;
		public int messageIDLogLevel = 1000;
		public string oldLicenseKey = "";
		public bool passCapital;
		public int passLength = 5;
		public bool passLengthEnabled = true;
		public bool passLower;
		public bool passNotUsername = true;
		public bool passNumber;
		public bool passSymbol;
		public int popCommandIdleTimeoutInMinutes = 2;
		public string popHelloMessage = "";
		public int popLogLevel = 1000;
		public int popMaxBadCommands = 5;
		public string popRetrievalDownloadPath = "";
		public int popRetrievalInterval = 10;
		public int popRetrievalLogLevel = 1000;
		public string postMasterMailbox = "";
		public bool redirectOnLogout;
		public bool relay = true;
		public string relayGateway = "";
		public int relayInterval = 15000;
		public string relayRetryTimes = "15, 30, 60, 90";
		public int relayToGatewayOnRetry = -1;
		public string rootMailPath = "";
		public int rowsPerPage = 20;
		public bool runExecutableOnSpoolMessages;
		public string serverUrl = "";
		public bool showNewFeatures3_5 = true;
		public bool sideBarHelpEnabled = true;
		public bool skipIntraDomainSpamFiltering = false;
		public bool skipSmtpWhiteListedIPSpamCheck = false;
		public bool smtpAuthBypassRelay = true;
		public int smtpCommandIdleTimeout = 80;
		public bool smtpEnableExpn;
		public bool smtpEnableVrfy;
		public string smtpHelloMessage = "";
		public int smtpLogLevel = 1000;
		public int smtpMaxBadCommands = 5;
		public int smtpMaxHopCount = 20;
		public bool smtpNoAuthLogin;
		public int smtpSessionTimeout = 15;
		public bool smtpSessionTimeoutEnabled;
		public bool spamCheckAllowDomainOverride = true;
		public bool spamCheckAllowUserOverride = true;
		public bool spamCheckBayesianFilteringEnabled = true;
		public int spamCheckBayesianFilteringWeight = 10;
		public bool spamCheckClamDEnabled = false;
		public int spamCheckClamDFailuresBeforeRestart = 5;
		public string spamCheckClamDIP = "127.0.0.1";
		public int spamCheckClamDPort = 3310;
		public bool spamCheckClamDRemote = false;
		public int spamCheckClamDTimeout = 10000;
		public DateTime spamCheckClamDVirusDefs = DateTime.MinValue;
		public bool spamCheckCustomHeaders = false;
		public bool spamCheckDecludeEnabled = false;
		public bool spamCheckDecludeEnabledOut = false;
		public int spamCheckDecludeRecommendedWeight_High = 30;
		public int spamCheckDecludeRecommendedWeight_Low = 10;
		public int spamCheckDecludeRecommendedWeight_Medium = 20;
		public bool spamCheckOutBayesianFilteringEnabled = false;
		public bool spamCheckOutCustomHeaders = false;
		public bool spamCheckReverseDnsEnabled = true;
		public bool spamCheckReverseDnsOutgoingSmtpEnabled = false;
		public bool spamCheckReverseDnsSmtpEnabled = false;
		public int spamCheckReverseDnsWeight = 10;
		public int spamCheckSpamAssassinAttempts = 5;
		public int spamCheckSpamAssassinCheckTimeout = 60000;
		public bool spamCheckSpamAssassinEnabled = false;
		public bool spamCheckSpamAssassinEnabledOut = false;
		public int spamCheckSpamAssassinFailuresBeforeRestart = 5;
		public string spamCheckSpamAssassinIP = "127.0.0.1";
		public int spamCheckSpamAssassinMaxSize = 10;
		public bool spamCheckSpamAssassinMultithread = false;
		public int spamCheckSpamAssassinPort = 783;
		public int spamCheckSpamAssassinRecommendedWeight_High = 30;
		public int spamCheckSpamAssassinRecommendedWeight_Low = 10;
		public int spamCheckSpamAssassinRecommendedWeight_Medium = 20;
		public int spamCheckSpamAssassinTimeout = 10;
		public int spamCheckTimeout = 2;
		public int spamLevelHighWeight = 30;
		public int spamLevelLowWeight = 10;
		public int spamLevelMedWeight = 20;
		public int spamMaxMBForBayesianStats = 10;
		public int spamOutgoingBlockThreshold = 30;
		public bool spamOutgoingSpamBlockingEnabled = false;
		public int spamProcessBayesianStatsThreshold = 3000;
		public int spamSmtpBlockThreshold = 30;
		public bool spamSmtpBlockingEnabled = false;
		public string spoolExecutableCmdLine = "";
		public int spoolExecutableTimeOut = 5;
		public bool spoolExecutableVisible;
		public string spoolPath = "";
		public int spoolSubSpools;
		public bool statCleanerAutoDeleteDomainStats = true;
		public int statCleanerAutoDeleteDomainStatsMonths = 13;
		public bool statCleanerAutoDeleteServerStats;
		public int statCleanerAutoDeleteServerStatsMonths = 13;
		public bool statCleanerAutoDeleteUserStats = true;
		public int statCleanerAutoDeleteUserStatsMonths = 13;
		public int syncMLLogLevel = 1000;
		public bool syncMLServiceEnabled = true;
		public bool useProcFolder = false;
		public bool virusCommandEnabled;
		public string virusCommandPath = "";
		public string virusQuarentineDirectory = "";
		public int welcomeWizardProgress;

		public string sysAdminUserName = "admin";
		public string sysAdminPassword = "admin";
		public string Activation = "";
		public bool BetaVersion;
		public DateTime BetaExpiration = DateTime.MaxValue;
		public bool IsLiteVersion;
		public int functionality;
		public bool LDAP_RunService = true;
		public bool runSmtp = true;
		public bool runPop = true;
		public bool runImap = true;
		public bool runSpool = true;
		public bool runPopRetrieval = true;
		public int archivedDataLimitInMB = 100;
		public bool bypassDnsCache;
		public bool globalFilter_EnableSubjectFilter;
		public string globalFilter_SubjectSearchText = "";
		public string lastAlertedVersion = "";
		public int maxDomains = 1;
		public string smtpResponseCode_mailboxSizeExceeded = "552";
		public string spamAssassinCommandLineArgs = "";
		public DateTime statCleanerLastCompletionDate = DateTime.MinValue;
		public DateTime popupAlertTimeUTC = DateTime.MinValue;
		public List<EvbeDex.Events.PopupAlertItem> popupAlerts = new List<EvbeDex.Events.PopupAlertItem>();
		public List<EvbeDex.Events.AlertProfile> alertProfiles = new List<EvbeDex.Events.AlertProfile>();
		public List<string> usedReminderIDs = new List<string>();
		public string[] greyListBypass = new string[0];
		[XmlIgnore]
		public Queue<Spam1.SpamAssassinVars> spamAssassinServers = new Queue<Spam1.SpamAssassinVars>();

		/// <summary>
		/// The SpamAssassin servers as the settings file holds them, each "name|ip|port|multithread|enabled".
		/// </summary>
		public string[] SpamAssassinServerItems
		{
			get
			{
				List<string> list = new List<string>();
				lock (spamAssassinServers)
					foreach (Spam1.SpamAssassinVars server in spamAssassinServers)
						list.Add(string.Join("|", new string[] { server.SpamAssassinServerName, server.SpamAssassinIP, server.SpamAssassinPort.ToString(), server.SpamAssassinMultithread.ToString(), server.Enabled.ToString() }));
				return list.ToArray();
			}
			set
			{
				Queue<Spam1.SpamAssassinVars> queue = new Queue<Spam1.SpamAssassinVars>();
				if (value != null)
					foreach (string item in value)
					{
						string[] parts = item.Split('|');
						int port;
						bool multi, enabled;
						if (parts.Length < 5 || !int.TryParse(parts[2], out port))
							continue;
						bool.TryParse(parts[3], out multi);
						bool.TryParse(parts[4], out enabled);
						queue.Enqueue(new Spam1.SpamAssassinVars(parts[0], parts[1], port, multi, enabled, DateTime.MinValue));
					}
				spamAssassinServers = queue;
			}
		}

		/// <summary>
		/// The next SpamAssassin server in turn, enabled ones first; with none listed, the single
		/// server of spamCheckSpamAssassinIP and Port.
		/// </summary>
		[XmlIgnore]
		public Spam1.SpamAssassinVars spamCheckSpamAssassinServer
		{
			get
			{
				Queue<Spam1.SpamAssassinVars> queue = spamAssassinServers;
				lock (queue)
				{
					for (int i = 0; i < queue.Count; i++)
					{
						Spam1.SpamAssassinVars server = queue.Dequeue();
						queue.Enqueue(server);
						if (server.Enabled)
							return server;
					}
				}
				Spam1.SpamAssassinVars single = singleSpamAssassinServer;
				if (single == null || single.SpamAssassinIP != spamCheckSpamAssassinIP || single.SpamAssassinPort != spamCheckSpamAssassinPort)
					singleSpamAssassinServer = single = new Spam1.SpamAssassinVars("", spamCheckSpamAssassinIP, spamCheckSpamAssassinPort, spamCheckSpamAssassinMultithread, spamCheckSpamAssassinEnabled, DateTime.MinValue);
				single.SpamAssassinMultithread = spamCheckSpamAssassinMultithread;
				single.Enabled = spamCheckSpamAssassinEnabled;
				return single;
			}
		}

		private Spam1.SpamAssassinVars singleSpamAssassinServer;

		/// <summary>
		/// Each read gives the next of all the listed SpamAssassin servers in turn; null when none is listed.
		/// </summary>
		[XmlIgnore]
		public Spam1.SpamAssassinVars spamCheckSpamAssassinServerAll
		{
			get
			{
				Queue<Spam1.SpamAssassinVars> queue = spamAssassinServers;
				lock (queue)
				{
					if (queue.Count == 0)
						return null;
					Spam1.SpamAssassinVars server = queue.Dequeue();
					queue.Enqueue(server);
					return server;
				}
			}
		}
		public List<CustomHeaderRule> customHeadersRules = new List<CustomHeaderRule>();
		public EvbeDex.ZallaLio.SPF.SPF_Settings spfSettings = new EvbeDex.ZallaLio.SPF.SPF_Settings();
		public SpamCheck[] SpamChecks = new SpamCheck[] { new SpamCheck("Bayesian Filtering", ""), new SpamCheck("Reverse Dns Lookup", "") };
		[XmlIgnore]
		public Ip4rLookup[] spamIp4rLookups = new Ip4rLookup[0];

		/// <summary>
		/// The IP lookup lists as the settings file holds them, each
		/// "name|lookupDomain|description|weight|enabled|smtpEnabled|smtpEnabledOut".
		/// </summary>
		public string[] Ip4rLookupItems
		{
			get
			{
				List<string> list = new List<string>();
				foreach (Ip4rLookup lookup in spamIp4rLookups)
					list.Add(string.Join("|", new string[] { lookup.name, lookup.lookupDomain, lookup.description, lookup.weight.ToString(), lookup.enabled.ToString(), lookup.smtpEnabled.ToString(), lookup.smtpEnabledOut.ToString() }));
				return list.ToArray();
			}
			set
			{
				List<Ip4rLookup> list = new List<Ip4rLookup>();
				if (value != null)
					foreach (string item in value)
					{
						string[] parts = item.Split('|');
						if (parts.Length < 7)
							continue;
						Ip4rLookup lookup = new Ip4rLookup(parts[0], parts[1], parts[2]);
						int.TryParse(parts[3], out lookup.weight);
						bool.TryParse(parts[4], out lookup.enabled);
						bool.TryParse(parts[5], out lookup.smtpEnabled);
						bool.TryParse(parts[6], out lookup.smtpEnabledOut);
						list.Add(lookup);
					}
				spamIp4rLookups = list.ToArray();
			}
		}
		private DomainForwarding forwarding;

		/// <summary>
		/// The domain forwarding table, kept in domainForwarding.xml in the data folder.
		/// </summary>
		[XmlIgnore]
		public DomainForwarding domainForwarding
		{
			get
			{
				if (forwarding == null)
					forwarding = File.Exists(DomainForwardingFilePath) ? DomainForwardingXml.Load(DomainForwardingFilePath) : new DomainForwarding();
				return forwarding;
			}
			set { forwarding = value; }
		}

		private static string DomainForwardingFilePath { get { return Path.Combine(DataManager.mailRootPath, "domainForwarding.xml"); } }

		public void SaveDomainForwarding()
		{
			DomainForwardingXml.Save(DomainForwardingFilePath, domainForwarding);
		}
		public List<GatewayIP> gatewayIPs = new List<GatewayIP>();
		private string[] skipIPs;

		/// <summary>
		/// The gateway addresses (gatewayIPs) to skip when reading a message's sender address; set to
		/// null to have it taken from gatewayIPs again.
		/// </summary>
		[XmlIgnore]
		public string[] SkipIPs
		{
			get
			{
				string[] ips = skipIPs;
				if (ips == null)
				{
					List<string> list = new List<string>();
					foreach (GatewayIP gateway in gatewayIPs)
						if (gateway != null && !string.IsNullOrEmpty(gateway.IP))
							list.Add(gateway.IP.Trim());
					skipIPs = ips = list.ToArray();
				}
				return ips;
			}
			set { skipIPs = value; }
		}
		public EvbeDex.ZallaLio.Dk.DK_Settings dkSettings = new EvbeDex.ZallaLio.Dk.DK_Settings();
		public DnsLookupOption dnsLookupType = DnsLookupOption.normal;
		private MessageArchiveRule[] archiveRules = new MessageArchiveRule[0];
		private Hashtable archiveRuleHT = new Hashtable();

		/// <summary>
		/// The archive rules; setting them sets DomainArchiveRuleHT (rule by domain) up anew.
		/// </summary>
		public MessageArchiveRule[] domainArchiveRules
		{
			get { return archiveRules; }
			set
			{
				archiveRules = value ?? new MessageArchiveRule[0];
				Hashtable table = new Hashtable();
				foreach (MessageArchiveRule rule in archiveRules)
					if (rule != null)
						table[MessageArchiveRule.GetHashKey(rule.domain)] = rule;
				archiveRuleHT = table;
			}
		}

		[XmlIgnore]
		public Hashtable DomainArchiveRuleHT { get { return archiveRuleHT; } }
		public ContentFilterAction2 spamLevelLowAction = new ContentFilterAction2(false, "None", "");
		public ContentFilterAction2 spamLevelMedAction = new ContentFilterAction2(false, "None", "");
		public ContentFilterAction2 spamLevelHighAction = new ContentFilterAction2(false, "None", "");

		/// <summary>
		/// The system notifications of this run (Notification by ID); they are not saved.
		/// </summary>
		[XmlIgnore]
		public Hashtable Notifications = new Hashtable();
		public AutoCleanSetting[] autoCleanGlobalSettings = new AutoCleanSetting[0];

		[XmlArrayItem(typeof(IPAccess))]
		public ArrayList smtpIPAccessList = new ArrayList();
		[XmlArrayItem(typeof(IPAccess))]
		public ArrayList popIPAccessList = new ArrayList();
		[XmlArrayItem(typeof(IPAccess))]
		public ArrayList imapIPAccessList = new ArrayList();
		[XmlArrayItem(typeof(IPAccess))]
		public ArrayList LDAP_IPAccessList = new ArrayList();
		[XmlArrayItem(typeof(IPAccess))]
		public ArrayList GreyList_IPAccessList = new ArrayList();
		public TemporaryIPBlocking[] TempBlocking_DosSmtp = new TemporaryIPBlocking[0];
		public TemporaryIPBlocking[] TempBlocking_DosPop = new TemporaryIPBlocking[0];
		public TemporaryIPBlocking[] TempBlocking_DosImap = new TemporaryIPBlocking[0];
		public TemporaryIPBlocking[] TempBlocking_DosLdap = new TemporaryIPBlocking[0];
		public TemporaryIPBlocking[] TempBlocking_EmailHarvest = new TemporaryIPBlocking[0];
		public TemporaryIPBlocking[] TempBlocking_InternalSpam = new TemporaryIPBlocking[0];
		private SMTPAuthBypassMS[] authBypassList = new SMTPAuthBypassMS[0];
		private SmtpAuthBypassManager authBypassManager = new SmtpAuthBypassManager();
		[XmlIgnore]
		public BlackList forwardBlackList = new BlackList();

		/// <summary>
		/// The domains forwarding to which is refused, as the settings file holds them.
		/// </summary>
		public string[] ForwardBlackListItems
		{
			get { return forwardBlackList.Items; }
			set { forwardBlackList = new BlackList(value ?? new string[0]); }
		}

		/// <summary>
		/// Addresses (or "low-high" ranges) that may send without SMTP authentication; setting the
		/// list sets smtpAuthBypassManager up anew.
		/// </summary>
		public SMTPAuthBypassMS[] smtpAuthBypassList
		{
			get { return authBypassList; }
			set
			{
				authBypassList = value ?? new SMTPAuthBypassMS[0];
				SmtpAuthBypassManager manager = new SmtpAuthBypassManager();
				foreach (SMTPAuthBypassMS item in authBypassList)
					if (item != null && !string.IsNullOrEmpty(item.address))
						manager.Add(item.address.Trim());
				authBypassManager = manager;
			}
		}

		[XmlIgnore]
		public SmtpAuthBypassManager smtpAuthBypassManager { get { return authBypassManager; } }

		public string[] smarthostServers = new string[0];
		[XmlIgnore]
		public KillListManager killListManager = new KillListManager();

		/// <summary>
		/// The kill list as the settings file holds it.
		/// </summary>
		public KillListItem[] KillListItems
		{
			get { return (KillListItem[])killListManager.KillList.ToArray(typeof(KillListItem)); }
			set { killListManager.KillList = new ArrayList(value ?? new KillListItem[0]); }
		}

		[XmlIgnore]
		public Smarthost smarthost { get { return new Smarthost(this); } }

		private IPAccessManager accessSmtp, accessPop, accessImap, accessLdap, accessEmailHarvesting;

		/// <summary>
		/// The access managers of the services, over the access lists and blocking rules above.
		/// </summary>
		[XmlIgnore]
		public IPAccessManager AccessManagers_Smtp
		{
			get { return accessSmtp ?? (accessSmtp = new IPAccessManager(() => smtpIPAccessList, () => TempBlocking_DosSmtp)); }
		}

		[XmlIgnore]
		public IPAccessManager AccessManagers_Pop
		{
			get { return accessPop ?? (accessPop = new IPAccessManager(() => popIPAccessList, () => TempBlocking_DosPop)); }
		}

		[XmlIgnore]
		public IPAccessManager AccessManagers_Imap
		{
			get { return accessImap ?? (accessImap = new IPAccessManager(() => imapIPAccessList, () => TempBlocking_DosImap)); }
		}

		[XmlIgnore]
		public IPAccessManager AccessManagers_Ldap
		{
			get { return accessLdap ?? (accessLdap = new IPAccessManager(() => LDAP_IPAccessList, () => TempBlocking_DosLdap)); }
		}

		/// <summary>
		/// Counts attempts on unknown recipients; the SMTP access list's entries apply to it too.
		/// </summary>
		[XmlIgnore]
		public IPAccessManager AccessManagers_EmailHarvesting
		{
			get { return accessEmailHarvesting ?? (accessEmailHarvesting = new IPAccessManager(() => smtpIPAccessList, () => TempBlocking_EmailHarvest)); }
		}
		public SSLSettings sslSettings = new SSLSettings();
		[XmlIgnore]
		public GatewayCollection gatewayCollection = new GatewayCollection();
		public AutoResponseRestrictionLevel arRestrictionLevel = AutoResponseRestrictionLevel.NoWarnings;
		public CatchAllRestrictionLevel caRestrictionLevel = CatchAllRestrictionLevel.autoCatchAllsDisable;
		public CatchAllRestrictionLevel defaultCaRestrictionLevel = CatchAllRestrictionLevel.autoCatchAllsDisable;
		public ContentFilterBounceRestrictionLevel cfBounceRestrictionLevel = ContentFilterBounceRestrictionLevel.NoWarnings;
		public AuthenticationType defaultAuthType = AuthenticationType.SMTPAuth;
		public DeleteOptionType defaultDeleteOption = DeleteOptionType.Default;
		public RelayForwardSpamType defaultSpamForwardOption = RelayForwardSpamType.Default;
		public RelayForwardSpamType defaultSpamRelayOption = RelayForwardSpamType.Default;
		public RelayForwardSpamType spamForwardOption = RelayForwardSpamType.Default;
		public RelayForwardSpamType spamRelayOption = RelayForwardSpamType.Default;
		public DoubleBounceOption doubleBounceOption = DoubleBounceOption.Drop;
		public OutboundDeliveryBindingOption outboundDeliveryBinding = OutboundDeliveryBindingOption.PrimaryIP;
		public RelayOption relayOption = RelayOption.only_with_authentication;
		public VirusActionOption virusAction = VirusActionOption.None;
		public VirusScannerType virusScanner = VirusScannerType.none;

		#endregion

		/// <summary>
		/// The largest message in bytes (maxMessageSizeInMB).
		/// </summary>
		public int maxMessageSizeInBytes { get { return maxMessageSizeInMB * 1048576; } }

		/// <summary>
		/// The gateways as the settings file holds them.
		/// </summary>
		public Gateway[] Gateways
		{
			get { return gatewayCollection.Gateways; }
			set
			{
				gatewayCollection = new GatewayCollection();
				if (value != null)
					foreach (Gateway gateway in value)
						gatewayCollection.AddGateway(gateway);
			}
		}

		/// <summary>
		/// The host name to greet with on a local address: the ipHostnameMaps entry "ip=hostname"
		/// for the address, else hostName.
		/// </summary>
		/// <summary>
		/// The host name mapped to a local IP address given as text.
		/// </summary>
		public string GetHostName(string ip)
		{
			IPAddress address;
			return GetHostName(IPAddress.TryParse(ip, out address) ? new IPEndPoint(address, 0) : null);
		}

		public string GetHostName(EndPoint localEndPoint)
		{
			IPEndPoint ipEndPoint = localEndPoint as IPEndPoint;
			if (ipEndPoint != null && ipHostnameMaps != null)
			{
				string ip = ipEndPoint.Address.ToString();
				foreach (string map in ipHostnameMaps)
				{
					string[] parts = map.Split('=');
					if (parts.Length == 2 && parts[0].Trim() == ip && parts[1].Trim().Length > 0)
						return parts[1].Trim();
				}
			}
			return hostName;
		}

		/// <summary>
		/// The addresses of this machine.
		/// </summary>
		[XmlIgnore]
		public IPAddress[] LocalIpList
		{
			get
			{
				List<IPAddress> list = new List<IPAddress>();
				list.Add(IPAddress.Loopback);
				try
				{
					foreach (IPAddress address in Dns.GetHostAddresses(Dns.GetHostName()))
						if (!list.Contains(address))
							list.Add(address);
				}
				catch { }
				return list.ToArray();
			}
		}

		/// <summary>
		/// Drops the licence: the key and activation are cleared and saved.
		/// </summary>
		public void Deactivate()
		{
			oldLicenseKey = licenseKey;
			licenseKey = "";
			Activation = "";
			Save();
		}

		/// <summary>
		/// Fills the paths left empty with folders of the data folder; the domains' root (rootMailPath, which holds
		/// Domains) is the data folder itself.
		/// </summary>
		public void SetDefaultPaths()
		{
			if (string.IsNullOrEmpty(logPath))
				logPath = Path.Combine(DataManager.mailRootPath, "Logs");
			if (string.IsNullOrEmpty(spoolPath))
				spoolPath = Path.Combine(DataManager.mailRootPath, "Spool");
			if (!Directory.Exists(spoolPath))
				Directory.CreateDirectory(spoolPath);
			if (string.IsNullOrEmpty(rootMailPath))
				rootMailPath = DataManager.mailRootPath;
			if (string.IsNullOrEmpty(popRetrievalDownloadPath))
				popRetrievalDownloadPath = Path.Combine(DataManager.mailRootPath, "PopRetrieval");
			if (string.IsNullOrEmpty(archivePath))
				archivePath = Path.Combine(DataManager.mailRootPath, "Archive");
			if (string.IsNullOrEmpty(hostName))
				hostName = Dns.GetHostName();
		}

		public static MailmanSettings Load()
		{
			MailmanSettings settings = DataManager.LoadXml(DataManager.SettingsFilePath, typeof(MailmanSettings)) as MailmanSettings;
			if (settings == null)
				settings = new MailmanSettings();
			settings.SetDefaultPaths();
			return settings;
		}

		public void Save()
		{
			DataManager.SaveXml(DataManager.SettingsFilePath, this);
		}
	}
}
