/*
 * Shows the mail server's global protocol settings on a tabbed admin page for SMTP, POP, IMAP,
 * LDAP and outbound delivery, and writes edits back through RemoteWrapper. On the first request
 * the load handler builds the relay option list, hides tabs and rows based on licensing, reads
 * GlobalMailSettingsData once, copies each value into its control and builds the outbound and
 * submission IP drop-downs. The save handler reads the settings again and overlays the parsed
 * control values. It checks the spam thread count and the POP retrieval fields on the way, sends
 * the whole object back and reports the outcome through ResultSuccess or ResultFailure.
 */
namespace QualeLio.SystemAdmin
{
    using QualeLio.HelperClasses;
    using EvbeDex.ZallaLio.Remoting;
    using System;
    using System.Collections.Generic;
    using System.Net;
    using Telerik.WebControls;

    /// <summary>
    /// The protected fields are the page's server controls. They are filled only by the load
    /// handler and read only by the save handler and SetPopRetrievalSettings.
    /// </summary>
    public class frmProtocolSettings : CustomPage
    {
        protected EvbeDex.Web.Controls.ButtonBarIcon SaveTextImageButton;
        protected Telerik.WebControls.RadTabStrip TabStrip;
        protected Telerik.WebControls.Tab Tab1;
        protected Telerik.WebControls.Tab Tab2;
        protected Telerik.WebControls.Tab Tab3;
        protected Telerik.WebControls.Tab Tab4;
        protected Telerik.WebControls.Tab Tab5;
        protected Telerik.WebControls.RadMultiPage MP1;
        protected Telerik.WebControls.PageView PageViewPOP;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel12;
        protected EvbeDex.Web.Controls.ValidatedTextBox commandTimeOutBoxPOP;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel13;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel11;
        protected EvbeDex.Web.Controls.ValidatedTextBox maxBadCommandsBoxPOP;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel14;
        protected EvbeDex.Web.Controls.ValidatedTextBox maxThreadsBoxPOP;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel32;
        /// <summary>
        /// The rows trPopRet1 to trPopRet3 are hidden together in the load handler when the lite
        /// license applies, which removes the POP retrieval inputs from view.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlTableRow trPopRet1;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel9;
        protected EvbeDex.Web.Controls.ValidatedTextBox txtPopRetrievalDownloadPath;
        protected System.Web.UI.HtmlControls.HtmlTableRow trPopRet2;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel5;
        /// <summary>
        /// A plain TextBox rather than a ValidatedTextBox, so its value is checked with
        /// int.TryParse in SetPopRetrievalSettings instead of relying on control validation.
        /// </summary>
        protected System.Web.UI.WebControls.TextBox maxThreadsBoxPopRetrieval;
        protected System.Web.UI.HtmlControls.HtmlTableRow trPopRet3;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel4;
        protected System.Web.UI.WebControls.TextBox txtPopRetrievalInterval;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel10;
        protected Telerik.WebControls.PageView PageViewSMTP;
        protected EvbeDex.Web.Controls.WarningMessage RelayWarningMessage;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel31;
        protected System.Web.UI.WebControls.DropDownList lstRelayOptions;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel15;
        protected EvbeDex.Web.Controls.ValidatedTextBox txtSessionTimeout;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel16;
        protected System.Web.UI.WebControls.CheckBox chkSMTPSessionTimeoutEnabled;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel18;
        protected EvbeDex.Web.Controls.ValidatedTextBox txtCommandTimeout;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel19;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel17;
        protected EvbeDex.Web.Controls.ValidatedTextBox txtMaximumBadCommands;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel20;
        protected EvbeDex.Web.Controls.ValidatedTextBox txtMaximumThreads;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel37;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel29;
        protected EvbeDex.Web.Controls.ValidatedTextBox txtMaximumHopCount;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel25;
        protected EvbeDex.Web.Controls.ValidatedTextBox txtMaxIncomingMessageSizeInMB;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel26;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel28;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel22;
        protected EvbeDex.Web.Controls.ValidatedTextBox txtMaxBadRecipients;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel30;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel23;
        protected System.Web.UI.WebControls.DropDownList ddSubPortIP;
        protected EvbeDex.Web.Controls.ValidatedTextBox txtSubPort;
        protected System.Web.UI.WebControls.CheckBox chkSubmission;
        protected System.Web.UI.WebControls.CheckBox chkEnableVRFY;
        protected System.Web.UI.WebControls.CheckBox chkEnableEXPN;
        protected System.Web.UI.WebControls.CheckBox chksmtpAuthBypassRelay;
        protected EvbeDex.Web.Controls.GlobalizedCheckbox chkEnforceSMTPAuth;
        protected EvbeDex.Web.Controls.GlobalizedCheckbox chkNoAuthLogin;
        protected Telerik.WebControls.PageView PageViewIMAP;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel7;
        protected EvbeDex.Web.Controls.ValidatedTextBox commandTimeOutBoxIMAP;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel8;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel6;
        protected EvbeDex.Web.Controls.ValidatedTextBox maxBadCommandsBoxIMAP;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel21;
        protected EvbeDex.Web.Controls.ValidatedTextBox txtImapMaxConnections;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel38;
        protected EvbeDex.Web.Controls.GlobalizedCheckbox chkIdleEnabled;
        protected System.Web.UI.HtmlControls.HtmlTableRow Tr3;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel27;
        protected EvbeDex.Web.Controls.ValidatedTextBox txtImapMaxIdleConnections;
        protected Telerik.WebControls.PageView PageViewLDAP;
        protected EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel36;
        protected EvbeDex.Web.Controls.ValidatedTextBox ldap_SessionTimeout;
        protected EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel35;
        protected EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel34;
        protected EvbeDex.Web.Controls.ValidatedTextBox ldap_CommandTimeout;
        protected EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel33;
        protected Telerik.WebControls.PageView PageViewSMTPOut;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel1;
        /// <summary>
        /// Item values are "Primary", "DomainIP" or a literal address string, and the save handler
        /// maps them onto OutboundDeliveryBindingOption.
        /// </summary>
        protected System.Web.UI.WebControls.DropDownList OutboundIP;
        protected EvbeDex.Web.Controls.GlobalizedCheckbox chkFallback;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel2;
        protected EvbeDex.Web.Controls.ValidatedTextBox txtDeliveryCommandTimeout;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel24;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel39;
        /// <summary>
        /// A plain TextBox whose value must parse as a positive integer, or the save handler stops
        /// before anything is sent.
        /// </summary>
        protected System.Web.UI.WebControls.TextBox txtMaxSpamThreads;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel3;
        protected EvbeDex.Web.Controls.ValidatedTextBox maxRelayThreadsBox;
        protected EvbeDex.Web.Controls.GlobalizedCheckbox chkEnableDnsCache;

