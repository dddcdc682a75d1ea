using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// A user's mail settings, kept with the user in the domain's users.xml.
	/// </summary>
	[Serializable]
	public class UserSettings
	{
		public bool autoCleanOverrideActive = false;
		public bool autoPopupReminders = true;
		public bool autoRespondOnDirectMailOnly = false;
		public int autoSaveDraftTime = 120000;
		public bool blockImages = false;
		public bool closeMessage = true;
		public string composeFont = "Tahoma";
		public string composeFontSize = "10pt";
		public string composeMethod = "html";
		public string defaultSkin = "Default";
		public bool deleteMailOnForward = false;
		public string dictionaryLanguage = "";
		public bool disableGreylisting = false;
		public bool disableReminders = false;
		public bool embedReplies = true;
		public bool enableAnimations = true;
		public bool enableDomainKeySigning = true;
		public bool enableSounds = true;
		public List<string> eventGroups = new List<string>();
		public string forwardAs = "normal";
		public HeaderDisplayOptions headerDisplay = HeaderDisplayOptions.Basic;
		public bool isEnabled = true;
		public bool lockPassword;
		public int maxMessagesSentPerHour = 1000;
		public bool maxMessagesSentPerHourEnabled = false;
		public int maxSmtpOutBandwidthPerHour = 100;
		public bool maxSmtpOutBandwidthPerHourEnabled = false;
		public int messageRefreshRateInSeconds = 0;
		public int messagesPerPage = 20;
		public bool openMessageInWindow = true;
		public bool plusAddressingEnabled = false;
		public string plusAddressingFolder = "";
		public bool popupCalendars = true;
		public bool popupContacts = true;
		public bool popupNewMessage = true;
		public bool popupNotes = true;
		public bool popupTasks = true;
		public bool previewAutoPreview = true;
		public int previewLines;
		public bool previewOnRight = true;
		public bool previewUsePreview = true;
		public string replyMessageIndicator = ">";
		public string replyToAddress = string.Empty;
		public bool requestReceipts = false;
		public bool saveCopyAsSent = true;
		public bool scrollMenu = true;
		public bool seenWelcome = false;
		public string signature = "";
		public MessageSortingOptions sortBy = MessageSortingOptions.InternalDate;
		public bool sortDescending = true;
		public bool spamCheckOverrideActive = false;
		public string startupPage = "today";
		public bool syncPanels = true;
		public int textEncoding = 28591;
		public int timeZoneIndex = -1;
		public int upcomingEventsDuration = 3;
		public bool useAutoResponse;
		public string viewMessagesAs = "html";
		public int welcomeWizardProgress;
		public DateTime popupAlertTimeUTC = DateTime.MinValue;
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
		public AutoResponder autoResponder = new AutoResponder();

		/// <summary>
		/// When the last ten folders made by plus addressing were made, oldest first.
		/// </summary>
		public DateTime[] plusCreationTimes = new DateTime[10];
		public ContentFilterGroup[] contentFilterGroups = new ContentFilterGroup[0];
		public ContentFilterAction2 spamLevelLowAction = new ContentFilterAction2(false, "None", "");
		public ContentFilterAction2 spamLevelMedAction = new ContentFilterAction2(false, "None", "");
		public ContentFilterAction2 spamLevelHighAction = new ContentFilterAction2(false, "None", "");
		public AutoCleanSetting[] autoCleanUserSettings = new AutoCleanSetting[0];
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
		public AuthenticationType AuthType = AuthenticationType.SMTPAuth;
		public string DeletedMessageAction = "Default";
		public bool HideFromLdap = false;
		public int MailboxSize = 100;
		public int PreviewLines = 0;
		public UserGroup[] UserGroups = new UserGroup[0];
		public string WindowsDomainName = "";
		public string WindowsDomainOU = "";
		public bool enablePopRetrieval;
		public string forwardingAddress = "";
		public DeleteOptions deleteOption = DeleteOptions.Default;
		public string spamForwardOption = "none";
	}
}
