/*
 * Builds an admin form of checkboxes in which each checkbox stands for one mail setting, labelled
 * with the value that would be copied. It then sends the checked settings to a chosen domain or
 * user through the remote wrapper. SetupSystemForm fills the drop-down with all domains and labels
 * the boxes from the global mail settings. SetupDomainForm fills it with the current domain's
 * users and labels the boxes from that domain's new-user defaults. PropagateToDomain reads the
 * global settings again and PropagateToUser reads the domain defaults again. Each adds one update
 * per checked box and passes the drop-down's selected value as the target, so a setup call must
 * populate the list before either propagate call.
 */
using EvbeDex.Common.Text;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.Common.TimeZone;
using System.Collections.Generic;
using QualeLio.HelperClasses;
using System;

namespace QualeLio.UserControls
{
	/// <summary>
	/// UserControl for propagating user settings
	/// </summary>
	public class PropagateUserSettings : HelperClasses.WebUserControlBase
	{


		/// <summary>
		/// TabStrip
		/// </summary>
		private Telerik.WebControls.RadTabStrip _tabstrip = null;

		/// <summary>
		/// Controls bound from the markup. Every setting checkbox below gets its Text from one of
		/// the setup methods, and its Checked state decides whether the propagate methods include
		/// that setting.
		/// </summary>
		protected Telerik.WebControls.RadMultiPage MP1;
		protected Telerik.WebControls.PageView pvUserSelection;
		protected EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel1;
		protected System.Web.UI.WebControls.DropDownList drpPropagateSelect;
		/// <summary>
		/// Row holding the two target checkboxes (user settings and domain user defaults). It is
		/// shown only on the system form; SetupDomainForm hides it.
		/// </summary>
		protected System.Web.UI.HtmlControls.HtmlTableRow tr_SystemAdminOptions;
		protected System.Web.UI.WebControls.CheckBox chkChangeUserSettings;
		protected System.Web.UI.WebControls.CheckBox chkChangeDomUserDefaults;
		protected Telerik.WebControls.PageView pvUserInformation;
		protected System.Web.UI.WebControls.CheckBox chkTimeZone;
		protected System.Web.UI.WebControls.CheckBox chkMailboxSizeLimit;
		protected System.Web.UI.WebControls.CheckBox chkDisablePasswordChanges;
		/// <summary>
		/// Row hidden by SetupDomainForm when the domain does not have POP retrieval enabled.
		/// </summary>
		protected System.Web.UI.HtmlControls.HtmlTableRow tr_POPRetrieval;
		protected System.Web.UI.WebControls.CheckBox chkEnablePOPRetrieval;
		/// <summary>
		/// Row hidden on both forms when greylisting cannot be configured: on the system form when
		/// greylisting is off globally, and on the domain form when user override is off or the
		/// domain bypasses greylisting.
		/// </summary>
		protected System.Web.UI.HtmlControls.HtmlTableRow tr_Greylisting;
		protected System.Web.UI.WebControls.CheckBox chkDisableGreylisting;
		protected System.Web.UI.WebControls.CheckBox chkEnableDomainKeys;
		protected Telerik.WebControls.PageView pvDisplaySettings;
		protected System.Web.UI.WebControls.CheckBox chkInitialPageLogin;
		protected System.Web.UI.WebControls.CheckBox chkDisplayFormat;
		protected System.Web.UI.WebControls.CheckBox chkSortMessagesBy;
		protected System.Web.UI.WebControls.CheckBox chkSortMessageOrder;
		protected System.Web.UI.WebControls.CheckBox chkAutoRefresh;
		protected System.Web.UI.WebControls.CheckBox chkItemsPerPage;
		protected System.Web.UI.WebControls.CheckBox chkUpcomingAppts;
		protected System.Web.UI.WebControls.CheckBox chkDeleteAction;
		protected System.Web.UI.WebControls.CheckBox chkPreviewPane;
		protected System.Web.UI.WebControls.CheckBox chkAutomaticPreview;
		protected System.Web.UI.WebControls.CheckBox chkBlockImages;
		protected System.Web.UI.WebControls.CheckBox chkDisableScrollBars;
		protected System.Web.UI.WebControls.CheckBox chkEnablePopupsMsgs;
		protected System.Web.UI.WebControls.CheckBox chkPopupCalendars;
		protected System.Web.UI.WebControls.CheckBox chkPopupContacts;
		protected System.Web.UI.WebControls.CheckBox chkPopupNotes;
		protected System.Web.UI.WebControls.CheckBox chkPopupTasks;
		protected System.Web.UI.WebControls.CheckBox chkEnableAutoPopupReminder;
		protected System.Web.UI.WebControls.CheckBox chkDisableRemindersAppts;
		protected System.Web.UI.WebControls.CheckBox chkEnableSounds;
		protected Telerik.WebControls.PageView pvComposeSettings;
		protected System.Web.UI.WebControls.CheckBox chkComposeFormat;
		protected System.Web.UI.WebControls.CheckBox chkComposeFont;
		protected System.Web.UI.WebControls.CheckBox chkComposeFontSize;
		protected System.Web.UI.WebControls.CheckBox chkTextEncoding;
		protected System.Web.UI.WebControls.CheckBox chkSpellCheckDictionary;
		protected System.Web.UI.WebControls.CheckBox chkForwardingMethod;
		protected System.Web.UI.WebControls.CheckBox chkAutoSaveFreq;
		protected System.Web.UI.WebControls.CheckBox chkReplyHeader;
		protected System.Web.UI.WebControls.CheckBox chkReplyTextIndicator;
		protected System.Web.UI.WebControls.CheckBox chkIncludePreviousReply;
		protected System.Web.UI.WebControls.CheckBox chkEnableSentItems;
		protected System.Web.UI.WebControls.CheckBox chkCloseMessage;
		protected System.Web.UI.WebControls.CheckBox chkEnablePopupsNewMsgs;
		protected System.Web.UI.WebControls.CheckBox chkEnableReadReceiptsDflt;
		protected Telerik.WebControls.PageView pvForwarding;
		protected System.Web.UI.WebControls.CheckBox chkForwardingAddress;
		protected System.Web.UI.WebControls.CheckBox chkEnableDeletionForward;
		protected Telerik.WebControls.PageView pvThrottling;
		protected System.Web.UI.WebControls.CheckBox chkMaxMessagesPerHourEnabled;
		protected System.Web.UI.WebControls.CheckBox chkMaxMessagesPerHour;
		protected System.Web.UI.WebControls.CheckBox chkMaxSmtpOutBandwidthPerHourEnabled;
		protected System.Web.UI.WebControls.CheckBox chkMaxSmtpOutBandwidthPerHour;
		protected Telerik.WebControls.PageView pvPlusAddressing;
		protected System.Web.UI.WebControls.CheckBox chkPlusAddressAction;
		protected System.Web.UI.WebControls.CheckBox chkEnablePlusAddress;

		/// <summary>
		/// Handles the page load
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected void Page_Load(object sender, EventArgs e)
		{
			// TabStrip must be assigned by the hosting page before Load, since it is passed
			// straight into the helper with the multipage. The page is cast with "as", so a host
			// page that is not a CustomPage yields null here instead of an exception.
			EvbeDex.Web.RadHelper.Setup(this.TabStrip, this.MP1, this.Page as HelperClasses.CustomPage);
		}

