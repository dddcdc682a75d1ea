/*
 * Runs a setup wizard for the system administrator. On each request it picks which numbered
 * screens apply, based on the stored wizard progress and the licensing edition, and shows one
 * screen at a time. On the final step it writes the host name, DNS, paths, spam-check options and
 * admin login back through the remote settings wrapper. The current position is held in the
 * txtPageNumber text box, so it returns with each postback as posted form data; Next and Back read
 * it, clamp it, move it by one and redraw the buttons and panels through SetWizard. Global and
 * spam settings are fetched lazily and cached in fields for the rest of the request, and the admin
 * password typed on screen 1 reaches the save step through session state.
 */
using System;
using System.Collections.Generic;
using SmarterMail = EvbeDex.ZallaLio;

namespace QualeLio.SystemAdmin
{
    public class frmWelcome : HelperClasses.CustomPage
    {
        protected EvbeDex.Web.Controls.ButtonBarIcon HelpButton;
        protected System.Web.UI.HtmlControls.HtmlGenericControl divNormalPage;
        protected EvbeDex.Web.Controls.ButtonBarIcon SaveTextImageButton;
        protected EvbeDex.Web.Controls.ButtonBarIcon NextTextImageButton;
        protected EvbeDex.Web.Controls.ButtonBarIcon BackTextImageButton;
        protected System.Web.UI.WebControls.Literal LeftTextAreaPreface;
        protected System.Web.UI.WebControls.Literal LeftTextArea;
        protected System.Web.UI.WebControls.Label lblProgress;
        protected System.Web.UI.HtmlControls.HtmlTable tblPage1;
        protected EvbeDex.Web.Controls.GlobalizedLabel G9;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel5;
        protected EvbeDex.Web.Controls.ValidatedTextBox txtHostName;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel2;
        protected EvbeDex.Web.Controls.ValidatedTextBox txtAdminUsername;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel3;
        protected System.Web.UI.WebControls.TextBox txtAdminPassword;
        protected System.Web.UI.WebControls.Label lblOptionalPass;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel18;
        protected System.Web.UI.WebControls.TextBox txtVerifyAdminPassword;
        protected System.Web.UI.WebControls.Label lblOptionalVerifyPass;
        protected System.Web.UI.HtmlControls.HtmlTable tblPage2;
        protected EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel9;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel1;
        protected EvbeDex.Web.Controls.ValidatedTextBox txtDns1;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel4;
        protected EvbeDex.Web.Controls.ValidatedTextBox txtDns2;
        protected System.Web.UI.HtmlControls.HtmlTable tblPage3;
        protected EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel10;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel6;
        protected EvbeDex.Web.Controls.ValidatedTextBox txtDomainsPath;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel21;
        protected EvbeDex.Web.Controls.ValidatedTextBox txtSpoolPath;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel7;
        protected EvbeDex.Web.Controls.ValidatedTextBox txtLogsPath;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel8;
        protected EvbeDex.Web.Controls.ValidatedTextBox txtPopRetrievalPath;
        protected System.Web.UI.HtmlControls.HtmlTable tblPage4;
        protected EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel11;
        protected System.Web.UI.WebControls.CheckBox chkEnableSpamAssassin;
        protected System.Web.UI.HtmlControls.HtmlTable tblPage5;
        protected EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel12;
        protected System.Web.UI.WebControls.CheckBox chkEnableClamAV;
        protected System.Web.UI.WebControls.TextBox txtPageNumber;

        /// <summary>
        /// Maps a wizard position (0-based) to a screen number from 1 to 5. It is rebuilt on every
        /// request by LoadWizardPagesToDisplay. Example: progress 0 on a non-lite edition gives
        /// [1,2,3,4,5]; progress 1 on a non-lite edition gives [4,5].
        /// </summary>
        private List<int> wizardPageIndexList = new List<int>();
        /// <summary>
        /// Null means not yet fetched in this request; the properties below fill these on first
        /// use.
        /// </summary>
        private SmarterMail.Remoting.GlobalMailSettingsData globalSettings = null;
        private SmarterMail.Remoting.SpamSettingsData spamSettings = null;

        /// <summary>
        /// Fetches the global settings from the remote wrapper on first access and returns the same
        /// object afterwards, so Save edits and sends back the very object that SetFields and
        /// LoadWizardPagesToDisplay read earlier in the request.
        /// </summary>
        private SmarterMail.Remoting.GlobalMailSettingsData GlobalSettings
        {
            get
            {
                if (globalSettings == null)
                {
                    globalSettings = HelperClasses.RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);
                }

                return globalSettings;
            }
        }

