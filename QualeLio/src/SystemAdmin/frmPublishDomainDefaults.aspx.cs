/*
 * Shows the server-wide default domain settings on a tabbed admin page and lets an administrator
 * send a chosen subset of them to the domains through UpdateAllDomainSettings. On the first
 * request the Load handler fetches the global mail settings once and writes each value, bold and
 * localized, into the Text of a matching check box; the three formatting helpers do that
 * rendering. The check boxes carry no setting values themselves: when the Go button posts back,
 * the click handler fetches the settings again and turns each ticked box into one GlobalUpdate
 * holding the current default. It sends the batch in one call and then clears the domain cache,
 * and any error in that handler ends up in ResultFailure instead of propagating.
 */
using System;
using System.Web.UI.WebControls;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.Web;
using System.Collections;

namespace QualeLio.SystemAdmin
{
	/// <summary>
	/// GlobalString, PageString, ResultSuccess and ResultFailure are not declared in this class and
	/// are inherited through the CustomPage base chain.
	/// </summary>
	public class frmPublishDomainDefaults : QualeLio.HelperClasses.CustomPage
	{
		protected EvbeDex.Web.Controls.ButtonBarIcon GoImageButton; 
		protected EvbeDex.Web.Controls.ButtonBarIcon BackImageButton; 

		/// <summary>
		/// The tab strip and the MP1 multipage are passed together to RadHelper.Setup on every
		/// load. Tabs are reached both through these Tab fields and by position: Tabs[3] in the
		/// Load handler is the fourth entry in the strip's collection, whichever of these fields
		/// that is.
		/// </summary>
		protected Telerik.WebControls.RadTabStrip TabStrip;
		protected Telerik.WebControls.Tab Tab1;
		protected Telerik.WebControls.Tab Tab2;
		protected Telerik.WebControls.Tab Tab3;
		protected Telerik.WebControls.Tab Tab4;
		protected Telerik.WebControls.Tab Tab5;
		protected Telerik.WebControls.Tab Tab8;

		/// <summary>
		/// Each PageView below pairs with one group of check boxes. Every box has two roles: its
		/// Text is filled with a formatted current default on the first request, and its Checked
		/// state decides whether that default is published when Go is clicked.
		/// </summary>
		protected Telerik.WebControls.RadMultiPage MP1;

		#region Technical Settings
		protected Telerik.WebControls.PageView Technical;
		protected CheckBox SMTPPort;
		protected CheckBox SMTPAltPortEnabled;
		protected CheckBox SMTPAltPort;
		protected CheckBox POPPort;
		protected CheckBox IMAPPort;
		protected CheckBox LDAPPort;
		protected CheckBox SMTPAuthentication;
		protected CheckBox BypassForwardBlacklist;
		protected CheckBox BypassGreyListing;
		/// <summary>
		/// The label for this box shows the negation of defaultAllowUnlimitedAutoResponders, while
		/// the click handler publishes that field as stored.
		/// </summary>
		protected CheckBox chkRestrictAutoResponses;
		/// <summary>
		/// Labelled with the negation of LDAP_DisallowOptOut, so Yes here means LDAP_DisallowOptOut
		/// is false; the click handler sends the stored field.
		/// </summary>
		protected CheckBox LDAPOptOut;
		protected CheckBox SpamRelayOption;
		protected CheckBox SpamForwardOption;
		#endregion

		#region Features Settings
		protected Telerik.WebControls.PageView Features;
		/// <summary>
		/// Feature boxes mostly map to the settings' defaultShow... flags. CatchAllRestriction is
		/// displayed and published as a yes/no reduction of a restriction level instead of the
		/// level itself.
		/// </summary>
		protected CheckBox EnableCalendar;
		protected CheckBox CatchAllRestriction;
		protected CheckBox EnableContacts;
		protected CheckBox EnableDomainAliases;
		protected CheckBox EnableDomainContentFiltering;
		/// <summary>
		/// Table row that holds EnableEmailReports. It is hidden together with tab index 3 when
		/// enterprise functionality is off, and this check runs again on every load.
		/// </summary>
		protected System.Web.UI.HtmlControls.HtmlTableRow trEnableEmailReports;
		protected CheckBox EnableEmailReports;
		protected CheckBox EnableDomainKeys;
		protected CheckBox EnableDomainReports;
		protected CheckBox EnableDomainSpamOptions;
		protected CheckBox EnableMailingLists;
		protected CheckBox EnableNotes;
		protected CheckBox EnableSyncML;
		protected CheckBox EnablePopRetrieval;
		protected CheckBox EnableTasks;
		protected CheckBox EnableUserReports;
		#endregion

		#region Limits Settings
		protected Telerik.WebControls.PageView Limits;
		/// <summary>
		/// Displayed as the stored default divided by 1024, but published as the raw stored value.
		/// </summary>
		protected CheckBox MaxDomainSize;
		protected CheckBox MaxDomainAliases;
		protected CheckBox MaxUsers;
		protected CheckBox MaxAliases;
		protected CheckBox MaxLists;
		protected CheckBox MaxPopRetrievalAccounts;
		protected CheckBox MaxMessageSize;
		protected CheckBox MaxRecipients;
		#endregion