		/// <summary>
		/// TabStrip associated with this group
		/// </summary>
		public Telerik.WebControls.RadTabStrip TabStrip
		{
			get { return _tabstrip; }
			set { _tabstrip = value; }
		}

		/// <summary>
		/// Sets up the system settings selection part of the form 
		/// </summary>
		public void SetupSystemForm()
		{
			// Lists every domain visible to the current user. Their names become the drop-down
			// entries after the all-domains item.
			DomainData[] domains = RemoteWrapper.ListDomains(Global.CurrentUser);

			// Add the all domains selection 
			this.drpPropagateSelect.Items.Add(new System.Web.UI.WebControls.ListItem(this.GlobalString("@AllDomains"), "*"));
         
			// Only the names are copied out so they can be sorted alphabetically. An empty domain
			// array leaves just the all-domains entry.
			List<string> tmpDomains = new List<string>();
			foreach (DomainData curDom in domains)
				tmpDomains.Add(curDom.name);
			tmpDomains.Sort();

			// Domains are added after the "*" item, so all-domains always stays first. Each
			// domain's text doubles as its value, and that value is later passed as the update
			// target.
			foreach (string curDom in tmpDomains)
			{
				// Domain Selection
				this.drpPropagateSelect.Items.Add(curDom);
			}

			// User Information 
			chkChangeDomUserDefaults.Text = PageString("ChangeDomUserDefaults");
			// These two checkboxes pick what PropagateToDomain changes (existing user settings,
			// domain user defaults, or both); see DetermineType.
			chkChangeUserSettings.Text = PageString("ChangeUserSettings");
			 
			// The global defaults used for every label below. PropagateToDomain fetches them again
			// when submitting, so the labels show what will be sent only if nothing changes in
			// between.
			GlobalMailSettingsData mailSettings = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);

			// Each label is a localized format string whose {0} receives the bolded value. For
			// example, a format of "Time zone: {0}" gives "Time zone: <b>zone name</b>".
			chkTimeZone.Text = this.CreateSettingTimeZone(PageString("PropTimeZone"), mailSettings.defaultTimeZoneIndex);
			chkMailboxSizeLimit.Text = this.CreateSettingString(PageString("PropMailboxSizeLimit"), mailSettings.defaultMailboxSize);
			chkDisablePasswordChanges.Text = this.CreateSettingString(PageString("PropDisablePasswordChanges"), mailSettings.defaultLockPassword);
			chkEnablePOPRetrieval.Text = this.CreateSettingString(PageString("PropEnablePOPRetrieval"), mailSettings.defaultUserEnablePopRetrieval);
			// When greylisting is disabled globally, the row is hidden and the checkbox keeps its
			// unset label.
			if (mailSettings.greyList_Enabled)
				chkDisableGreylisting.Text = this.CreateSettingString(this.GlobalString("@DisableGreylistingOption"), mailSettings.defaultDisableGreylisting);
			else
				this.tr_Greylisting.Visible = false;
			chkEnableDomainKeys.Text = this.CreateSettingString(PageString("PropEnableDomainKeys"), mailSettings.defaultEnableDomainKeySigning);

			// Display Settings
			chkInitialPageLogin.Text = this.CreateSettingInitialLogin(PageString("PropInitialPageLogin"), mailSettings.defaultStartupPage);
			chkDisplayFormat.Text = this.CreateSettingDisplayFormat(PageString("PropDisplayFormat"), mailSettings.defaultViewMessagesAs);
			chkSortMessagesBy.Text = this.CreateSettingSortBy(PageString("PropSortMessageBy"), mailSettings.defaultSortBy);
			chkSortMessageOrder.Text = this.CreateSettingString(PageString("PropSortMessageDesc"), mailSettings.defaultSortDescending);
			// The refresh rate is stored in seconds but shown in minutes using integer division.
			// For example, 300 seconds shows 5 minutes, 90 seconds shows 1, and anything under 60
			// shows Never.
			chkAutoRefresh.Text = this.CreateSettingAutoRefresh(PageString("PropAutoRefresh"), mailSettings.defaultMessageRefreshRateInSeconds / 60);
			chkItemsPerPage.Text = this.CreateSettingString(PageString("PropItemsPerPage"), mailSettings.defaultMessagesPerPage);
			chkUpcomingAppts.Text = this.CreateSettingString(PageString("PropUpcomingAppts"), mailSettings.defaultUpcomingEventsDuration);
			chkDeleteAction.Text = this.CreateSettingDeleteAction(PageString("PropDeleteAction"), mailSettings.defaultDeleteOption);
			// Two stored booleans are merged into one label (right side, bottom or disabled). The
			// matching propagate step sends both.
			chkPreviewPane.Text = this.CreateSettingPreview(PageString("PropPreviewPane"), mailSettings.defaultPreviewUsePreview, mailSettings.defaultPreviewOnRight);
			chkAutomaticPreview.Text = this.CreateSettingString(PageString("PropAutomaticPreview"), mailSettings.defaultPreviewAutoPreview);
			chkBlockImages.Text = this.CreateSettingString(PageString("BlockImages"), mailSettings.defaultBlockImages);
			// The stored flag is negated only for display, because the checkbox is worded as
			// "disable". The propagate methods send the raw stored value.
			chkDisableScrollBars.Text = this.CreateSettingString(PageString("PropDisableScrollBars"),!mailSettings.defaultScrollMenu);
			chkEnablePopupsMsgs.Text = this.CreateSettingString(PageString("PropEnablePopupMsgs"),mailSettings.defaultOpenMessageInWindow);
			chkPopupCalendars.Text = this.CreateSettingString(PageString("PropPopupCalendars"),mailSettings.defaultPopupCalendars);
			chkPopupContacts.Text = this.CreateSettingString(PageString("PropPopupContacts"),mailSettings.defaultPopupContacts);
			chkPopupNotes.Text = this.CreateSettingString(PageString("PropPopupNotes"),mailSettings.defaultPopupNotes);
			chkPopupTasks.Text = this.CreateSettingString(PageString("PropPopupTasks"),mailSettings.defaultPopupTasks);
			chkEnableAutoPopupReminder.Text = this.CreateSettingString(PageString("PropEnableAutoPopup"),mailSettings.defaultAutoPopupReminders);
			chkDisableRemindersAppts.Text = this.CreateSettingString(PageString("PropDisableReminderAppts"),mailSettings.defaultDisableReminders);
			chkEnableSounds.Text = this.CreateSettingString(PageString("PropEnableSounds"),mailSettings.defaultEnableSounds);