        /// <summary>
        /// The Load handler is attached before base.OnInit runs, so it is in place before the Load
        /// event fires on every request, postbacks included.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            this.Load += new EventHandler(this.frmProtocolSettings_Load);
            base.OnInit(e);
        }

        private void frmProtocolSettings_Load(object sender, EventArgs e)
        {
            // Controls are filled only on the first request, so on a postback the values the user
            // typed are not overwritten by the stored settings before the save handler reads them.
            if (!base.IsPostBack)
            {
                this.SetLinks();
                EvbeDex.Web.RadHelper.Setup(this.TabStrip, this.MP1, this);
                if (QualeLio.HelperClasses.Licensing.Licensing.IsLiteVersion)
                {
                    this.Tab2.Visible = false;
                    this.trPopRet1.Visible = false;
                    this.trPopRet2.Visible = false;
                    this.trPopRet3.Visible = false;
                }

                if (!CustomMailPage.HasEnterpriseFunctionality)
                {
                    // Enterprise visibility is applied by tab index, while the lite check above
                    // uses the Tab2 field, so the two checks can hide different tabs.
                    this.TabStrip.Tabs[2].Visible = false;
                }

                // Any value of the "view" query parameter, even an empty one, opens the tab at
                // index 5 and its matching page view, and the value itself is never read.
                if (Request.QueryString["view"] != null)
                {
                    this.TabStrip.Tabs[5].Selected = true;
                    this.MP1.SelectedIndex = 5;
                }

                GlobalMailSettingsData settings = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);
                this.chkEnableDnsCache.Checked = settings.enableDnsCache;
                this.txtMaximumThreads.Text = settings.maxSmtpThreads.ToString();
                this.chkSMTPSessionTimeoutEnabled.Checked = settings.smtpSessionTimeoutEnabled;
                this.txtSessionTimeout.Text = settings.smtpSessionTimeout.ToString();
                this.txtCommandTimeout.Text = settings.smtpCommandIdleTimeout.ToString();
                this.txtMaximumBadCommands.Text = settings.smtpMaxBadCommands.ToString();
                this.chkEnableEXPN.Checked = settings.smtpEnableExpn;
                this.chkNoAuthLogin.Checked = settings.smtpNoAuthLogin;
                this.chkEnableVRFY.Checked = settings.smtpEnableVrfy;
                this.chksmtpAuthBypassRelay.Checked = settings.smtpAuthBypassRelay;
                this.chkEnforceSMTPAuth.Checked = settings.EnforceSMTPAuth;
                this.txtMaxIncomingMessageSizeInMB.Text = settings.maxMessageSizeInMB.ToString();
                this.txtMaximumHopCount.Text = settings.smtpMaxHopCount.ToString();
                this.txtMaxBadRecipients.Text = settings.MaxBadConsecutiveRecipients.ToString();
                this.txtSubPort.Text = settings.SubPort.ToString();
                this.txtImapMaxConnections.Text = settings.imapConnections.ToString();
                this.txtImapMaxIdleConnections.Text = settings.imapIdleConnections.ToString();
                this.chkIdleEnabled.Checked = settings.imapIdle;
                this.chkSubmission.Checked = settings.SubEnabled;
                // relayOption.ToString() has to yield one of the item values added in SetLinks
                // ("Noone", "LocalUsers", "LocalHosts" or "Anyone") for a match.
                this.lstRelayOptions.SelectedValue = settings.relayOption.ToString();
                this.chkFallback.Checked = settings.fallbackToPrimary;
                this.commandTimeOutBoxPOP.Text = settings.popCommandIdleTimeoutInMinutes.ToString();
                this.maxBadCommandsBoxPOP.Text = settings.popMaxBadCommands.ToString();
                this.maxThreadsBoxPOP.Text = settings.maxPopThreads.ToString();
                this.maxThreadsBoxPopRetrieval.Text = settings.maxPopRetrievalThreads.ToString();
                this.txtPopRetrievalInterval.Text = settings.popRetrievalInterval.ToString();
                this.txtPopRetrievalDownloadPath.Text = settings.popRetrievalDownloadPath;

                this.commandTimeOutBoxIMAP.Text = settings.imapCommandIdleTimeoutInMinutes.ToString();
                this.maxBadCommandsBoxIMAP.Text = settings.imapMaxBadCommands.ToString();
                this.ldap_CommandTimeout.Text = settings.LDAP_CommandIdleTimeout.ToString();
                this.ldap_SessionTimeout.Text = settings.LDAP_SessionIdleTimeout.ToString();

                // Each of these two helpers fetches the server's IP list from RemoteWrapper on its
                // own, so the list is requested twice per first load.
                this.PopulateIPs(settings);
                this.PopulateSubmissionIPs(settings);

                // The floor of 15 only changes the local copy used for display, because nothing is
                // saved here. A stored value of 10 shows as 15, and 15 is written only if the page
                // is then saved.
                if (settings.deliveryCommandTimeout < 15)
                {
                    settings.deliveryCommandTimeout = 15;
                }

                this.txtDeliveryCommandTimeout.Text = settings.deliveryCommandTimeout.ToString();
                this.maxRelayThreadsBox.Text = settings.maxRelayThreads.ToString();

                this.txtMaxSpamThreads.Text = settings.maxSpamThreads.ToString();
            }
        }

        /// <summary>
        /// Builds the outbound delivery drop-down as two fixed options followed by each distinct
        /// non-loopback address. It then selects the entry that matches the stored binding mode.
        /// </summary>
        private void PopulateIPs(GlobalMailSettingsData settings)
        {
            this.OutboundIP.Items.Clear();
            List<IPAddress> ipList = new List<IPAddress>(RemoteWrapper.GetIPs(Global.CurrentUser));

            // These fixed items sit at indexes 0 and 1, which the switch below relies on for
            // PrimaryIP and DomainsIP.
            this.OutboundIP.Items.Add(new System.Web.UI.WebControls.ListItem(PageString("OutboundIP_UseDefault"), "Primary"));
            this.OutboundIP.Items.Add(new System.Web.UI.WebControls.ListItem(PageString("OutboundOption_UseDomainIP"), "DomainIP"));

            // Turns out this sort didn't do anything when we try to sort on them as IPAddresses.  So, let's sort on them as Strings and be happy.
            ipList.Sort(new IPAddressSorter());

            // The loopback address is skipped because it is not offered for outbound binding, and
            // FindByText drops an address that appears more than once in the list.
            foreach (IPAddress ip in ipList)
            {
                string ipString = ip.ToString();
                if (ipString == "127.0.0.1")
                {
                    continue;
                }

                if (this.OutboundIP.Items.FindByText(ip.ToString()) == null)
                {
                    this.OutboundIP.Items.Add(ip.ToString());
                }
            }

            // For SpecifiedIP or any other mode, the stored DefaultOutboundDeliveryBinding string
            // is matched against item values. Any exception from that selection, such as a stored
            // address that is no longer listed, is swallowed and the list keeps its default
            // selection.
            try
            {
                switch (settings.outboundDeliveryBinding)
                {
                    case OutboundDeliveryBindingOption.PrimaryIP:
                        this.OutboundIP.SelectedIndex = 0;
                        break;
                    case OutboundDeliveryBindingOption.DomainsIP:
                        this.OutboundIP.SelectedIndex = 1;
                        break;
                    case OutboundDeliveryBindingOption.SpecifiedIP:
                    default:
                        this.OutboundIP.SelectedValue = settings.DefaultOutboundDeliveryBinding;
                        break;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Builds the submission port IP list as "Unassigned", then loopback, then each distinct
        /// sorted address. It tracks the index of the item that equals the stored SubPortIP.
        /// </summary>
        private void PopulateSubmissionIPs(GlobalMailSettingsData settings)
        {
            this.ddSubPortIP.Items.Clear();
            // The index stays 0, which means "Unassigned", when SubPortIP matches no address,
            // including when the stored value is "Unassigned" itself.
            int ipIndex = 0;
            List<IPAddress> ipList = new List<IPAddress>(RemoteWrapper.GetIPs(Global.CurrentUser));
            this.ddSubPortIP.Items.Add(new System.Web.UI.WebControls.ListItem(PageString("Unassigned"), "Unassigned"));

            // Loopback is added by hand at index 1, so a loopback entry in ipList is then skipped
            // as a duplicate by FindByText below.
            this.ddSubPortIP.Items.Add("127.0.0.1");
            if (settings.SubPortIP == "127.0.0.1")
            {
                ipIndex = 1;
            }

            int index = 2;
            ipList.Sort(new IPAddressSorter());
            foreach (IPAddress ip in ipList)
            {
                if (this.ddSubPortIP.Items.FindByText(ip.ToString()) == null)
                {
                    if (settings.SubPortIP == ip.ToString())
                    {
                        ipIndex = index;
                    }

                    this.ddSubPortIP.Items.Add(ip.ToString());
                    index++;
                }
            }

            // Setting the index after the loop selects exactly one item even when the stored
            // address matched nothing.
            this.ddSubPortIP.SelectedIndex = ipIndex;
        }

        /// <summary>
        /// Rebuilds the relay options in a fixed order with localized text and sets the check box
        /// captions. The item values are the strings that the save handler lowercases and maps onto
        /// RelayOptionType.
        /// </summary>
        public void SetLinks()
        {
            this.lstRelayOptions.Items.Clear();
            this.lstRelayOptions.Items.Add(new System.Web.UI.WebControls.ListItem(PageString("Relay_Nobody"), "Noone"));
            this.lstRelayOptions.Items.Add(new System.Web.UI.WebControls.ListItem(PageString("Relay_LocalUsers"), "LocalUsers"));
            this.lstRelayOptions.Items.Add(new System.Web.UI.WebControls.ListItem(PageString("Relay_LocalHosts"), "LocalHosts"));
            this.lstRelayOptions.Items.Add(new System.Web.UI.WebControls.ListItem(GlobalString("@Anyone"), "Anyone"));

            this.chkSubmission.Text = GlobalString("@Enabled");
            this.chkSMTPSessionTimeoutEnabled.Text = GlobalString("@Enabled");
            this.chkEnableVRFY.Text = PageString("EnableVRFY");
            this.chkEnableEXPN.Text = PageString("EnableExpn");
            this.chksmtpAuthBypassRelay.Text = PageString("smtpAuthBypassRelay");
        }

        /// <summary>
        /// Looks up the localized insecure relay warning on every read and caches nothing.
        /// </summary>
        public string WarningAllowRelay
        {
            get { return PageString("WarningInsecureRelaySetting"); }
        }

        /// <summary>
        /// Validates the form, overlays the control values on a freshly read settings object and
        /// sends it back. Any parse or remote failure inside the try block reports a generic save
        /// failure.
        /// </summary>
        protected void SaveTextImageButton_Click(object sender, EventArgs e)
        {
            // When VerifyInput fails the handler returns at once, before any settings are read or
            // written.
            if (!this.VerifyInput())
            {
                return;
            }

            try
            {
                // Reading the current settings first keeps every field that this page does not
                // edit at its stored value when the object is sent back.
                GlobalMailSettingsData settings = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);

                // int.Parse throws on text that is not a number. The catch below turns that into
                // the generic save failure message.
                int maxPopThreads = int.Parse(this.maxThreadsBoxPOP.Text);
                int maxSmtpThreads = int.Parse(this.txtMaximumThreads.Text);

                int maxSpamThreads = 0;
                if (!int.TryParse(this.txtMaxSpamThreads.Text.Trim(), out maxSpamThreads))
                {
                    this.SetFieldValidationFailure(PageString("MaxSpamThreads"), EvbeDex.Web.ValidationFailureType.Integer);
                    return;
                }

                // A zero or negative spam thread count is rejected with a less-than-minimum
                // message, so only values of 1 or more are sent.
                if (maxSpamThreads <= 0)
                {
                    this.SetFieldValidationFailure(PageString("MaxSpamThreads"), EvbeDex.Web.ValidationFailureType.LessThanMin);
                    return;
                }

                // The comparison is made before the new values are assigned to settings. A change
                // of either the POP or the SMTP thread count, such as 10 to 20, adds the restart
                // notice after saving.
                bool restartNecessary = false;
                if (maxPopThreads != settings.maxPopThreads || maxSmtpThreads != settings.maxSmtpThreads)
                {
                    restartNecessary = true;
                }

                settings.maxSmtpThreads = maxSmtpThreads;
                settings.smtpSessionTimeoutEnabled = this.chkSMTPSessionTimeoutEnabled.Checked;
                settings.smtpSessionTimeout = Convert.ToInt32(this.txtSessionTimeout.Text);
                settings.smtpCommandIdleTimeout = Convert.ToInt32(this.txtCommandTimeout.Text);
                settings.smtpMaxBadCommands = Convert.ToInt32(this.txtMaximumBadCommands.Text);
                settings.smtpEnableExpn = this.chkEnableEXPN.Checked;
                settings.smtpNoAuthLogin = this.chkNoAuthLogin.Checked;
                settings.smtpEnableVrfy = this.chkEnableVRFY.Checked;
                settings.smtpAuthBypassRelay = this.chksmtpAuthBypassRelay.Checked;
                settings.EnforceSMTPAuth = this.chkEnforceSMTPAuth.Checked;
                settings.maxMessageSizeInMB = Convert.ToInt32(this.txtMaxIncomingMessageSizeInMB.Text);
                settings.smtpMaxHopCount = Convert.ToInt32(this.txtMaximumHopCount.Text);
                settings.MaxBadConsecutiveRecipients = Convert.ToInt32(this.txtMaxBadRecipients.Text);
                settings.SubPort = int.Parse(this.txtSubPort.Text);
                settings.SubPortIP = this.ddSubPortIP.SelectedValue;
                settings.SubEnabled = this.chkSubmission.Checked;
                settings.fallbackToPrimary = this.chkFallback.Checked;
                settings.enableDnsCache = this.chkEnableDnsCache.Checked;

                // The comparison lowercases the item values "Noone", "LocalUsers", "LocalHosts"
                // and "Anyone". Any other value leaves relayOption at its stored setting.
                switch (this.lstRelayOptions.SelectedItem.Value.ToLowerInvariant())
                {
                    case "anyone":
                        settings.relayOption = RelayOptionType.Anyone;
                        break;
                    case "localhosts":
                        settings.relayOption = RelayOptionType.LocalHosts;
                        break;
                    case "localusers":
                        settings.relayOption = RelayOptionType.LocalUsers;
                        break;
                    case "noone":
                        settings.relayOption = RelayOptionType.Noone;
                        break;
                    default:
                        this.ResultFailure = string.Format(GlobalString("@ErrorInvalidInput"), this.lstRelayOptions.SelectedValue.ToLower());
                        break;
                }

                settings.maxPopThreads = maxPopThreads;
                settings.popCommandIdleTimeoutInMinutes = Convert.ToInt32(this.commandTimeOutBoxPOP.Text);
                settings.popMaxBadCommands = Convert.ToInt32(this.maxBadCommandsBoxPOP.Text);

                // If the POP retrieval fields fail their checks the handler returns here, so
                // SetGlobalMailSettings is never reached and nothing is sent.
                if (!this.SetPopRetrievalSettings(settings))
                {
                    return;
                }

                settings.imapCommandIdleTimeoutInMinutes = Convert.ToInt32(this.commandTimeOutBoxIMAP.Text);
                settings.imapMaxBadCommands = Convert.ToInt32(this.maxBadCommandsBoxIMAP.Text);
                settings.imapIdle = this.chkIdleEnabled.Checked;
                settings.imapConnections = int.Parse(this.txtImapMaxConnections.Text);
                settings.imapIdleConnections = int.Parse(this.txtImapMaxIdleConnections.Text);
                settings.LDAP_CommandIdleTimeout = Convert.ToInt32(this.ldap_CommandTimeout.Text);
                settings.LDAP_SessionIdleTimeout = Convert.ToInt32(this.ldap_SessionTimeout.Text);
                // The raw selection is stored even when it is "Primary" or "DomainIP", and
                // PopulateIPs reads it back only in the SpecifiedIP case.
                settings.DefaultOutboundDeliveryBinding = this.OutboundIP.SelectedValue;
                
                // Any value other than the two fixed options is taken to be a literal address and
                // saved as SpecifiedIP.
                switch (this.OutboundIP.SelectedValue.ToLowerInvariant())
                {
                    case "primary":
                        settings.outboundDeliveryBinding = OutboundDeliveryBindingOption.PrimaryIP;
                        break;
                    case "domainip":
                        settings.outboundDeliveryBinding = OutboundDeliveryBindingOption.DomainsIP;
                        break;
                    default:
                        settings.outboundDeliveryBinding = OutboundDeliveryBindingOption.SpecifiedIP;
                        break;
                }

                settings.deliveryCommandTimeout = Convert.ToInt32(this.txtDeliveryCommandTimeout.Text);
                settings.maxRelayThreads = Convert.ToInt32(this.maxRelayThreadsBox.Text);
                settings.maxSpamThreads = maxSpamThreads;
                // The settings are sent only after all parsing and validation has passed, so a
                // failure earlier in the block sends nothing.
                RemoteWrapper.SetGlobalMailSettings(Global.CurrentUser, settings);
                this.ResultSuccess = GlobalString("@SettingsSaved");
                // The restart notice is appended to the success message, not shown as an error,
                // because the save itself has already succeeded.
                if (restartNecessary)
                {
                    this.ResultSuccess += "<br>" + PageString("MaxThreadsRequireReboot");
                }

                // Only values from 1 to 9 add the warning, formatted with 10. A value of 0 adds
                // nothing, and neither does 10 or more.
                if (settings.MaxBadConsecutiveRecipients > 0 && settings.MaxBadConsecutiveRecipients < 10)
                {
                    this.ResultSuccess += "<br>" + string.Format(PageString("MaxBadRecipientWarning"), 10);
                }
            }
            catch
            {
                // Every exception in the try block, whether from a parse or from the remote calls,
                // ends up here with the same message.
                this.ResultFailure = GlobalString("@FailedToSaveSettings");
                return;
            }

            // Reached only when the try block runs to its end, so the error text is cleared after
            // a completed save.
            this.ResultFailure = "";
        }

        /// <summary>
        /// Parses and applies the three POP retrieval fields. It returns false after setting a
        /// failure message and true only when every check passes, and settings changes only on
        /// success.
        /// </summary>
        private bool SetPopRetrievalSettings(GlobalMailSettingsData settings)
        {
            int maxRetrievalThreads = 0;
            if (!int.TryParse(this.maxThreadsBoxPopRetrieval.Text.Trim(), out maxRetrievalThreads))
            {
                this.SetFieldValidationFailure(PageString("MaxRetrievalThreads"), EvbeDex.Web.ValidationFailureType.Integer);
                return false;
            }

            int retrievalInterval = 0;
            if (!int.TryParse(this.txtPopRetrievalInterval.Text.Trim(), out retrievalInterval))
            {
                this.SetFieldValidationFailure(PageString("PopRetrievalInterval"), EvbeDex.Web.ValidationFailureType.Integer);
                return false;
            }

            // An interval of 0 or below is rejected with its own message. The thread count has no
            // lower bound here, so a value such as 0 is accepted.
            if (retrievalInterval < 1)
            {
                this.ResultFailure = PageString("ErrorPopRetrievalToLow");
                return false;
            }

            settings.maxPopRetrievalThreads = maxRetrievalThreads;
            settings.popRetrievalInterval = retrievalInterval;
            // The download path is trimmed and stored without any check, and an empty string is
            // accepted.
            settings.popRetrievalDownloadPath = this.txtPopRetrievalDownloadPath.Text.Trim();
            return true;
        }

        /// <summary>
        /// Orders addresses by their text form, which IPAddress itself does not provide as a
        /// comparison.
        /// </summary>
        private class IPAddressSorter : System.Collections.Generic.IComparer<IPAddress>
        {
            public int Compare(IPAddress x, IPAddress y)
            {
                return string.Compare(x.ToString(), y.ToString());
            }
        }
    }
}