		#region Sharing Settings
		protected Telerik.WebControls.PageView Sharing;
		/// <summary>
		/// Sharing boxes read fields named defaultSharedCal, defaultSharedFolder,
		/// defaultSharedContact and so on, whose names do not match the box names one to one; check
		/// the Load handler and click handler when adding one.
		/// </summary>
		protected CheckBox SharedGAL;
		protected CheckBox SharedCalendars;
		protected CheckBox SharedContacts;
		protected CheckBox SharedFolders;
		protected CheckBox SharedNotes;
		protected CheckBox SharedTasks;
		#endregion

		#region Priority Settings

		protected Telerik.WebControls.PageView PageViewPriority;
		/// <summary>
		/// Most priority settings come in pairs: a value box and an ...Enabled box. Each box yields
		/// its own GlobalUpdate, so ticking only one of a pair sends only that one field.
		/// </summary>
		protected CheckBox chkMessagePriority;
		protected CheckBox chkMessagePriorityEnabled;
		protected CheckBox chkMailingListPriority;
		protected CheckBox chkMailingListPriorityEnabled;
		protected CheckBox chkSecondRetryPriorityEnabled;
		protected CheckBox chkSizeThresholdPriority;
		protected CheckBox chkSizeThresholdPriorityEnabled;
		/// <summary>
		/// Part of a trio with chkSizeThresholdPriority and chkSizeThresholdPriorityEnabled; the
		/// threshold, its priority and its enabled flag are shown and published separately.
		/// </summary>
		protected CheckBox chkSizeThreshold;
		protected CheckBox chkAutoResponderPriority;
		protected CheckBox chkAutoResponderPriorityEnabled;
		protected CheckBox chkBouncePriority;
		protected CheckBox chkBouncePriorityEnabled;
		protected CheckBox chkEmailReportPriority;
		protected CheckBox chkEmailReportPriorityEnabled;
		protected CheckBox chkEventEmailPriority;
		protected CheckBox chkEventEmailPriorityEnabled;
		protected CheckBox chkFirstRetryPriority;
		protected CheckBox chkFirstRetryPriorityEnabled;
		protected CheckBox chkSecondRetryPriority;

		#endregion
        #region Throttling Settings
        protected Telerik.WebControls.PageView PageViewThrottling;
		/// <summary>
		/// Throttling boxes also come in value and Enabled pairs, published independently like the
		/// priority pairs.
		/// </summary>
		protected CheckBox chkMaxMessagesPerHourEnabled;
		protected CheckBox chkMaxMessagesPerHour;
		protected CheckBox chkMaxSmtpOutBandwidthPerHourEnabled;
		protected CheckBox chkMaxSmtpOutBandwidthPerHour;
		protected CheckBox chkMaxBouncesReceivedPerHourEnabled;
		protected CheckBox chkMaxBouncesReceivedPerHour;
        #endregion

        /// <summary>
        /// Wraps the value's string form in &lt;b&gt; tags and puts it into formatString's {0}.
        /// Example: formatString "SMTP port: {0}" with 25 gives "SMTP port: &lt;b&gt;25&lt;/b&gt;".
        /// A null value formats as empty text, giving "&lt;b&gt;&lt;/b&gt;". If formatString has no
        /// {0} the value is dropped, and stray braces in it make string.Format throw
        /// FormatException.
        /// </summary>
        private string CreateSettingString(string formatString, object val)
		{
			string newVal = string.Format("<b>{0}</b>", val);
			return string.Format(formatString, newVal);
		}

		/// <summary>
		/// Treats 0 as no limit: val 0 becomes "&lt;b&gt;Unlimited&lt;/b&gt;", any other val its
		/// decimal text, so 500 gives "&lt;b&gt;500&lt;/b&gt;" and a negative number prints as that
		/// number. The word Unlimited is a fixed literal here, not looked up through PageString or
		/// GlobalString.
		/// </summary>
		private string CreateSettingStringUnlimited(string formatString, int val)
		{
			string newVal = string.Format("<b>{0}</b>", val == 0 ? "Unlimited" : val.ToString());
			return string.Format(formatString, newVal);
		}

        private string CreateSettingString(string formatString, bool val)
        {
            string newVal = string.Format("<b>{0}</b>", val ? GlobalString("@Yes") : GlobalString("@No"));
            return string.Format(formatString, newVal);
        }

		#region Web Form Designer generated code
		/// <summary>
		/// Attaches the Load handler before calling base.OnInit, so it is registered during the
		/// Init phase, ahead of the page's Load.
		/// </summary>
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			this.Load += new System.EventHandler(this.frmPublishDomainDefaults_Load);

			base.OnInit(e);
		}