			// Compose Settings
			chkComposeFormat.Text = this.CreateSettingDisplayFormat(PageString("PropComposeFormat"),mailSettings.defaultComposeMethod);
			chkComposeFont.Text = this.CreateSettingString(PageString("PropComposeFont"),mailSettings.defaultComposeFont);
			chkComposeFontSize.Text = this.CreateSettingString(PageString("PropComposeFontSize"),mailSettings.defaultComposeFontSize);
			// Shows the localized name of the stored code page, or N/A if that code page is not
			// among the available email encodings.
			chkTextEncoding.Text = this.CreateSettingTextEncoding(PageString("PropTextEncoding"),mailSettings.defaultTextEncoding);
			chkSpellCheckDictionary.Text = this.CreateSettingSettingSpellCheck(PageString("PropSpellCheck"),mailSettings.defaultDictionaryLanguage);
			chkForwardingMethod.Text = this.CreateSettingForwardMethod(PageString("PropForwardMethod"),mailSettings.defaultForwardAs);
			// The stored value is in milliseconds and is matched against a fixed set of intervals;
			// see CreateSettingAutoFreq.
			chkAutoSaveFreq.Text = this.CreateSettingAutoFreq(PageString("PropAutoSaveFreq"),mailSettings.defaultAutoSaveDraftTime);
			chkReplyHeader.Text = this.CreateSettingReplyHeader(PageString("PropReplyHeader"),mailSettings.defaultHeaderDisplay);
			chkReplyTextIndicator.Text = this.CreateSettingString(PageString("PropReplyTextInd"),mailSettings.defaultReplyMessageIndicator);
			chkIncludePreviousReply.Text = this.CreateSettingString(PageString("PropIncPreviousReply"),mailSettings.defaultEmbedReplies);
			chkEnableSentItems.Text = this.CreateSettingString(PageString("PropEnableSentItems"),mailSettings.defaultSaveCopyAsSent);
			chkEnablePopupsNewMsgs.Text = this.CreateSettingString(PageString("PropEnablePopupsNewMsgs"),mailSettings.defaultPopupNewMessage);
			chkCloseMessage.Text = this.CreateSettingString(PageString("PropCloseMessage"), mailSettings.defaultCloseMessage);
			chkEnableReadReceiptsDflt.Text = this.CreateSettingString(PageString("PropEnableReadReceipts"),mailSettings.defaultRequestReceipts);

			// Forwading
			chkForwardingAddress.Text = this.CreateSettingForwardingAddress(PageString("PropForwardingAddress"),mailSettings.defaultForwardingAddress);
			chkEnableDeletionForward.Text = this.CreateSettingString(PageString("PropEnableDeletionForward"),mailSettings.defaultDeleteMailOnForward);

			// Plus Addressing
			chkPlusAddressAction.Text = this.CreateSettingPlusAction(PageString("PropPlusAddressAction"),mailSettings.defaultPlusAddressingFolder);
			// Plain boolean settings go through the bool overload of CreateSettingString and show
			// localized Yes or No.
			chkEnablePlusAddress.Text = this.CreateSettingString(PageString("PropEnablePlusAddress"),mailSettings.defaultPlusAddressingEnable);

			// Throttling
			chkMaxMessagesPerHour.Text = this.CreateSettingString(PageString("MaxMessagesSentPerHour"),mailSettings.defaultMaxMessagesPerHour);
			chkMaxMessagesPerHourEnabled.Text = this.CreateSettingString(PageString("MaxMessagesSentPerHourEnabled"),mailSettings.defaultMaxMessagesPerHourEnabled);
			// The bandwidth labels use global resource strings rather than page resources, but
			// they are formatted the same way.
			chkMaxSmtpOutBandwidthPerHour.Text = this.CreateSettingString(this.GlobalString("@BandwidthPerHourOption"),mailSettings.defaultMaxSmtpOutBandwidthPerHour);
			chkMaxSmtpOutBandwidthPerHourEnabled.Text = this.CreateSettingString(this.GlobalString("@BandwidthPerHourEnabledOption"), mailSettings.defaultMaxSmtpOutBandwidthPerHourEnabled);
		}

		/// <summary>
		/// Slightly different setup for domains
		/// </summary>
		public void SetupDomainForm()
		{
			// A domain admin works only on their own domain. Its name is used for the settings
			// lookup, the user list and the all-users target value.
			string domainName = Global.CurrentUser.domain;
			// The domain's settings are read only to decide whether the POP retrieval and
			// greylisting rows are shown.
			DomainSettingsData domainData = RemoteWrapper.GetDomainSettings(Global.CurrentUser, domainName);

			// Add the domain wide users to the drop list 
			this.drpPropagateSelect.Items.Add(new System.Web.UI.WebControls.ListItem(this.GlobalString("@AllUsers"), "*@" + domainName));
			// The all-users entry above has the value "*@" followed by the domain, so for a domain
			// named example.com the target is "*@example.com". Individual users are targeted by
			// email address.
			UserData[] users = RemoteWrapper.ListUsers(Global.CurrentUser, domainName);
			List<string> tmpUsers = new List<string>();
			foreach (UserData curUser in users)
			{
				tmpUsers.Add(curUser.EmailAddress);
			}
			// Addresses are sorted so the list is alphabetical after the all-users item.
			tmpUsers.Sort();

			foreach (string curUser in tmpUsers)
			{
				// User Selection
				this.drpPropagateSelect.Items.Add(curUser);
			}

			// Remove system admin options
			this.tr_SystemAdminOptions.Visible = false;

			// The new-user defaults of this domain are the source of every label here.
			// PropagateToUser reads the same defaults when submitting.
			EvbeDex.ZallaLio.Remoting.UserSettings curDefaults = RemoteWrapper.GetNewUserDefaultSettings(Global.CurrentUser, domainName);
			chkTimeZone.Text = this.CreateSettingTimeZone(PageString("PropTimeZone"), curDefaults.timeZoneIndex);
			chkMailboxSizeLimit.Text = this.CreateSettingString(PageString("PropMailboxSizeLimit"), curDefaults.MailboxSize);
			chkDisablePasswordChanges.Text = this.CreateSettingString(PageString("PropDisablePasswordChanges"), curDefaults.lockPassword);
			// The POP option appears only when the domain itself allows POP retrieval.
			if (domainData.enablePopRetrieval)
				chkEnablePOPRetrieval.Text = this.CreateSettingString(PageString("PropEnablePOPRetrieval"),curDefaults.enablePopRetrieval);
			else
				this.tr_POPRetrieval.Visible = false;

			// The global settings are fetched only for the greylisting override flag.
			GlobalMailSettingsData glSettings = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);

			// Both conditions must hold for the row to show: users may override greylisting
			// globally, and the domain does not bypass greylisting.
			if (glSettings.greyList_UserOverrideEnabled && (!domainData.bypassGreyListing))
				chkDisableGreylisting.Text = this.CreateSettingString(this.GlobalString("@DisableGreylistingOption"),curDefaults.disableGreylisting);
			else
				this.tr_Greylisting.Visible = false;

			// Default Options 
			chkEnableDomainKeys.Text = this.CreateSettingString(PageString("PropEnableDomainKeys"), curDefaults.enableDomainKeySigning);