        /// <summary>
        /// Same lazy fetch-and-cache pattern as GlobalSettings, for the global spam settings that
        /// Save modifies and writes back.
        /// </summary>
        private SmarterMail.Remoting.SpamSettingsData SpamSettings
        {
            get
            {
                if (spamSettings == null)
                {
                    spamSettings = HelperClasses.RemoteWrapper.GetGlobalSpamSettings(Global.CurrentUser);
                }

                return spamSettings;
            }
        }

        protected override void OnInit(EventArgs e)
        {
            // InitializeComponent runs before base.OnInit so the Load handler and the three button
            // Click handlers are attached before the page raises those events.
            InitializeComponent();
            base.OnInit(e);
        }
        
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.Load += new System.EventHandler(this.Page_Load);
            this.SaveTextImageButton.Click += new System.EventHandler(this.SaveTextImageButton_Click);
            this.NextTextImageButton.Click += new System.EventHandler(this.NextTextImageButton_Click);
            this.BackTextImageButton.Click += new System.EventHandler(this.BackTextImageButton_Click);
		}

        protected void Page_Load(object sender, EventArgs e)
        {
            // Points the help button at the help site, opened on its getting-started page.
            HelpButton.NavigateURL = HelperClasses.Utility.GetHelpURL() + "&page=Getting%20Started";
            Title = GlobalString("@WelcomeToSmarterMail");

            // The page list must be built before anything else, because SetGlobalizedText,
            // SetWizard and all button handlers index into it. It is empty when progress is 2 or
            // more, or when progress is 1 on the lite edition.
            LoadWizardPagesToDisplay();
            if (wizardPageIndexList.Count == 0)
            {
                // With no screens left to show, the user is sent to the default page; return stops
                // the rest of Page_Load from running.
                Response.Redirect(EvbeDex.Web.WebPath.VirtualAppPath + "Default.aspx");
                return;
            }
            
            SetGlobalizedText();

            // On the first GET only, shows position 0 and fills the fields from stored settings;
            // on postbacks the controls keep their posted values and the click handlers choose the
            // screen.
            if (!IsPostBack)
            {
                SetWizard(0);
                SetFields();
            }
        }

        private void SetGlobalizedText()
        {
            // Script link substituted into the {0} placeholder of the welcome or upgrade message
            // below.
            string alertfrom = "javascript:openpopup('http://www.vendor.example/help/mail/v5/default.aspx?page=Getting+Started')";

            //we only need to verify the admin password is set if it is "admin"
            string username, password;
            HelperClasses.RemoteWrapper.GetSysAdminLogin(Global.CurrentUser, out username, out password);
            // The password labels read "optional" unless the stored login is still the admin/admin
            // pair; in that one case they keep their markup text.
            if (username != "admin" || password != "admin")
            {
                lblOptionalPass.Text = GlobalString("@Optional");
                lblOptionalVerifyPass.Text = GlobalString("@Optional");
            }

            //if first time running, use the normal welcome message; otherwise use the one that says this is the upgrade wizard
            if (GlobalSettings.welcomeWizardProgress == 0)
            {
                // Progress 0 means a first run and gets the welcome text; any other value, such as
                // 1 when only the later screens are shown, gets the upgrade text.
                LeftTextAreaPreface.Text = String.Format(PageString("WelcomeMessage"), alertfrom) + "<br /><br />";
            }
            else
            {
                LeftTextAreaPreface.Text = String.Format(PageString("UpgradeMessage"), alertfrom) + "<br /><br />";
            }
        }

        private void LoadWizardPagesToDisplay()
        {
            // Progress 0 or below means screens 1 to 3 have never been completed.
            if (GlobalSettings.welcomeWizardProgress <= 0)//never ran it before so show the initial wizard
            {
                wizardPageIndexList.Add(1);
                wizardPageIndexList.Add(2);
                wizardPageIndexList.Add(3);
            }

            // Progress 0 or 1 adds screens 4 and 5 unless the lite edition is licensed, so a lite
            // edition at progress 1 ends up with an empty list.
            if (GlobalSettings.welcomeWizardProgress <= 1 && !HelperClasses.Licensing.Licensing.IsLiteVersion)//pro & corporate added some new screens
            {
                wizardPageIndexList.Add(4);
                wizardPageIndexList.Add(5);
            }
        }

        private void SetFields()
        {
            // Starts the stored position at the first screen.
            txtPageNumber.Text = "0";

            chkEnableClamAV.Text = PageString("EnableClamAV");
            chkEnableSpamAssassin.Text = PageString("EnableSpamAssassin");

            string sysUsername, sysPassword;
            // Only the username is shown; the password read here is discarded.
            HelperClasses.RemoteWrapper.GetSysAdminLogin(Global.CurrentUser, out sysUsername, out sysPassword);

            //the password is never written to the field; when saving, it is only changed if the user types a value in the password text box

            txtHostName.Text = GlobalSettings.hostName;
            txtAdminUsername.Text = sysUsername;
            txtDns1.Text = GlobalSettings.dns1;
            txtDns2.Text = GlobalSettings.dns2;
            txtDomainsPath.Text = GlobalSettings.rootMailPath;
            txtSpoolPath.Text = GlobalSettings.spoolPath;
            txtLogsPath.Text = GlobalSettings.logPath;
            txtPopRetrievalPath.Text = GlobalSettings.popRetrievalDownloadPath;

            // The checkboxes start from the current spam settings, so saving without touching them
            // keeps those values.
            chkEnableSpamAssassin.Checked = SpamSettings.spamCheckSpamAssassinEnabled;
            chkEnableClamAV.Checked = SpamSettings.spamCheckClamDEnabled;
        }

        /// <summary>
        /// Buttons are updated before the panel is shown. Callers must pass an index inside the
        /// list, because SetPage indexes it directly.
        /// </summary>
        private void SetWizard(int pageIndex)
        {
            SetWizardButtons(pageIndex);
            SetPage(pageIndex);
        }

        /// <summary>
        /// Reads the posted position. TryParse leaves 0 on non-numeric text, and the value is
        /// clamped to 0..Count-1; for example, "7" with three screens gives 2. Page_Load's redirect
        /// guarantees Count is at least 1 here.
        /// </summary>
        private int GetCurrentPageIndex()
        {
            string pageNumberString = txtPageNumber.Text;
            int pageIndex = 0;
            int.TryParse(pageNumberString, out pageIndex);

            if (pageIndex < 0)
            {
                pageIndex = 0;
            }

            if (pageIndex >= wizardPageIndexList.Count)
            {
                pageIndex = wizardPageIndexList.Count - 1;
            }

            return pageIndex;
        }

        private void SetWizardButtons(int pageIndex)
        {
            bool isFirstPage = pageIndex == 0;
            // With five screens at position 4, Back shows, Next hides and Save shows. With one
            // screen, position 0 is both first and last, so only Save is visible.
            bool isLastPage = pageIndex >= wizardPageIndexList.Count - 1;

            BackTextImageButton.Visible = !isFirstPage;
            NextTextImageButton.Visible = !isLastPage;
            SaveTextImageButton.Visible = isLastPage;

            if (wizardPageIndexList.Count > 1)
            {
                // The progress text is set only when there is more than one screen; position 1 of
                // 5 is formatted with the values 2 and 5.
                lblProgress.Text = String.Format(PageString("Progress"), pageIndex + 1, wizardPageIndexList.Count);
            }
        }

        private void SetPage(int wizardPageIndex)
        {
            // The preface appears only at position 0, whichever screen number that is.
            LeftTextAreaPreface.Visible = wizardPageIndex == 0;

            // Every panel is hidden first so that exactly one is visible after the switch.
            tblPage1.Visible = false;
            tblPage2.Visible = false;
            tblPage3.Visible = false;
            tblPage4.Visible = false;
            tblPage5.Visible = false;

            // Translates the wizard position into the screen number that picks the panel.
            int pageIndex = wizardPageIndexList[wizardPageIndex];

            switch (pageIndex)
            {
                case 1:
                    tblPage1.Visible = true;
                    LeftTextArea.Text = PageString("SystemSettings");
                    break;
                case 2:
                    tblPage2.Visible = true;
                    LeftTextArea.Text = PageString("DNSNote");
                    break;
                case 3:
                    tblPage3.Visible = true;
                    LeftTextArea.Text = PageString("PathsNote");
                    break;
                case 4:
                    tblPage4.Visible = true;
                    LeftTextArea.Text = PageString("SpamAssassinSplash1");
                    break;
                case 5:
                    tblPage5.Visible = true;
                    LeftTextArea.Text = PageString("ClamAVSplash1");
                    break;
               default:
                    // A screen number outside 1 to 5 sends the user to the default page.
                    Response.Redirect(EvbeDex.Web.WebPath.VirtualAppPath + "Default.aspx");
                    break;
            }
        }

        private void Save()
        {
            // Every field is written whichever screens were shown, using the current values of all
            // the controls.
            SmarterMail.Remoting.GlobalMailSettingsData newSettings = GlobalSettings;
            newSettings.hostName = txtHostName.Text.Trim();
            newSettings.dns1 = txtDns1.Text.Trim();
            newSettings.dns2 = txtDns2.Text.Trim();
            newSettings.rootMailPath = txtDomainsPath.Text.Trim();
            newSettings.spoolPath = txtSpoolPath.Text.Trim();
            newSettings.logPath = txtLogsPath.Text.Trim();
            newSettings.popRetrievalDownloadPath = txtPopRetrievalPath.Text.Trim();
            // Progress 2 marks the wizard as done: on the next load LoadWizardPagesToDisplay adds
            // no screens, and Page_Load redirects.
            newSettings.welcomeWizardProgress = 2;
            HelperClasses.RemoteWrapper.SetGlobalMailSettings(Global.CurrentUser, newSettings);

            SmarterMail.Remoting.SpamSettingsData newSpamSettings = SpamSettings;
            newSpamSettings.spamCheckSpamAssassinEnabled = chkEnableSpamAssassin.Checked;
            if (chkEnableSpamAssassin.Checked)
            {
                // When the checkbox is ticked, a server entry on the loopback address, port 783,
                // is added before the spam settings are saved.
                SmarterMail.Remoting.SpamAssassinServer specDef = new SmarterMail.Remoting.SpamAssassinServer("Spam Assassin", "127.0.0.1", 783, false, true, DateTime.MinValue);
                HelperClasses.RemoteWrapper.AddSpamAssassinServer(Global.CurrentUser, specDef);
            }

            newSpamSettings.spamCheckClamDEnabled = chkEnableClamAV.Checked;
            HelperClasses.RemoteWrapper.SetGlobalSpamSettings(Global.CurrentUser, newSpamSettings);

            string sysUsername, sysPassword;
            HelperClasses.RemoteWrapper.GetSysAdminLogin(Global.CurrentUser, out sysUsername, out sysPassword);

            // The username always comes from the form; the password stays as stored unless a new
            // one arrives from the session.
            sysUsername = txtAdminUsername.Text.Trim();

            // The new password comes from the session, which ValidateInput fills when leaving page
            // 1, because the password text box does not keep its value across postbacks. If
            // the session holds nothing or an empty string, the stored password is kept.
            string newPassword = (string)Session["password"];
            if (newPassword != null && newPassword.Length > 0)
            {
                sysPassword = newPassword;
            }

            HelperClasses.RemoteWrapper.SetSysAdminLogin(Global.CurrentUser, sysUsername, sysPassword);
            // Clears the carried password so a later save in the same session cannot reuse it.
            Session.Remove("password");

        }

        /// <summary>
        /// Only screen 1 has checks; every other screen passes. This runs only from Next, and the
        /// Save handler does not call it.
        /// </summary>
        private bool ValidateInput(int pageIndex)
        {
            int wizardPage = wizardPageIndexList[pageIndex];
            switch (wizardPage)
            {
                case 1:
                    // If they are still using the original password, then make sure
                    // they aren't trying to leave without specifying a new one
                    string sysUsername, sysPassword;
                    HelperClasses.RemoteWrapper.GetSysAdminLogin(Global.CurrentUser, out sysUsername, out sysPassword);
                    // While the stored password is still the default, leaving screen 1 requires a
                    // new one to be typed.
                    bool useOriginalPassword = (sysPassword == "admin");
                    if (useOriginalPassword && txtAdminPassword.Text.Trim().Length == 0)
                    {
                        // Returning false makes the Next handler keep the current position, so the
                        // user stays on screen 1 with the error shown.
                        ResultFailure = PageString("Error_PasswordRequired");
                        return false;
                    }

                    // if they entered a new password, then make sure it matches 
                    // the verified password field
                    if (txtAdminPassword.Text != txtVerifyAdminPassword.Text)
                    {
                        // The comparison is untrimmed. Two empty boxes pass, and the empty value
                        // stored in the session then leaves the existing password unchanged in
                        // Save.
                        ResultFailure = PageString("Error_PasswordMismatch");
                        return false;
                    }

                    // Set the password in the session that will be retrieved while saving
                    Session["password"] = txtAdminPassword.Text;
                    break;
            }
            return true;
        }

        private void SaveTextImageButton_Click(object sender, EventArgs e)
        {
            // Writes all settings, then leaves the wizard for the default page.
            Save();

            Response.Redirect(EvbeDex.Web.WebPath.VirtualAppPath + "Default.aspx");
        }

        private void NextTextImageButton_Click(object sender, System.EventArgs e)
        {

            // On a validation failure, neither the position nor the displayed screen changes.
            int pageIndex = GetCurrentPageIndex();

            if (!ValidateInput(pageIndex))
            {
                return;
            }

            // Next is hidden on the last screen, so the incremented position stays inside the list
            // when the button is clicked from the page.
            pageIndex++;
            txtPageNumber.Text = String.Format("{0}", pageIndex);
            SetWizard(pageIndex);
        }

        private void BackTextImageButton_Click(object sender, System.EventArgs e)
        {
            // Back is hidden at position 0, so from the page the decremented position is at least
            // 0.
            int pageIndex = GetCurrentPageIndex() - 1;
            txtPageNumber.Text = String.Format("{0}", pageIndex);
            SetWizard(pageIndex);
        }

    }
}