		#endregion
		/// <summary>
		/// Runs on every request. Tab setup and the enterprise visibility checks run each time, but
		/// the settings fetch and all label filling happen only on the first request. On postbacks
		/// the labels are not rebuilt and the remote settings call is skipped, so the Text shown is
		/// whatever the controls retained.
		/// </summary>
		private void frmPublishDomainDefaults_Load(object sender, System.EventArgs e)
		{		
			// Called first so that the visibility changes below are applied to the strip after
			// RadHelper.Setup has run.
			RadHelper.Setup(TabStrip, MP1, this);
							
			// The email-reports row and tab index 3 are set in both branches, so their visibility
			// follows HasEnterpriseFunctionality on every request, not only the first.
			if (!QualeLio.HelperClasses.CustomMailPage.HasEnterpriseFunctionality)
			{
				trEnableEmailReports.Visible = false;
				TabStrip.Tabs[3].Visible = false;
			}
			else
			{
				trEnableEmailReports.Visible = true;
				TabStrip.Tabs[3].Visible = true;
			}

			if (!Page.IsPostBack)
			{
				// Unlike Tabs[3], Tab5 and Tab8 are assigned only on the first request; on
				// postbacks this method does not change their visibility.
				Tab5.Visible = QualeLio.HelperClasses.CustomMailPage.HasEnterpriseFunctionality;
				Tab8.Visible = QualeLio.HelperClasses.CustomMailPage.HasEnterpriseFunctionality;
			
				// Single fetch for the current user; every label below reads from this one
				// snapshot. This method has no try block, so an exception from the fetch is not
				// handled here.
				EvbeDex.ZallaLio.Remoting.GlobalMailSettingsData globalSettings = QualeLio.HelperClasses.RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);

                // Technical settings
                SMTPPort.Text = CreateSettingString(GlobalString("@SMTPPortOption"), globalSettings.defaultSmtpPort);
                // Which CreateSettingString overload runs depends on the argument's compile-time
                // type: a bool gives the Yes/No text, anything else prints through its own
                // ToString.
                SMTPAltPortEnabled.Text = CreateSettingString(PageString("SMTPAltPortEnabled"), globalSettings.defaultAltSmtpPortEnabled);
                SMTPAltPort.Text = CreateSettingString(PageString("SMTPAltPort"), globalSettings.defaultAltSmtpPort);
                POPPort.Text = CreateSettingString(GlobalString("@POPPortOption"), globalSettings.defaultPopPort);
                IMAPPort.Text = CreateSettingString(PageString("IMAPPort"), globalSettings.defaultImapPort);
                LDAPPort.Text = CreateSettingString(PageString("LDAPPort"), globalSettings.LDAP_Port);
                SMTPAuthentication.Text = CreateSettingString(PageString("SMTPAuthentication"), globalSettings.defaultSmtpAuthenticationRequired);
                // Negated before display, so the label answers whether auto-responders are
                // restricted: defaultAllowUnlimitedAutoResponders true shows No.
                chkRestrictAutoResponses.Text = CreateSettingString(PageString("RestrictAutoResponders"), !globalSettings.defaultAllowUnlimitedAutoResponders);
                BypassForwardBlacklist.Text = CreateSettingString(PageString("BypassForwardBlacklist"), globalSettings.defaultBypassForwardBlackList);
                BypassGreyListing.Text = CreateSettingString(GlobalString("@DisableGreylistingOption"), globalSettings.defaultBypassGreyListing);
                // Also negated: LDAP_DisallowOptOut false shows Yes.
                LDAPOptOut.Text = CreateSettingString(PageString("LDAPOptOut"), !globalSettings.LDAP_DisallowOptOut);
                // ToString is applied before formatting, so the spam options are printed in their
                // text form; the click handler sends the same ToString text.
                SpamForwardOption.Text = CreateSettingString(PageString("SpamForwardOption"), globalSettings.defaultSpamForwardOption.ToString());
                SpamRelayOption.Text = CreateSettingString(PageString("SpamRelayOption"), globalSettings.defaultSpamRelayOption.ToString());

                //Priority settings
                chkMessagePriority.Text = CreateSettingString(PageString("MessagePriority"), globalSettings.defaultMessagePriority.ToString());
                chkMessagePriorityEnabled.Text = CreateSettingString(PageString("MessagePriorityEnabled"), globalSettings.defaultMessagePriorityEnabled);
                // Each priority value is shown next to its Enabled flag, but the two are separate
                // boxes and separate settings.
                chkAutoResponderPriority.Text = CreateSettingString(PageString("AutoResponderPriority"), globalSettings.defaultMessagePriority_AutoResponderPriority);
                chkAutoResponderPriorityEnabled.Text = CreateSettingString(PageString("AutoResponderPriorityEnabled"), globalSettings.defaultMessagePriority_AutoResponderPriorityEnabled);
                chkBouncePriority.Text = CreateSettingString(PageString("BouncePriority"), globalSettings.defaultMessagePriority_BouncePriority);
                chkBouncePriorityEnabled.Text = CreateSettingString(PageString("BouncePriorityEnabled"), globalSettings.defaultMessagePriority_BouncePriorityEnabled);
                chkEmailReportPriority.Text = CreateSettingString(PageString("EmailReportPriority"), globalSettings.defaultMessagePriority_EmailReportPriority);
                chkEmailReportPriorityEnabled.Text = CreateSettingString(PageString("EmailReportPriorityEnabled"), globalSettings.defaultMessagePriority_EmailReportPriorityEnabled);
                chkEventEmailPriority.Text = CreateSettingString(PageString("EventEmailPriority"), globalSettings.defaultMessagePriority_EventEmailPriority);
                chkEventEmailPriorityEnabled.Text = CreateSettingString(PageString("EventEmailPriorityEnabled"), globalSettings.defaultMessagePriority_EventEmailPriorityEnabled);
                chkFirstRetryPriority.Text = CreateSettingString(PageString("FirstRetryPriority"), globalSettings.defaultMessagePriority_FirstRetryPriority);
                chkFirstRetryPriorityEnabled.Text = CreateSettingString(PageString("FirstRetryPriorityEnabled"), globalSettings.defaultMessagePriority_FirstRetryPriorityEnabled);
                chkSecondRetryPriority.Text = CreateSettingString(PageString("SecondRetryPriority"), globalSettings.defaultMessagePriority_SecondRetryPriority);
                chkSecondRetryPriorityEnabled.Text = CreateSettingString(PageString("SecondRetryPriorityEnabled"), globalSettings.defaultMessagePriority_SecondRetryPriorityEnabled);
                chkMailingListPriority.Text = CreateSettingString(PageString("MailingListPriority"), globalSettings.defaultMessagePriority_MailingListPriority);
                chkMailingListPriorityEnabled.Text = CreateSettingString(PageString("MailingListPriorityEnabled"), globalSettings.defaultMessagePriority_MailingListPriorityEnabled);
                // The size threshold is printed as stored, with no unit conversion, unlike
                // MaxDomainSize in the limits section.
                chkSizeThreshold.Text = CreateSettingString(PageString("PrioritySizeThreshold"), globalSettings.defaultMessagePriority_SizeThreshold);
                chkSizeThresholdPriority.Text = CreateSettingString(PageString("SizePriority"), globalSettings.defaultMessagePriority_SizeThresholdPriority);
                chkSizeThresholdPriorityEnabled.Text = CreateSettingString(PageString("SizePriorityEnabled"), globalSettings.defaultMessagePriority_SizeThresholdEnabled);

                //Features settings
                EnableDomainAliases.Text = CreateSettingString(PageString("EnableDomainAliases"), globalSettings.defaultShowDomainAliasMenu);
                EnableMailingLists.Text = CreateSettingString(PageString("EnableMailingLists"), globalSettings.defaultShowListMenu);
                EnableDomainSpamOptions.Text = CreateSettingString(PageString("EnableDomainSpamOptions"), globalSettings.defaultShowSpamMenu);
                EnableDomainContentFiltering.Text = CreateSettingString(PageString("EnableDomainContentFiltering"), globalSettings.defaultShowContentFilteringMenu);
                EnablePopRetrieval.Text = CreateSettingString(PageString("EnablePopRetrieval"), globalSettings.defaultEnablePopRetrieval);
                EnableUserReports.Text = CreateSettingString(PageString("EnableUserReports"), globalSettings.defaultShowUserReports);
                EnableDomainReports.Text = CreateSettingString(PageString("EnableDomainReports"), globalSettings.defaultShowDomainReports);
                EnableEmailReports.Text = CreateSettingString(PageString("EnableEmailReports"), globalSettings.defaultEnableEmailReports);
                EnableDomainKeys.Text = CreateSettingString(PageString("EnableDomainKeys"), globalSettings.defaultEnableDomainKeys);
                EnableCalendar.Text = CreateSettingString(PageString("EnableCalendar"), globalSettings.defaultShowCalendar);
                EnableContacts.Text = CreateSettingString(PageString("EnableContacts"), globalSettings.defaultShowContacts);
                EnableNotes.Text = CreateSettingString(PageString("EnableNotes"), globalSettings.defaultShowNotes);
                EnableTasks.Text = CreateSettingString(PageString("EnableTasks"), globalSettings.defaultShowTasks);
                // The catch-all level is reduced to a yes/no: only
                // CatchAllRestrictionLevel.Enabled shows Yes, and every other level shows No.
                CatchAllRestriction.Text = CreateSettingString(PageString("EnableCatchAlls"), globalSettings.defaultCaRestrictionLevel == CatchAllRestrictionLevel.Enabled);
                // The format string is a global string with ": {0}" appended here, not a page
                // string that already holds the placeholder. If the global string itself contains
                // braces, string.Format throws.
                EnableSyncML.Text = CreateSettingString(GlobalString("@EnableSyncML") + ": {0}", globalSettings.defaultSyncML);

                //Domain Limit settings
                MaxDomainSize.Text = CreateSettingStringUnlimited(PageString("MaxDomainSize"), globalSettings.defaultMaxDomainSize/1024);
                // Limits use the Unlimited helper, so a stored 0 reads as Unlimited. The
                // MaxDomainSize line above uses integer division by 1024, so 5120 shows as 5,
                // while the click handler publishes the undivided value.
                MaxDomainAliases.Text = CreateSettingStringUnlimited(PageString("DomainAliases"), globalSettings.defaultMaxDomainAliases);
                MaxUsers.Text = CreateSettingStringUnlimited(PageString("MaxUsers"), globalSettings.defaultMaxDomainUsers);
                MaxAliases.Text = CreateSettingStringUnlimited(PageString("MaxAliases"), globalSettings.defaultMaxAliases);
                MaxLists.Text = CreateSettingStringUnlimited(PageString("MaxLists"), globalSettings.defaultMaxLists);
                MaxPopRetrievalAccounts.Text = CreateSettingStringUnlimited(PageString("MaxPopRetrievalAccounts"), globalSettings.defaultMaxPopRetrievalAccounts);
                MaxMessageSize.Text = CreateSettingStringUnlimited(PageString("MaxMessageSize"), globalSettings.defaultMaxMessageSize);
                MaxRecipients.Text = CreateSettingStringUnlimited(PageString("MaxRecipients"), globalSettings.defaultMaxRecipients);

                //Throttling settings
                chkMaxMessagesPerHour.Text = CreateSettingString(PageString("MaxMessagesSentPerHour"), globalSettings.defaultMaxMessagesPerHour);
                // Throttling values go through the plain helper, so a stored 0 prints as 0 rather
                // than Unlimited.
                chkMaxMessagesPerHourEnabled.Text = CreateSettingString(PageString("MaxMessagesSentPerHourEnabled"), globalSettings.defaultMaxMessagesPerHourEnabled);
                // The bandwidth labels use global strings, unlike the other throttling labels,
                // which use page strings.
                chkMaxSmtpOutBandwidthPerHour.Text = CreateSettingString(GlobalString("@BandwidthPerHourOption"), globalSettings.defaultMaxSmtpOutBandwidthPerHour);
                chkMaxSmtpOutBandwidthPerHourEnabled.Text = CreateSettingString(GlobalString("@BandwidthPerHourEnabledOption"), globalSettings.defaultMaxSmtpOutBandwidthPerHourEnabled);
                chkMaxBouncesReceivedPerHour.Text = CreateSettingString(PageString("MaxBouncesReceivedPerHour"), globalSettings.defaultMaxBouncesReceivedPerHour);
                chkMaxBouncesReceivedPerHourEnabled.Text = CreateSettingString(PageString("MaxBouncesReceivedPerHourEnabled"), globalSettings.defaultMaxBouncesReceivedPerHourEnabled);

                //Sharing settings
                SharedCalendars.Text = CreateSettingString(PageString("SharedCalendars"), globalSettings.defaultSharedCal);
                // Sharing flags are displayed with the Yes/No text when the fields are bools.
                SharedFolders.Text = CreateSettingString(PageString("SharedFolders"), globalSettings.defaultSharedFolder);
                SharedTasks.Text = CreateSettingString(PageString("SharedTasks"), globalSettings.defaultSharedTasks);
                SharedNotes.Text = CreateSettingString(PageString("SharedNotes"), globalSettings.defaultSharedNotes);
                SharedContacts.Text = CreateSettingString(PageString("SharedContacts"), globalSettings.defaultSharedContact);
                SharedGAL.Text = CreateSettingString(PageString("SharedGAL"), globalSettings.defaultSharedGAL);               
            }
		}

		#region Button Click Events
		/// <summary>
		/// Builds a batch of GlobalUpdate entries, one per ticked check box. Each entry carries the
		/// default as fetched now, not the text shown on the page, and the whole batch is sent in
		/// one call. Unticked boxes add nothing, so with none ticked an empty array is sent. The
		/// try covers the fetch, the update and the cache clear; on any exception its message
		/// becomes ResultFailure and ResultSuccess is not set.
		/// </summary>
		protected void GoImageButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Fetched again because the Load handler's copy was a local and is not kept across
				// requests. If the defaults changed after the page was shown, the newer values are
				// the ones published.
				EvbeDex.ZallaLio.Remoting.GlobalMailSettingsData globalSettings = QualeLio.HelperClasses.RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);
				// Untyped list that is turned into GlobalUpdate[] at the end. Every item added
				// must be a GlobalUpdate, or the ToArray call throws InvalidCastException.
				ArrayList updates = new ArrayList();

				if (SMTPPort.Checked)
					updates.Add(new EvbeDex.ZallaLio.Remoting.GlobalUpdate(GlobalUpdateFieldType.SmtpPort, globalSettings.defaultSmtpPort));
				if (SMTPAltPortEnabled.Checked)
					updates.Add(new EvbeDex.ZallaLio.Remoting.GlobalUpdate(GlobalUpdateFieldType.AlternateSmtpPortEnabled, globalSettings.defaultAltSmtpPortEnabled));
				if (SMTPAltPort.Checked)
					updates.Add(new EvbeDex.ZallaLio.Remoting.GlobalUpdate(GlobalUpdateFieldType.AlternateSmtpPort, globalSettings.defaultAltSmtpPort));
				if (POPPort.Checked)
					updates.Add(new EvbeDex.ZallaLio.Remoting.GlobalUpdate(GlobalUpdateFieldType.PopPort, globalSettings.defaultPopPort));
				if (IMAPPort.Checked)
					updates.Add(new EvbeDex.ZallaLio.Remoting.GlobalUpdate(GlobalUpdateFieldType.ImapPort, globalSettings.defaultImapPort));
				if (LDAPPort.Checked)
					updates.Add(new EvbeDex.ZallaLio.Remoting.GlobalUpdate(GlobalUpdateFieldType.LDAPPort, globalSettings.LDAP_Port));
				if (SMTPAuthentication.Checked)
					updates.Add(new EvbeDex.ZallaLio.Remoting.GlobalUpdate(GlobalUpdateFieldType.IsSmtpAuthenticationRequired, globalSettings.defaultSmtpAuthenticationRequired));
				// Sends defaultAllowUnlimitedAutoResponders as stored, not the negation shown in
				// this box's label.
				if (chkRestrictAutoResponses.Checked)
					updates.Add(new EvbeDex.ZallaLio.Remoting.GlobalUpdate(GlobalUpdateFieldType.RestrictAutoResponses, globalSettings.defaultAllowUnlimitedAutoResponders));
				if (BypassGreyListing.Checked)
					updates.Add(new EvbeDex.ZallaLio.Remoting.GlobalUpdate(GlobalUpdateFieldType.BypassGreylisting, globalSettings.defaultBypassGreyListing));				
				if (BypassForwardBlacklist.Checked)
					updates.Add(new EvbeDex.ZallaLio.Remoting.GlobalUpdate(GlobalUpdateFieldType.BypassForwardBlacklist, globalSettings.defaultBypassForwardBlackList));				
				// LDAP_DisallowOptOut is likewise sent as stored, while its label shows the
				// negation.
				if (LDAPOptOut.Checked)
					updates.Add(new EvbeDex.ZallaLio.Remoting.GlobalUpdate(GlobalUpdateFieldType.LDAPDisallowOptOut, globalSettings.LDAP_DisallowOptOut));
				// Spam options are sent as their ToString text, the same form the labels display.
				if (SpamForwardOption.Checked)
					updates.Add(new EvbeDex.ZallaLio.Remoting.GlobalUpdate(GlobalUpdateFieldType.SpamForwardOption, globalSettings.defaultSpamForwardOption.ToString()));
				if (SpamRelayOption.Checked)
					updates.Add(new EvbeDex.ZallaLio.Remoting.GlobalUpdate(GlobalUpdateFieldType.SpamRelayOption, globalSettings.defaultSpamRelayOption.ToString()));
				// A priority value and its Enabled flag are separate updates, so a domain can
				// receive one without the other.
				if (chkMessagePriority.Checked)
					updates.Add(new EvbeDex.ZallaLio.Remoting.GlobalUpdate(GlobalUpdateFieldType.MessagePriority, globalSettings.defaultMessagePriority));
				if (chkMessagePriorityEnabled.Checked)
					updates.Add(new EvbeDex.ZallaLio.Remoting.GlobalUpdate(GlobalUpdateFieldType.MessagePriorityEnabled, globalSettings.defaultMessagePriorityEnabled));
				if (chkAutoResponderPriority.Checked)
					updates.Add(new EvbeDex.ZallaLio.Remoting.GlobalUpdate(GlobalUpdateFieldType.AutoResponderPriority, globalSettings.defaultMessagePriority_AutoResponderPriority));
				if (chkAutoResponderPriorityEnabled.Checked)
					updates.Add(new EvbeDex.ZallaLio.Remoting.GlobalUpdate(GlobalUpdateFieldType.AutoResponderPriorityEnabled, globalSettings.defaultMessagePriority_AutoResponderPriorityEnabled));
				if (chkBouncePriority.Checked)
					updates.Add(new EvbeDex.ZallaLio.Remoting.GlobalUpdate(GlobalUpdateFieldType.BouncePriority, globalSettings.defaultMessagePriority_BouncePriority));
				if (chkBouncePriorityEnabled.Checked)
					updates.Add(new EvbeDex.ZallaLio.Remoting.GlobalUpdate(GlobalUpdateFieldType.BouncePriorityEnabled, globalSettings.defaultMessagePriority_BouncePriorityEnabled));
				if (chkEmailReportPriority.Checked)
					updates.Add(new EvbeDex.ZallaLio.Remoting.GlobalUpdate(GlobalUpdateFieldType.EmailReportPriority, globalSettings.defaultMessagePriority_EmailReportPriority));
				if (chkEmailReportPriorityEnabled.Checked)
					updates.Add(new EvbeDex.ZallaLio.Remoting.GlobalUpdate(GlobalUpdateFieldType.EmailReportPriorityEnabled, globalSettings.defaultMessagePriority_EmailReportPriorityEnabled));
				if (chkEventEmailPriority.Checked)
					updates.Add(new EvbeDex.ZallaLio.Remoting.GlobalUpdate(GlobalUpdateFieldType.EventEmailPriority, globalSettings.defaultMessagePriority_EventEmailPriority));
				if (chkEventEmailPriorityEnabled.Checked)
					updates.Add(new EvbeDex.ZallaLio.Remoting.GlobalUpdate(GlobalUpdateFieldType.EventEmailPriorityEnabled, globalSettings.defaultMessagePriority_EventEmailPriorityEnabled));
				if (chkFirstRetryPriority.Checked)
					updates.Add(new EvbeDex.ZallaLio.Remoting.GlobalUpdate(GlobalUpdateFieldType.FirstRetryPriority, globalSettings.defaultMessagePriority_FirstRetryPriority));
				if (chkFirstRetryPriorityEnabled.Checked)
					updates.Add(new EvbeDex.ZallaLio.Remoting.GlobalUpdate(GlobalUpdateFieldType.FirstRetryPriorityEnabled, globalSettings.defaultMessagePriority_FirstRetryPriorityEnabled));
				if (chkSecondRetryPriority.Checked)
					updates.Add(new EvbeDex.ZallaLio.Remoting.GlobalUpdate(GlobalUpdateFieldType.SecondRetryPriority, globalSettings.defaultMessagePriority_SecondRetryPriority));
				if (chkSecondRetryPriorityEnabled.Checked)
					updates.Add(new EvbeDex.ZallaLio.Remoting.GlobalUpdate(GlobalUpdateFieldType.SecondRetryPriorityEnabled, globalSettings.defaultMessagePriority_SecondRetryPriorityEnabled));
				if (chkMailingListPriority.Checked)
					updates.Add(new EvbeDex.ZallaLio.Remoting.GlobalUpdate(GlobalUpdateFieldType.MailingListPriority, globalSettings.defaultMessagePriority_MailingListPriority));
				if (chkMailingListPriorityEnabled.Checked)
					updates.Add(new EvbeDex.ZallaLio.Remoting.GlobalUpdate(GlobalUpdateFieldType.MailingListPriorityEnabled, globalSettings.defaultMessagePriority_MailingListPriorityEnabled));
				// The size threshold, its priority and its enabled flag each add their own entry
				// when ticked.
				if (chkSizeThreshold.Checked)
					updates.Add(new EvbeDex.ZallaLio.Remoting.GlobalUpdate(GlobalUpdateFieldType.PrioritySizeThreshold, globalSettings.defaultMessagePriority_SizeThreshold));
				if (chkSizeThresholdPriority.Checked)
					updates.Add(new EvbeDex.ZallaLio.Remoting.GlobalUpdate(GlobalUpdateFieldType.SizeThresholdPriority, globalSettings.defaultMessagePriority_SizeThresholdPriority));
				if (chkSizeThresholdPriorityEnabled.Checked)
					updates.Add(new EvbeDex.ZallaLio.Remoting.GlobalUpdate(GlobalUpdateFieldType.SizeThresholdEnabled, globalSettings.defaultMessagePriority_SizeThresholdEnabled));
				if (EnableDomainAliases.Checked)
					updates.Add(new EvbeDex.ZallaLio.Remoting.GlobalUpdate(GlobalUpdateFieldType.ShowDomainAliasMenu, globalSettings.defaultShowDomainAliasMenu));
				if (EnableMailingLists.Checked)
					updates.Add(new EvbeDex.ZallaLio.Remoting.GlobalUpdate(GlobalUpdateFieldType.ShowListMenu, globalSettings.defaultShowListMenu));
				if (EnableDomainSpamOptions.Checked)
					updates.Add(new EvbeDex.ZallaLio.Remoting.GlobalUpdate(GlobalUpdateFieldType.ShowSpamMenu, globalSettings.defaultShowSpamMenu));
				if (EnableDomainContentFiltering.Checked)
					updates.Add(new EvbeDex.ZallaLio.Remoting.GlobalUpdate(GlobalUpdateFieldType.ShowContentFilteringMenu, globalSettings.defaultShowContentFilteringMenu));
				if (EnablePopRetrieval.Checked)
					updates.Add(new EvbeDex.ZallaLio.Remoting.GlobalUpdate(GlobalUpdateFieldType.EnablePopRetrieval, globalSettings.defaultEnablePopRetrieval));
				if (EnableUserReports.Checked)
					updates.Add(new EvbeDex.ZallaLio.Remoting.GlobalUpdate(GlobalUpdateFieldType.ShowUserReports, globalSettings.defaultShowUserReports));
				if (EnableDomainReports.Checked)
					updates.Add(new EvbeDex.ZallaLio.Remoting.GlobalUpdate(GlobalUpdateFieldType.ShowDomainReports, globalSettings.defaultShowDomainReports));
				if (EnableEmailReports.Checked)
					updates.Add(new EvbeDex.ZallaLio.Remoting.GlobalUpdate(GlobalUpdateFieldType.EnableEmailReports, globalSettings.defaultEnableEmailReports));
				if (EnableDomainKeys.Checked)
					updates.Add(new EvbeDex.ZallaLio.Remoting.GlobalUpdate(GlobalUpdateFieldType.EnableDomainKeys, globalSettings.defaultEnableDomainKeys));
				if (EnableCalendar.Checked)
					updates.Add(new EvbeDex.ZallaLio.Remoting.GlobalUpdate(GlobalUpdateFieldType.ShowCalendar, globalSettings.defaultShowCalendar));
				if (EnableContacts.Checked)
					updates.Add(new EvbeDex.ZallaLio.Remoting.GlobalUpdate(GlobalUpdateFieldType.ShowContacts, globalSettings.defaultShowContacts));
				if (EnableNotes.Checked)
					updates.Add(new EvbeDex.ZallaLio.Remoting.GlobalUpdate(GlobalUpdateFieldType.ShowNotes, globalSettings.defaultShowNotes));
				if (EnableSyncML.Checked)
					updates.Add(new EvbeDex.ZallaLio.Remoting.GlobalUpdate(GlobalUpdateFieldType.SyncML, globalSettings.defaultSyncML));
				if (EnableTasks.Checked)
					updates.Add(new EvbeDex.ZallaLio.Remoting.GlobalUpdate(GlobalUpdateFieldType.ShowTasks, globalSettings.defaultShowTasks));
				// Sends a bool for CaRestrictionLevel, namely whether the level equals Enabled.
				// This is the same reduction the label uses, so every other level goes out as
				// false.
				if (CatchAllRestriction.Checked)
					updates.Add(new EvbeDex.ZallaLio.Remoting.GlobalUpdate(GlobalUpdateFieldType.CaRestrictionLevel, globalSettings.defaultCaRestrictionLevel == CatchAllRestrictionLevel.Enabled));
				// Sends the raw defaultMaxDomainSize, not the value divided by 1024 that the label
				// shows.
				if (MaxDomainSize.Checked)
					updates.Add(new EvbeDex.ZallaLio.Remoting.GlobalUpdate(GlobalUpdateFieldType.MaxSize, globalSettings.defaultMaxDomainSize));
				if (MaxDomainAliases.Checked)
					updates.Add(new EvbeDex.ZallaLio.Remoting.GlobalUpdate(GlobalUpdateFieldType.MaxDomainAliases, globalSettings.defaultMaxDomainAliases));
				if (MaxUsers.Checked)
					updates.Add(new EvbeDex.ZallaLio.Remoting.GlobalUpdate(GlobalUpdateFieldType.MaxUsers, globalSettings.defaultMaxDomainUsers));
				if (MaxAliases.Checked)
					updates.Add(new EvbeDex.ZallaLio.Remoting.GlobalUpdate(GlobalUpdateFieldType.MaxAliases, globalSettings.defaultMaxAliases));
				if (MaxLists.Checked)
					updates.Add(new EvbeDex.ZallaLio.Remoting.GlobalUpdate(GlobalUpdateFieldType.MaxLists, globalSettings.defaultMaxLists));
				if (MaxPopRetrievalAccounts.Checked)
					updates.Add(new EvbeDex.ZallaLio.Remoting.GlobalUpdate(GlobalUpdateFieldType.MaxPopRetrievalAccounts, globalSettings.defaultMaxPopRetrievalAccounts));
				if (MaxMessageSize.Checked)
					updates.Add(new EvbeDex.ZallaLio.Remoting.GlobalUpdate(GlobalUpdateFieldType.MaxMessageSize, globalSettings.defaultMaxMessageSize));
				if (MaxRecipients.Checked)
					updates.Add(new EvbeDex.ZallaLio.Remoting.GlobalUpdate(GlobalUpdateFieldType.MaxRecipients, globalSettings.defaultMaxRecipients));
				// Throttling pairs follow the same one-box-one-update rule as the priority pairs.
				if (chkMaxMessagesPerHour.Checked)
					updates.Add(new EvbeDex.ZallaLio.Remoting.GlobalUpdate(GlobalUpdateFieldType.MaxMessagesSentPerHour, globalSettings.defaultMaxMessagesPerHour));
				if (chkMaxMessagesPerHourEnabled.Checked)
					updates.Add(new EvbeDex.ZallaLio.Remoting.GlobalUpdate(GlobalUpdateFieldType.MaxMessagesSentPerHourEnabled, globalSettings.defaultMaxMessagesPerHourEnabled));
				if (chkMaxSmtpOutBandwidthPerHour.Checked)
					updates.Add(new EvbeDex.ZallaLio.Remoting.GlobalUpdate(GlobalUpdateFieldType.MaxSmtpOutBandwidthPerHour, globalSettings.defaultMaxSmtpOutBandwidthPerHour));
				if (chkMaxSmtpOutBandwidthPerHourEnabled.Checked)
					updates.Add(new EvbeDex.ZallaLio.Remoting.GlobalUpdate(GlobalUpdateFieldType.MaxSmtpOutBandwidthPerHourEnabled, globalSettings.defaultMaxSmtpOutBandwidthPerHourEnabled));
				if (chkMaxBouncesReceivedPerHour.Checked)
					updates.Add(new EvbeDex.ZallaLio.Remoting.GlobalUpdate(GlobalUpdateFieldType.MaxBouncesReceivedPerHour, globalSettings.defaultMaxBouncesReceivedPerHour));
				if (chkMaxBouncesReceivedPerHourEnabled.Checked)
					updates.Add(new EvbeDex.ZallaLio.Remoting.GlobalUpdate(GlobalUpdateFieldType.MaxBouncesReceivedPerHourEnabled, globalSettings.defaultMaxBouncesReceivedPerHourEnabled));
				// Sharing flags are published under EnableShared... field types, one per ticked
				// box.
				if (SharedCalendars.Checked)
					updates.Add(new EvbeDex.ZallaLio.Remoting.GlobalUpdate(GlobalUpdateFieldType.EnableSharedCalendars, globalSettings.defaultSharedCal));
				if (SharedFolders.Checked)
					updates.Add(new EvbeDex.ZallaLio.Remoting.GlobalUpdate(GlobalUpdateFieldType.EnableSharedFolders, globalSettings.defaultSharedFolder));
				if (SharedTasks.Checked)
					updates.Add(new EvbeDex.ZallaLio.Remoting.GlobalUpdate(GlobalUpdateFieldType.EnableSharedTasks, globalSettings.defaultSharedTasks));
				if (SharedNotes.Checked)
					updates.Add(new EvbeDex.ZallaLio.Remoting.GlobalUpdate(GlobalUpdateFieldType.EnableSharedNotes, globalSettings.defaultSharedNotes));
				if (SharedContacts.Checked)
					updates.Add(new EvbeDex.ZallaLio.Remoting.GlobalUpdate(GlobalUpdateFieldType.EnableSharedContacts, globalSettings.defaultSharedContact));
				if (SharedGAL.Checked)
					updates.Add(new EvbeDex.ZallaLio.Remoting.GlobalUpdate(GlobalUpdateFieldType.EnableSharedGAL, globalSettings.defaultSharedGAL));
                
				// ToArray(typeof(GlobalUpdate)) builds an array whose runtime type is
				// GlobalUpdate[], so the cast succeeds. A plain ToArray() would return object[],
				// and this cast would throw.
				QualeLio.HelperClasses.RemoteWrapper.UpdateAllDomainSettings(Global.CurrentUser, (GlobalUpdate[])updates.ToArray(typeof(GlobalUpdate)));
				// Reached only after UpdateAllDomainSettings returns; if that call throws, control
				// jumps to the catch and the cache is not cleared.
				QualeLio.HelperClasses.UserCache.ClearAllDomainCache(Global.CurrentUser);
				
				// The success text is the page string PropagationStarted, set only after both
				// remote calls have returned.
				ResultSuccess = PageString("PropagationStarted");	
			}
			catch (Exception ex)
			{
				// Only the exception's Message is kept; the stack trace and inner exceptions are
				// neither shown nor logged here.
				ResultFailure = ex.Message;
			}
		}

		#endregion
    }
}