			// Display Settings
			chkInitialPageLogin.Text = this.CreateSettingInitialLogin(PageString("PropInitialPageLogin"), curDefaults.startupPage);
			chkDisplayFormat.Text = this.CreateSettingDisplayFormat(PageString("PropDisplayFormat"),curDefaults.viewMessagesAs);
			chkSortMessagesBy.Text = this.CreateSettingSortBy(PageString("PropSortMessageBy"),curDefaults.sortBy);
			chkSortMessageOrder.Text = this.CreateSettingString(PageString("PropSortMessageDesc"),curDefaults.sortDescending);
			// Same conversion from seconds to minutes as the system form; for example, 600 becomes
			// 10.
			chkAutoRefresh.Text = this.CreateSettingAutoRefresh(PageString("PropAutoRefresh"),curDefaults.messageRefreshRateInSeconds / 60);
			chkItemsPerPage.Text = this.CreateSettingString(PageString("PropItemsPerPage"),curDefaults.messagesPerPage);
			chkUpcomingAppts.Text = this.CreateSettingString(PageString("PropUpcomingAppts"),curDefaults.upcomingEventsDuration);
			chkDeleteAction.Text = this.CreateSettingDeleteAction(PageString("PropDeleteAction"),curDefaults.DeleteOption);
			chkPreviewPane.Text = this.CreateSettingPreview(PageString("PropPreviewPane"), curDefaults.previewUsePreview, curDefaults.previewOnRight);
			chkAutomaticPreview.Text = this.CreateSettingString(PageString("PropAutomaticPreview"),curDefaults.previewAutoPreview);
			chkBlockImages.Text = this.CreateSettingString(PageString("BlockImages"), curDefaults.blockImages);
			// Negated for display only, as on the system form.
			chkDisableScrollBars.Text = this.CreateSettingString(PageString("PropDisableScrollBars"),!curDefaults.scrollMenu);
			chkEnablePopupsMsgs.Text = this.CreateSettingString(PageString("PropEnablePopupMsgs"),curDefaults.openMessageInWindow);
			chkPopupCalendars.Text = this.CreateSettingString(PageString("PropPopupCalendars"),curDefaults.popupCalendars);
			chkPopupContacts.Text = this.CreateSettingString(PageString("PropPopupContacts"),curDefaults.popupContacts);
			chkPopupNotes.Text = this.CreateSettingString(PageString("PropPopupNotes"),curDefaults.popupNotes);
			chkPopupTasks.Text = this.CreateSettingString(PageString("PropPopupTasks"),curDefaults.popupTasks);
			chkEnableAutoPopupReminder.Text = this.CreateSettingString(PageString("PropEnableAutoPopup"),curDefaults.autoPopupReminders);
			chkDisableRemindersAppts.Text = this.CreateSettingString(PageString("PropDisableReminderAppts"),curDefaults.disableReminders);
			chkEnableSounds.Text = this.CreateSettingString(PageString("PropEnableSounds"),curDefaults.enableSounds);

			// Compose Settings
			chkComposeFormat.Text = this.CreateSettingDisplayFormat(PageString("PropComposeFormat"),curDefaults.composeMethod);
			chkComposeFont.Text = this.CreateSettingString(PageString("PropComposeFont"),curDefaults.composeFont);
			chkComposeFontSize.Text = this.CreateSettingString(PageString("PropComposeFontSize"),curDefaults.composeFontSize);
			chkTextEncoding.Text = this.CreateSettingTextEncoding(PageString("PropTextEncoding"),curDefaults.textEncoding);
			chkSpellCheckDictionary.Text = this.CreateSettingSettingSpellCheck(PageString("PropSpellCheck"),curDefaults.dictionaryLanguage);
			chkForwardingMethod.Text = this.CreateSettingForwardMethod(PageString("PropForwardMethod"),curDefaults.forwardAs);
			chkAutoSaveFreq.Text = this.CreateSettingAutoFreq(PageString("PropAutoSaveFreq"),curDefaults.autoSaveDraftTime);
			chkReplyHeader.Text = this.CreateSettingReplyHeader(PageString("PropReplyHeader"),curDefaults.headerDisplay);
			chkReplyTextIndicator.Text = this.CreateSettingString(PageString("PropReplyTextInd"),curDefaults.replyMessageIndicator);
			chkIncludePreviousReply.Text = this.CreateSettingString(PageString("PropIncPreviousReply"),curDefaults.embedReplies);
			chkEnableSentItems.Text = this.CreateSettingString(PageString("PropEnableSentItems"),curDefaults.saveCopyAsSent);
			chkEnablePopupsNewMsgs.Text = this.CreateSettingString(PageString("PropEnablePopupsNewMsgs"), curDefaults.popupNewMessage);
			chkCloseMessage.Text = this.CreateSettingString(PageString("PropCloseMessage"), curDefaults.closeMessage);
			chkEnableReadReceiptsDflt.Text = this.CreateSettingString(PageString("PropEnableReadReceipts"),curDefaults.requestReceipts);

			// Forwarding
			chkForwardingAddress.Text = this.CreateSettingForwardingAddress(PageString("PropForwardingAddress"),curDefaults.forwardingAddress);
			chkEnableDeletionForward.Text = this.CreateSettingString(PageString("PropEnableDeletionForward"),curDefaults.deleteMailOnForward);

			// Plus Addressing
			chkPlusAddressAction.Text = this.CreateSettingPlusAction(PageString("PropPlusAddressAction"),curDefaults.plusAddressingFolder);
			chkEnablePlusAddress.Text = this.CreateSettingString(PageString("PropEnablePlusAddress"),curDefaults.plusAddressingEnabled);

