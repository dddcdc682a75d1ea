using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml.Serialization;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// A domain's settings, kept in domainConfig.xml in the domain's folder.
	/// </summary>
	[Serializable]
	public class DomainSettings
	{
		public bool activeDirectoryIntegration = false;
		public bool allowSkinSettingForUsers;
		public bool allowUnlimitedAutoResponders = true;
		public int altSmtpPort = 0;
		public bool altSmtpPortEnabled = true;
		public bool autoCleanAllowUserOverride = true;
		public bool autoCleanOverrideActive = false;
		public bool bypassForwardBlackList = false;
		public bool bypassGreyListing = false;
		public string catchAll = "";
		public string defaultSkin = "Default";
		public string domainUrl = "";
		public bool enableDomainKeySigning = true;
		public bool enableDomainKeySigning_DA = true;
		public bool enableEmailReports = true;
		public bool enablePopRetrieval = false;
		public List<string> eventGroups = new List<string>();
		public int imapPort = 143;
		public bool isEnabled = true;
		public bool isSmtpAuthRequired = false;
		public bool ldapDisallowOptOut = true;
		public int ldapPort = 389;
		public string listCommandAddress = string.Empty;
		public int maxAliases = 0;
		public int maxBouncesReceivedPerHour = 1000;
		public bool maxBouncesReceivedPerHourEnabled = false;
		public int maxDomainAliases = 0;
		public int maxLists = 0;
		public int maxMailboxSize = 0;
		public int maxMessageSize = 0;
		public int maxMessages = 0;
		public int maxMessagesPerHour = 5000;
		public bool maxMessagesPerHourEnabled = false;
		public int maxPopRetrievalAccounts = 0;
		public int maxRecipients = 0;
		public int maxSize = 0;
		public int maxSmtpOutBandwidthPerHour = 100;
		public bool maxSmtpOutBandwidthPerHourEnabled = false;
		public int maxUsers = 0;
		public int messagePriority = 5;
		public bool messagePriorityEnabled = false;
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
		public int messagePriority_MailingListPriority = 5;
		public bool messagePriority_MailingListPriorityEnabled = false;
		public int messagePriority_SecondRetryPriority = 5;
		public bool messagePriority_SecondRetryPriorityEnabled = false;
		public int messagePriority_SizeThreshold = 2;
		public bool messagePriority_SizeThresholdEnabled = false;
		public int messagePriority_SizeThresholdPriority = 5;
		public bool overrideRedirect = false;
		public int popPort = 110;
		public bool publicAvailability = true;
		public bool redirectOnLogout;
		public List<int> restrictedEvents = new System.Collections.Generic.List<int>();
		public string serverIP = "";
		public bool sharedCalendars = true;
		public bool sharedContacts = true;
		public bool sharedFolders = true;
		public bool sharedGlobalAddressList = true;
		public bool sharedNotes = true;
		public bool sharedTasks = true;
		public bool showCalendar = true;
		public bool showContacts = true;
		public bool showContentFilteringMenu = true;
		public bool showDomainAliasMenu = true;
		public bool showDomainReports = true;
		public bool showListMenu = false;
		public bool showNotes = true;
		public bool showSpamMenu = true;
		public bool showTasks = true;
		public bool showUserReports = true;
		public int smtpPort = 25;
		public int spamCheckBayesianFilteringWeight = 10;
		public bool spamCheckOverrideActive = false;
		public int spamCheckReverseDNSWeight = 10;
		public bool spamForwardOverrideActive = false;
		public int spamLevelHighWeight = 30;
		public int spamLevelLowWeight = 10;
		public int spamLevelMedWeight = 20;
		public bool spamRelayOverrideActive = false;
		public bool syncML = true;
		public string mainDomainAdmin = "";
		public DateTime popupAlertTimeUTC = DateTime.MinValue;
		public EvbeDex.ZallaLio.SPF.SPF_Settings spfSettings = new EvbeDex.ZallaLio.SPF.SPF_Settings();
		public SpamFilter[] spamFilters = new SpamFilter[0];
		[XmlIgnore]
		public CustomVariable[] customVars = new CustomVariable[0];

		/// <summary>
		/// The custom variables as the settings file holds them, each "name=value".
		/// </summary>
		public string[] CustomVariables
		{
			get
			{
				List<string> list = new List<string>();
				foreach (CustomVariable variable in customVars)
					if (variable != null)
						list.Add(variable.name + "=" + variable.val);
				return list.ToArray();
			}
			set
			{
				List<CustomVariable> list = new List<CustomVariable>();
				if (value != null)
					foreach (string item in value)
					{
						int eq = item.IndexOf('=');
						if (eq > 0)
							list.Add(new CustomVariable(item.Substring(0, eq), item.Substring(eq + 1)));
					}
				customVars = list.ToArray();
			}
		}
		public SyncToolLicense[] syncLicense = new SyncToolLicense[0];
		public EvbeDex.ZallaLio.Dk.DK_Settings dkSettings = new EvbeDex.ZallaLio.Dk.DK_Settings();
		public EvbeDex.ZallaLio.Dk.DK_DomainInfo domainKeysSettings = new EvbeDex.ZallaLio.Dk.DK_DomainInfo();
		public ContentFilterGroup[] contentFilterGroups = new ContentFilterGroup[0];
		public ContentFilterAction2 spamLevelLowAction = new ContentFilterAction2(false, "None", "");
		public ContentFilterAction2 spamLevelMedAction = new ContentFilterAction2(false, "None", "");
		public ContentFilterAction2 spamLevelHighAction = new ContentFilterAction2(false, "None", "");
		public AutoCleanSetting[] autoCleanDomainSettings = new AutoCleanSetting[0];
		[XmlIgnore]
		public EmailWhitelist emailWhitelist = new EmailWhitelist();

		/// <summary>
		/// The white-listed senders as the settings file holds them.
		/// </summary>
		public string[] EmailWhitelistItems
		{
			get { return emailWhitelist.Addresses; }
			set { emailWhitelist = new EmailWhitelist(); emailWhitelist.SetList(value ?? new string[0]); }
		}
		public List<EvbeDex.Events.PopupAlertItem> popupAlerts = new List<EvbeDex.Events.PopupAlertItem>();
		public List<EvbeDex.Events.AlertProfile> alertProfiles = new List<EvbeDex.Events.AlertProfile>();
		public UserSettings NewUserDefaultSettings = new UserSettings();
		public List<string> ipAddresses = new List<string>();
		public CatchAllRestrictionLevel caRestrictionLevel = CatchAllRestrictionLevel.autoCatchAllsDisable;
		public RelayForwardSpamType spamForwardOption = RelayForwardSpamType.Default;
		public RelayForwardSpamType spamRelayOption = RelayForwardSpamType.Default;

		/// <summary>
		/// Takes each setting that the global settings hold a default of ("default" + the name,
		/// same type), e.g. maxMessageSize from defaultMaxMessageSize.
		/// </summary>
		public void ApplyDefaults(MailmanSettings globalSettings)
		{
			foreach (FieldInfo field in typeof(DomainSettings).GetFields())
			{
				string name = "default" + char.ToUpperInvariant(field.Name[0]) + field.Name.Substring(1);
				FieldInfo source = typeof(MailmanSettings).GetField(name);
				if (source != null && source.FieldType == field.FieldType && (field.FieldType.IsValueType || field.FieldType == typeof(string)))
					field.SetValue(this, source.GetValue(globalSettings));
			}
		}
	}
}