			// Throttling
			chkMaxMessagesPerHour.Text = this.CreateSettingString(PageString("MaxMessagesSentPerHour"),curDefaults.maxMessagesSentPerHour);
			chkMaxMessagesPerHourEnabled.Text = this.CreateSettingString(PageString("MaxMessagesSentPerHourEnabled"),curDefaults.maxMessagesSentPerHourEnabled);
			chkMaxSmtpOutBandwidthPerHour.Text = this.CreateSettingString(this.GlobalString("@BandwidthPerHourOption"),curDefaults.maxSmtpOutBandwidthPerHour);
			chkMaxSmtpOutBandwidthPerHourEnabled.Text = this.CreateSettingString(this.GlobalString("@BandwidthPerHourEnabledOption"), curDefaults.maxSmtpOutBandwidthPerHourEnabled);
		}

		/// <summary>
		/// Propagates the global default settings to the selected domain(s)
		/// </summary>
		/// <returns>True if success, false if fail</returns>
		public bool PropagateToDomain()
		{
			// Any exception thrown by a remote call or by building the updates is swallowed, and
			// the method returns false with no detail kept.
			try
			{
				// The global settings are re-read at submit time, so the values sent are the
				// current defaults and not the ones rendered in the labels.
				GlobalMailSettingsData globalSettings = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);
				// Holds one GlobalUpdate per checked setting. The order of the checks below only
				// sets the order of the array.
				List<GlobalUpdate> propTrackers = new List<GlobalUpdate>();
         
				// Propagate System Admin Settings
				if (chkAutomaticPreview.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.PreviewAutoPreview, globalSettings.defaultPreviewAutoPreview)); 
				if (chkBlockImages.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.BlockImages, globalSettings.defaultBlockImages));
				// Sent in seconds, unlike the label, which showed minutes.
				if (chkAutoRefresh.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.MessageRefreshRateInSeconds, globalSettings.defaultMessageRefreshRateInSeconds)); 
				if (chkAutoSaveFreq.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.AutoSaveDraftTime, globalSettings.defaultAutoSaveDraftTime)); 
				if (chkComposeFont.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.ComposeFont, globalSettings.defaultComposeFont)); 
				if (chkComposeFontSize.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.ComposeFontSize, globalSettings.defaultComposeFontSize)); 
				if (chkComposeFormat.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.ComposeMethod, globalSettings.defaultComposeMethod)); 
				// The delete option enum is sent as its name string, not as a number.
				if (chkDeleteAction.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.DeleteOption, globalSettings.defaultDeleteOption.ToString())); 
				if (chkDisableGreylisting.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.DisableGreylisting, globalSettings.defaultDisableGreylisting));
				if (chkDisablePasswordChanges.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.LockPassword, globalSettings.defaultLockPassword)); 
				if (chkDisableRemindersAppts.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.DisableReminders, globalSettings.defaultDisableReminders)); 
				// The raw stored value is sent, even though the checkbox label showed it inverted.
				if (chkDisableScrollBars.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.ScrollMenu, globalSettings.defaultScrollMenu));
				if (chkDisplayFormat.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.ViewMessagesAs, globalSettings.defaultViewMessagesAs)); 
				if (chkEnableAutoPopupReminder.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.AutoPopupReminders, globalSettings.defaultAutoPopupReminders)); 
				if (chkEnableDeletionForward.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.DeleteMailOnForward, globalSettings.defaultDeleteMailOnForward)); 
				if (chkEnableDomainKeys.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.EnableDomainKeySigning, globalSettings.defaultEnableDomainKeySigning));
				if (chkEnablePlusAddress.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.PlusAddressingEnable, globalSettings.defaultPlusAddressingEnable)); 
				if (chkEnablePOPRetrieval.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.UserEnablePopRetrieval, globalSettings.defaultUserEnablePopRetrieval));
				if (chkEnablePopupsMsgs.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.OpenMessageInWindow, globalSettings.defaultOpenMessageInWindow)); 
				if (chkPopupCalendars.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.PopupCalendars, globalSettings.defaultPopupCalendars)); 
				if (chkPopupContacts.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.PopupContacts, globalSettings.defaultPopupContacts));
				if (chkPopupNotes.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.PopupNotes, globalSettings.defaultPopupNotes)); 
				if (chkPopupTasks.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.PopupTasks, globalSettings.defaultPopupTasks)); 
				if (	this.chkCloseMessage.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.CloseMessage, globalSettings.defaultCloseMessage));
				if (chkEnablePopupsNewMsgs.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.PopupNewMessage, globalSettings.defaultPopupNewMessage)); 
				if (chkEnableReadReceiptsDflt.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.RequestReceipts, globalSettings.defaultRequestReceipts));
				if (chkEnableSentItems.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.SaveCopyAsSent, globalSettings.defaultSaveCopyAsSent)); 
				if (chkEnableSounds.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.EnableSounds, globalSettings.defaultEnableSounds)); 
				if (chkForwardingAddress.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.ForwardingAddress, globalSettings.defaultForwardingAddress)); 
				if (chkForwardingMethod.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.ForwardAs, globalSettings.defaultForwardAs)); 
				if (chkIncludePreviousReply.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.EmbedReplies, globalSettings.defaultEmbedReplies)); 
				if (chkInitialPageLogin.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.StartupPage, globalSettings.defaultStartupPage)); 
				if (chkItemsPerPage.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.MessagesPerPage, globalSettings.defaultMessagesPerPage)); 
				if (chkMailboxSizeLimit.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.MailboxSize, globalSettings.defaultMailboxSize)); 
				if (chkPlusAddressAction.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.PlusAddressingEnable, globalSettings.defaultPlusAddressingFolder)); 
				// One checkbox adds two updates, because the label combined two stored fields.
				if (chkPreviewPane.Checked)
				{
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.PreviewUsePreview, globalSettings.defaultPreviewUsePreview)); 
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.PreviewOnRight, globalSettings.defaultPreviewOnRight)); 
				}
				if (chkReplyHeader.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.HeaderDisplay, globalSettings.defaultHeaderDisplay));
				if (chkReplyTextIndicator.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.ReplyMessageIndicator, globalSettings.defaultReplyMessageIndicator)); 
				if (chkSortMessageOrder.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.SortDescending, globalSettings.defaultSortDescending)); 
				if (chkSortMessagesBy.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.SortBy, globalSettings.defaultSortBy)); 
				if (chkSpellCheckDictionary.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.DictionaryLanguage, globalSettings.defaultDictionaryLanguage)); 
				if (chkTextEncoding.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.TextEncoding, globalSettings.defaultTextEncoding)); 
				if (chkTimeZone.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.TimeZoneIndex, globalSettings.defaultTimeZoneIndex)); 
				if (chkUpcomingAppts.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.UpcomingEventsDuration, globalSettings.defaultUpcomingEventsDuration));
				if (chkMaxMessagesPerHourEnabled.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.MaxMessagesSentPerHourEnabled, globalSettings.defaultMaxMessagesPerHourEnabled));
				if (chkMaxMessagesPerHour.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.MaxMessagesSentPerHour, globalSettings.defaultMaxMessagesPerHour));
				if (chkMaxSmtpOutBandwidthPerHourEnabled.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.MaxSmtpOutBandwidthPerHourEnabled, globalSettings.defaultMaxSmtpOutBandwidthPerHourEnabled));
				if (chkMaxSmtpOutBandwidthPerHour.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.MaxSmtpOutBandwidthPerHour, globalSettings.defaultMaxSmtpOutBandwidthPerHour));

				// The target is the selected drop-down value: "*" for all domains or a single
				// domain name. DetermineType chooses whether user settings, domain user defaults
				// or both are changed. If no boxes are checked, an empty array is still sent.
				RemoteWrapper.UpdateAllUserSettings(Global.CurrentUser, this.drpPropagateSelect.SelectedValue, this.DetermineType(), propTrackers.ToArray());

				// Reached only when the remote update returns without throwing.
				return true;
			}
			catch
			{}
			// Reached only through the empty catch.
			return false;
		}

		/// <summary>
		/// Propagates the settings 
		/// </summary>
		/// <returns>True if success, false if fail</returns>
		public bool PropagateToUser()
		{
			// Same swallow-and-return-false handling as PropagateToDomain.
			try
			{
				string domain = Global.CurrentUser.domain;
				// The updates come from the current domain's new-user defaults, re-read at submit
				// time.
				EvbeDex.ZallaLio.Remoting.UserSettings curDefaults = RemoteWrapper.GetNewUserDefaultSettings(Global.CurrentUser, domain);
				List<GlobalUpdate> propTrackers = new List<GlobalUpdate>();
         
				// Propagate System Admin Settings
				if (chkAutomaticPreview.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.PreviewAutoPreview, curDefaults.previewAutoPreview));
				if (chkBlockImages.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.BlockImages, curDefaults.blockImages));
				if (chkAutoRefresh.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.MessageRefreshRateInSeconds, curDefaults.messageRefreshRateInSeconds));
				if (chkAutoSaveFreq.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.AutoSaveDraftTime, curDefaults.autoSaveDraftTime));
				if (chkComposeFont.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.ComposeFont, curDefaults.composeFont));
				if (chkComposeFontSize.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.ComposeFontSize, curDefaults.composeFontSize));
				if (chkComposeFormat.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.ComposeMethod, curDefaults.composeMethod));
				// The delete option is sent by enum name, as in PropagateToDomain.
				if (chkDeleteAction.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.DeleteOption, curDefaults.DeleteOption.ToString()));
				if (chkDisableGreylisting.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.DisableGreylisting, curDefaults.disableGreylisting));
				if (chkDisablePasswordChanges.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.LockPassword, curDefaults.lockPassword));
				if (chkDisableRemindersAppts.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.DisableReminders, curDefaults.disableReminders));
				// The raw scroll flag is sent, not the negated display value.
				if (chkDisableScrollBars.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.ScrollMenu, curDefaults.scrollMenu));
				if (chkDisplayFormat.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.ViewMessagesAs, curDefaults.viewMessagesAs));
				if (chkEnableAutoPopupReminder.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.AutoPopupReminders, curDefaults.autoPopupReminders));
				if (chkEnableDeletionForward.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.DeleteMailOnForward, curDefaults.deleteMailOnForward));
				if (chkEnableDomainKeys.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.EnableDomainKeySigning, curDefaults.enableDomainKeySigning));
				if (chkEnablePlusAddress.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.PlusAddressingEnable, curDefaults.plusAddressingEnabled));
				if (chkEnablePOPRetrieval.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.UserEnablePopRetrieval, curDefaults.enablePopRetrieval));
				if (chkEnablePopupsMsgs.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.OpenMessageInWindow, curDefaults.openMessageInWindow));
				if (chkPopupCalendars.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.PopupCalendars, curDefaults.popupCalendars));
				if (chkPopupContacts.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.PopupContacts, curDefaults.popupContacts));
				if (chkPopupNotes.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.PopupNotes, curDefaults.popupNotes));
				if (chkPopupTasks.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.PopupTasks, curDefaults.popupTasks));
				if (chkCloseMessage.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.CloseMessage, curDefaults.closeMessage));
				if (this.chkEnablePopupsNewMsgs.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.PopupNewMessage, curDefaults.popupNewMessage));
				if (chkEnableReadReceiptsDflt.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.RequestReceipts, curDefaults.requestReceipts));
				if (chkEnableSentItems.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.SaveCopyAsSent, curDefaults.saveCopyAsSent));
				if (chkEnableSounds.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.EnableSounds, curDefaults.enableSounds));
				if (chkForwardingAddress.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.ForwardingAddress, curDefaults.forwardingAddress));
				if (chkForwardingMethod.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.ForwardAs, curDefaults.forwardAs));
				if (chkIncludePreviousReply.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.EmbedReplies, curDefaults.embedReplies));
				if (chkInitialPageLogin.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.StartupPage, curDefaults.startupPage));
				if (chkItemsPerPage.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.MessagesPerPage, curDefaults.messagesPerPage));
				if (chkMailboxSizeLimit.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.MailboxSize, curDefaults.MailboxSize));
				if (chkPlusAddressAction.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.PlusAddressingEnable, curDefaults.plusAddressingFolder));
				// As in PropagateToDomain, the preview pane box sends both preview fields.
				if (chkPreviewPane.Checked)
				{
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.PreviewUsePreview, curDefaults.previewUsePreview));
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.PreviewOnRight, curDefaults.previewOnRight));
				}
				if (chkReplyHeader.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.HeaderDisplay, curDefaults.headerDisplay));
				if (chkReplyTextIndicator.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.ReplyMessageIndicator, curDefaults.replyMessageIndicator));
				if (chkSortMessageOrder.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.SortDescending, curDefaults.sortDescending));
				if (chkSortMessagesBy.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.SortBy, curDefaults.sortBy));
				if (chkSpellCheckDictionary.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.DictionaryLanguage, curDefaults.dictionaryLanguage));
				if (chkTextEncoding.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.TextEncoding, curDefaults.textEncoding));
				if (chkTimeZone.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.TimeZoneIndex, curDefaults.timeZoneIndex));
				if (chkUpcomingAppts.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.UpcomingEventsDuration, curDefaults.upcomingEventsDuration));
				if (chkMaxMessagesPerHourEnabled.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.MaxMessagesSentPerHourEnabled, curDefaults.maxMessagesSentPerHourEnabled));
				if (chkMaxMessagesPerHour.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.MaxMessagesSentPerHour, curDefaults.maxMessagesSentPerHour));
				if (chkMaxSmtpOutBandwidthPerHourEnabled.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.MaxSmtpOutBandwidthPerHourEnabled, curDefaults.maxSmtpOutBandwidthPerHourEnabled));
				if (chkMaxSmtpOutBandwidthPerHour.Checked)
					propTrackers.Add(new GlobalUpdate(GlobalUserUpdateFieldType.MaxSmtpOutBandwidthPerHour, curDefaults.maxSmtpOutBandwidthPerHour));

				// The target is the selected value: "*@domain" for every user of the domain, or
				// one email address. No update type is passed here, unlike the domain-level call.
				RemoteWrapper.UpdateUserSettings(Global.CurrentUser, this.drpPropagateSelect.SelectedValue, propTrackers.ToArray());

				return true;
			}
			catch
			{}
			// Any failure ends here with false.
			return false;
		}

		/// <summary>
		/// Creates the sorting indicator
		/// </summary>
		/// <param name="formatString">Format String</param>
		/// <param name="sortBy">Sort by option</param>
		/// <returns>Translated string</returns>
		private string CreateSettingSortBy(string formatString, string sortBy)
		{
			// Values outside the five known keys keep N/A.
			string retVal = GlobalString("@NA");
			// Matching ignores case. A null value would throw here, and the caller's exception
			// would surface to whichever method called the setup.
			switch (sortBy.ToLowerInvariant())
			{
				case "to":
					retVal = GlobalString("@To");
					break;
				case "from":
					retVal = GlobalString("@From");
					break;
				case "subject":
					retVal = GlobalString("@Subject");
					break;
				case "size":
					retVal = GlobalString("@Size");
					break;
				// The stored key for date sorting is "internaldate", which is shown with the plain
				// Date label.
				case "internaldate":
					retVal = GlobalString("@Date");
					break;
			}
			// The chosen text is still wrapped in bold by CreateSettingString.
			return CreateSettingString(formatString, retVal);
		}

		/// <summary>
		/// Creates the forwarding indicator
		/// </summary>
		/// <param name="formatString">Format String</param>
		/// <param name="forwardingAddress">Forwarding Address</param>
		/// <returns>Translated string</returns>
		private string CreateSettingForwardingAddress(string formatString, string forwardingAddress)
		{
			// An address made only of whitespace counts as empty and shows N/A. A null address
			// would throw on Trim.
			if (forwardingAddress.Trim() != "")
				return CreateSettingString(formatString, forwardingAddress);
			return CreateSettingString(formatString, GlobalString("@NA"));
		}

		/// <summary>
		/// Creates the display format
		/// </summary>
		/// <param name="formatString">Format String</param>
		/// <param name="displayFormat">Display format value</param>
		/// <returns>Translated string</returns>
		private string CreateSettingDisplayFormat(string formatString, string displayFormat)
		{
			// Used for both view and compose format. Only "plain" and "html" are recognized, in
			// any case; anything else shows N/A.
			string retVal = GlobalString("@NA");
			switch (displayFormat.ToLowerInvariant())
			{
				case "plain":
					retVal = GlobalString("@PlainText");
					break;
				case "html":
					retVal = GlobalString("@HTML");
					break;
			}
			return CreateSettingString(formatString, retVal);
		}

		/// <summary>
		/// Creates the login style
		/// </summary>
		/// <param name="formatString">Format String</param>
		/// <param name="initialLogin">Login style</param>
		/// <returns>Translated string</returns>
		private string CreateSettingInitialLogin(string formatString, string initialLogin)
		{
			// Only "today" and "inbox" are recognized; other startup pages show N/A.
			string retVal = GlobalString("@NA");
			switch (initialLogin.ToLowerInvariant())
			{
				case "today":
					retVal = GlobalString("@MyTodayPage");
					break;
				case "inbox":
					// This label comes from a resource key belonging to another user control
					// rather than an "@" global key.
					retVal = GlobalString("UserControls.UserSettings_StartupOptionInbox");
					break;
			}
			return CreateSettingString(formatString, retVal);
		}

		/// <summary>
		/// Creates the text encoding
		/// </summary>
		/// <param name="formatString">Format String</param>
		/// <param name="textEncoding">Text encoding amount</param>
		/// <returns>Translated string</returns>
		private string CreateSettingTextEncoding(string formatString, int textEncoding)
		{
			// Stays N/A when the stored code page is not in the available list.
			string retVal = GlobalString("@NA");
			// Next, we display the encoding options
			System.Collections.SortedList sortList = new System.Collections.SortedList();
			// Each email code page is considered, but only those the encoder reports as available
			// are listed.
			foreach (int curEncoding in Encoder.EmailCodePages)
			{
				if (Encoder.Available(curEncoding))
				{
					// The resource key is built with the invariant culture, so a code page such as
					// 1252 always gives "~Encoding_1252" whatever the UI culture is.
					string encodingResource = "~Encoding_" + curEncoding.ToString(System.Globalization.CultureInfo.InvariantCulture);
					string defaultResource = "";
					// Code page 28591 gets the localized "default" suffix in parentheses appended
					// to its display name.
					if (curEncoding == 28591)
						defaultResource = " " + GlobalString("@DefaultInParens");
               
					// The list is keyed by display text and maps to the code page as a string. Two
					// code pages with the same display text collide, and the later one overwrites
					// the earlier.
					sortList[GlobalString(encodingResource) + defaultResource] = curEncoding.ToString(System.Globalization.CultureInfo.InvariantCulture);
				}
			}

			// Keys are scanned in sorted display order, and the first whose code page equals the
			// stored value wins.
			foreach (string curEncoding in sortList.Keys)
			{
				// The value stored as a string is parsed back to an int for the comparison.
				if (textEncoding == int.Parse(sortList[curEncoding].ToString()))
				{
					retVal = curEncoding;
					break;
				}
			}
			return CreateSettingString(formatString, retVal);
		}

		/// <summary>
		/// Creates the authentication type
		/// </summary>
		/// <param name="formatString">Format string</param>
		/// <param name="authenticationType">Authentication type</param>
		/// <returns>Translated string</returns>
		private string CreateSettingAuthType(string formatString, AuthenticationType authenticationType)
		{
			// Only two enum members are mapped; any other value shows N/A.
			string retVal = GlobalString("@NA");
			switch (authenticationType)
			{
				case AuthenticationType.MicrosoftActiveDirectory:
					retVal = GlobalString("@ActiveDirectory");
					break;
				case AuthenticationType.SmarterMail:
					retVal = GlobalString("@ProductName_Short");
					break;
			}
			return CreateSettingString(formatString, retVal);
		}

		/// <summary>
		/// Creates the time zone string
		/// </summary>
		/// <param name="formatString"></param>
		/// <param name="timeZone"></param>
		/// <returns></returns>
		private string CreateSettingTimeZone(string formatString, int timeZone)
		{
			// Shows N/A if no imported zone has the stored index.
			string retVal = GlobalString("@NA");
			// Get Timezone
			foreach (EvbeDex.Common.TimeZone.TimeZoneInfo curZone in TimeZoneImporter.ImportDefaults())
			{
				// The default zone list is imported again on each call and scanned until the first
				// index match.
				if (timeZone == curZone.Index)
				{
					retVal = curZone.DisplayName;
					break;
				}
			}

			return CreateSettingString(formatString, retVal);
		}

		/// <summary>
		/// Creates the auto save draft frequenty
		/// </summary>
		/// <param name="formatString">Format string</param>
		/// <param name="autoSaveDraft">Auto save amount</param>
		/// <returns>Translated string</returns>
		private string CreateSettingAutoFreq(string formatString, int autoSaveDraft)
		{
			// Here the fallback is None, not N/A, so 0 and any other unlisted value read as no
			// auto-save.
			string retVal = GlobalString("@None");
			// The int is compared as text. For example, 120000 milliseconds becomes "120000" and
			// selects the 120-second label, while 90000 matches nothing.
			switch (autoSaveDraft.ToString())
			{
				case "60000":
					retVal = GlobalString("@Save60sec");
					break;
				case "120000":
					retVal = GlobalString("@Save120sec");
					break;
				case "180000":
					retVal = GlobalString("@Save180sec");
					break;
				case "300000":
					retVal = GlobalString("@Save300sec");
					break;
			}

			return CreateSettingString(formatString, retVal);
		}

		/// <summary>
		/// Creates the forwarding method
		/// </summary>
		/// <param name="formatString">Format string</param>
		/// <param name="forwardMethod">Forwarding method</param>
		/// <returns>Translated string</returns>
		private string CreateSettingForwardMethod(string formatString, string forwardMethod)
		{
			// Recognizes "normal", "plain" and "attachment" in any case; other values show N/A.
			string retVal = GlobalString("@NA");
			switch (forwardMethod.ToLowerInvariant())
			{
				case "normal":
					retVal = GlobalString("@Normal");
					break;
				case "plain":
					retVal = GlobalString("@PlainText");
					break;
				case "attachment":
					retVal = GlobalString("@ForwardAs_Attachment");
					break;
			}

			return CreateSettingString(formatString, retVal);
		}

		/// <summary>
		/// Creates the setting spell check value
		/// </summary>
		/// <param name="formatString">Format string</param>
		/// <param name="spellCheckDictionary">Spell check directionary</param>
		/// <returns>Translated string</returns>
		private string CreateSettingSettingSpellCheck(string formatString, string spellCheckDictionary)
		{
			// Set the Default Dictionary
			System.Globalization.CultureInfo ci = new System.Globalization.CultureInfo(spellCheckDictionary); 
			// The dictionary value is treated as a culture name. For example, "en-US" gives the
			// English name "English (United States)", and an unknown name makes the CultureInfo
			// constructor throw.
			string spellCheckTranslation = ci.EnglishName;
			// An empty or blank value overrides the culture name with the "use language setting"
			// label. An empty string builds the invariant culture above, so that line does not
			// throw for it.
			if (spellCheckDictionary.Trim() == "")
				spellCheckTranslation = GlobalString("@UseLanguageSetting");

			return CreateSettingString(formatString, spellCheckTranslation);
		}

		/// <summary>
		/// Creates the plus action
		/// </summary>
		/// <param name="formatString">Format string</param>
		/// <param name="action">plus addressing action</param>
		/// <returns>Translated string</returns>
		private string CreateSettingPlusAction(string formatString, string action)
		{
			// Unrecognized actions show N/A.
			string retVal = GlobalString("@NA");
			switch (action.ToLowerInvariant())
			{
				case "autocreate":
					retVal = GlobalString("@MoveToFolder");
					break;
				// An empty stored action is itself a meaningful value: it selects the "move if
				// folder exists" label, not N/A.
				case "":
					retVal = GlobalString("@MoveIfFolder");
					break;
				case "inbox":
					retVal = GlobalString("@LeaveInbox");
					break;
			}

			return CreateSettingString(formatString, retVal);
		}

		/// <summary>
		/// Creates the reply header setting
		/// </summary>
		/// <param name="formatString">Format string</param>
		/// <param name="headerType">The current setting</param>
		/// <returns>Translated string</returns>
		private string CreateSettingReplyHeader(string formatString, string headerType)
		{
			// Only "basic" and "full" are recognized, in any case.
			string retVal = GlobalString("@NA");
			switch (headerType.ToLowerInvariant())
			{
				case "basic":
					retVal = GlobalString("@Basic");
					break;
				case "full":
					retVal = GlobalString("@Full");
					break;
			}
			
			return CreateSettingString(formatString, retVal);
		}

		/// <summary>
		/// Creates the delete action
		/// </summary>
		/// <param name="formatString">Format string</param>
		/// <param name="deleteOptionType">The current setting</param>
		/// <returns>Translated string</returns>
		private string CreateSettingDeleteAction(string formatString, DeleteOptionType deleteOptionType)
		{
			// Each of the four listed delete options maps to its own label; any other enum value
			// shows N/A.
			string retVal = GlobalString("@NA");
			switch (deleteOptionType)
			{
				case DeleteOptionType.AutoPurge:
					retVal = GlobalString("@DeleteOption_AutoPurge");
					break;
				case DeleteOptionType.MarkDeleted:
					retVal = GlobalString("@DeleteOption_Mark");
					break;
				case DeleteOptionType.MarkDeletedAndHide:
					retVal = GlobalString("@DeleteOption_MarkAndHide");
					break;
				case DeleteOptionType.MoveToDeletedFolder:
					retVal = GlobalString("@DeleteOption_ToDeletedItems");
					break;
			}

			return CreateSettingString(formatString, retVal);
		}

		/// <summary>
		/// Creates the preview settings
		/// </summary>
		/// <param name="formatString">Format string</param>
		/// <param name="usePreview">if preview is used</param>
		/// <param name="usePreviewOnRight">if lower preview is on</param>
		/// <returns>Translated string</returns>
		private string CreateSettingPreview(string formatString, bool usePreview, bool usePreviewOnRight)
		{
			string retVal = GlobalString("@NA");
			// A disabled preview shows Disabled whatever the position flag says. When preview is
			// on, true gives right side and false gives bottom.
			if (usePreview)
				if (usePreviewOnRight)
					retVal = GlobalString("@RightSide");
				else
					retVal = GlobalString("@Bottom");
			else
				retVal = GlobalString("@Disabled");
			return CreateSettingString(formatString, retVal);
		}

		/// <summary>
		/// Creates a setting string
		/// </summary>
		/// <param name="formatString">Format string</param>
		/// <param name="val">Value to put in placeholder</param>
		/// <returns>Translated string</returns>
		private string CreateSettingString(string formatString, object val)
		{
			// The value is bolded first and then placed into the format string. Strings, ints and
			// other non-bool values pass through their default ToString.
			string retVal = string.Format("<b>{0}</b>", val);
			// formatString must contain the {0} placeholder for the value to appear. Stray braces
			// in the resource text would make string.Format throw a FormatException.
			return string.Format(formatString, retVal);
		}

		/// <summary>
		/// Creates a setting string using yes/no
		/// </summary>
		/// <param name="formatString">Format string</param>
		/// <param name="val">val</param>
		/// <returns>Translated string</returns>
		private string CreateSettingString(string formatString, bool val)
		{
			// Bool arguments bind to this overload rather than the object one, because bool is an
			// exact match. That is why boolean settings show localized Yes or No instead of True
			// or False.
			string retVal = string.Format("<b>{0}</b>", val ? GlobalString("@Yes") : GlobalString("@No"));
			return string.Format(formatString, retVal);
		}

		/// <summary>
		/// Creates a string with a '0' = Never
		/// </summary>
		/// <param name="formatString">Format string</param>
		/// <param name="val">minute value</param>
		/// <returns>Translated string</returns>
		private string CreateSettingAutoRefresh(string formatString, int val)
		{
			// Zero minutes becomes a bolded Never with no unit. Any other number is bolded as
			// digits.
			string retVal = string.Format("<b>{0}</b>", val == 0 ? GlobalString("@Never") : val.ToString());
			// The minutes unit is added outside the bold tags, giving for example "<b>5</b>
			// Minutes".
			if (val != 0)
				retVal += " " + GlobalString("@Minutes");
			return string.Format(formatString, retVal);
		}

		/// <summary>
		/// Determines the type of update
		/// </summary>
		/// <returns>The type of update needed</returns>
		private GlobalUserUpdateType DetermineType()
		{
			// Both target checkboxes checked means a Both update.
			if (this.chkChangeUserSettings.Checked && this.chkChangeDomUserDefaults.Checked)
				return GlobalUserUpdateType.Both;

			// Only domain user defaults checked means a UserDefaults update.
			if (this.chkChangeDomUserDefaults.Checked)
				return GlobalUserUpdateType.UserDefaults;

			// Every other case returns UserSettings, including the case where neither box is
			// checked. ValidateSystemForm rejects that case if it is called first.
			return GlobalUserUpdateType.UserSettings;
		}

		/// <summary>
		/// Performs simple validation
		/// </summary>
		/// <returns>The result of the validation</returns>
		public ValidationType ValidateSystemForm()
		{
			// At least one target checkbox must be checked, otherwise PropagateToDomain would have
			// no meaningful target type.
			if (!this.chkChangeDomUserDefaults.Checked && !this.chkChangeUserSettings.Checked)
				return ValidationType.InvalidSelection;
			return ValidationType.Success;
		}

		/// <summary>
		/// Validation Type
		/// </summary>
		public enum ValidationType
		{
			/// <summary>
			/// Success
			/// </summary>
			Success,
			/// <summary>
			/// Invalid selection
			/// </summary>
			InvalidSelection
		}
	}
}
