/*
 * Edits the server's global logging settings: the log folder, log cleaning interval and its on/off
 * flag, and a log level for each mail service. Licensing checks hide the LDAP and SyncML rows
 * without enterprise functionality and the IMAP and POP retrieval rows in the lite version. On the
 * first request the tabs are set up, every level list is filled with numeric string values, and
 * the stored settings are loaded. Loading must come after filling because stored levels are
 * matched against those values. Saving validates the path and interval, then re-reads the full
 * settings object, overwrites the fields edited here and writes it back.
 */
using System;
using System.Globalization;
using Telerik.WebControls;
using EvbeDex.Web;
using EvbeDex.Web.Controls;
using QualeLio.HelperClasses;
using QualeLio.HelperClasses.Licensing;
using EvbeDex.ZallaLio.Remoting;

namespace QualeLio.SystemAdmin
{
    public class frmLogging : CustomPage
    {
        protected ButtonBarIcon SaveTextImageButton;
        protected global::Telerik.WebControls.RadTabStrip TabStrip;
        protected global::Telerik.WebControls.Tab Tab1;
        protected global::Telerik.WebControls.Tab Tab2;
        protected global::Telerik.WebControls.RadMultiPage MP1;
        protected global::Telerik.WebControls.PageView OptionsTab;
        protected GlobalizedLabel Globalizedlabel1;
        protected global::System.Web.UI.WebControls.TextBox logPathBox;
        protected GlobalizedLabel Globalizedlabel2;
        protected global::EvbeDex.Web.Controls.ValidatedTextBox txtLogCleaningInterval;
        protected GlobalizedLabel Globalizedlabel10;
        protected global::EvbeDex.Web.Controls.GlobalizedCheckbox chkLogCleaningInterval;
        protected global::Telerik.WebControls.PageView DetailsTab;
        protected GlobalizedLabel Globalizedlabel6;
        protected global::System.Web.UI.WebControls.DropDownList lstLogLevelDelivery;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow trImap;
        protected GlobalizedLabel Globalizedlabel9;
        protected global::System.Web.UI.WebControls.DropDownList lstLogLevelIMAP;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow LDAPRow;
        protected GlobalizedLabel GlobalizedLabel11;
        protected global::System.Web.UI.WebControls.DropDownList lstLogLevelLDAP;
        protected GlobalizedLabel Globalizedlabel5;
        protected global::System.Web.UI.WebControls.DropDownList lstLogMessageID;
        protected GlobalizedLabel Globalizedlabel12;
        protected global::System.Web.UI.WebControls.DropDownList lstLogLevelEvents;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow SyncMLRow;
        protected GlobalizedLabel Globalizedlabel4;
        protected global::System.Web.UI.WebControls.DropDownList lstLogLevelSyncML;
        protected GlobalizedLabel Globalizedlabel8;
        protected global::System.Web.UI.WebControls.DropDownList lstLogLevelPOP;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow trPopRet;
        protected GlobalizedLabel Globalizedlabel3;
        protected global::System.Web.UI.WebControls.DropDownList lstLogLevelPopRetrieval;
        protected GlobalizedLabel Globalizedlabel7;
        protected global::System.Web.UI.WebControls.DropDownList lstLogLevelSMTP;

        #region Constructor
        /// <summary>
        /// Only Load is wired here. The save handler is protected so it can be bound by its name.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            Load += new EventHandler(this.frmLogging_Load);
            base.OnInit(e);
        }
        #endregion

        #region Events
        private void frmLogging_Load(object sender, EventArgs e)
        {
            // The licensing checks run on every request, postbacks included, so the rows stay
            // hidden after a save.
            if (!CustomMailPage.HasEnterpriseFunctionality)
            {
                LDAPRow.Visible = false;
                SyncMLRow.Visible = false;
            }

            // disable lite functionality
            if (Licensing.IsLiteVersion)
            {
                trImap.Visible = false;
                trPopRet.Visible = false;
            }
            
            if (!IsPostBack)
            {
                // Lists are filled only on the first request. On postbacks the items and
                // selections come back from view state, so filling again would duplicate the
                // entries.
                RadHelper.Setup(TabStrip, MP1, this);
                FillLists();
                LoadSettings();
            }
        }
        #endregion
        
        #region Methods
        public void FillLists()
        {
            // Each level list pairs "1000" with the exceptions label, "100" with normal and
            // "-1000" with detailed. The save handler parses these strings back to integers.
            lstLogLevelDelivery.Items.Add(new System.Web.UI.WebControls.ListItem(PageString("LogLevel_Exceptions"), "1000"));
            lstLogLevelDelivery.Items.Add(new System.Web.UI.WebControls.ListItem(GlobalString("@Normal"), "100"));
            lstLogLevelDelivery.Items.Add(new System.Web.UI.WebControls.ListItem(PageString("LogLevel_Detailed"), "-1000"));
            lstLogLevelSMTP.Items.Add(new System.Web.UI.WebControls.ListItem(PageString("LogLevel_Exceptions"), "1000"));
            lstLogLevelSMTP.Items.Add(new System.Web.UI.WebControls.ListItem(GlobalString("@Normal"), "100"));
            lstLogLevelSMTP.Items.Add(new System.Web.UI.WebControls.ListItem(PageString("LogLevel_Detailed"), "-1000"));
            lstLogLevelPOP.Items.Add(new System.Web.UI.WebControls.ListItem(PageString("LogLevel_Exceptions"), "1000"));
            lstLogLevelPOP.Items.Add(new System.Web.UI.WebControls.ListItem(GlobalString("@Normal"), "100"));
            lstLogLevelPOP.Items.Add(new System.Web.UI.WebControls.ListItem(PageString("LogLevel_Detailed"), "-1000"));
            lstLogLevelIMAP.Items.Add(new System.Web.UI.WebControls.ListItem(PageString("LogLevel_Exceptions"), "1000"));
            lstLogLevelIMAP.Items.Add(new System.Web.UI.WebControls.ListItem(GlobalString("@Normal"), "100"));
            lstLogLevelIMAP.Items.Add(new System.Web.UI.WebControls.ListItem(PageString("LogLevel_Detailed"), "-1000"));
            lstLogLevelPopRetrieval.Items.Add(new System.Web.UI.WebControls.ListItem(PageString("LogLevel_Exceptions"), "1000"));
            lstLogLevelPopRetrieval.Items.Add(new System.Web.UI.WebControls.ListItem(GlobalString("@Normal"), "100"));
            lstLogLevelPopRetrieval.Items.Add(new System.Web.UI.WebControls.ListItem(PageString("LogLevel_Detailed"), "-1000"));
            lstLogLevelLDAP.Items.Add(new System.Web.UI.WebControls.ListItem(PageString("LogLevel_Exceptions"), "1000"));
            lstLogLevelLDAP.Items.Add(new System.Web.UI.WebControls.ListItem(GlobalString("@Normal"), "100"));
            lstLogLevelLDAP.Items.Add(new System.Web.UI.WebControls.ListItem(PageString("LogLevel_Detailed"), "-1000"));

            // The message ID list offers only two choices, "1000" for none and "-1000" for
            // detailed, so it has no "100" entry.
            lstLogMessageID.Items.Add(new System.Web.UI.WebControls.ListItem(GlobalString("@None"), "1000"));
            lstLogMessageID.Items.Add(new System.Web.UI.WebControls.ListItem(PageString("LogLevel_Detailed"), "-1000"));

            lstLogLevelEvents.Items.Add(new System.Web.UI.WebControls.ListItem(PageString("LogLevel_Exceptions"), "1000"));
            lstLogLevelEvents.Items.Add(new System.Web.UI.WebControls.ListItem(GlobalString("@Normal"), "100"));
            lstLogLevelEvents.Items.Add(new System.Web.UI.WebControls.ListItem(PageString("LogLevel_Detailed"), "-1000"));
            lstLogLevelSyncML.Items.Add(new System.Web.UI.WebControls.ListItem(PageString("LogLevel_Exceptions"), "1000"));
            lstLogLevelSyncML.Items.Add(new System.Web.UI.WebControls.ListItem(GlobalString("@Normal"), "100"));
            lstLogLevelSyncML.Items.Add(new System.Web.UI.WebControls.ListItem(PageString("LogLevel_Detailed"), "-1000"));
        }

        public void LoadSettings()
        {
            GlobalMailSettingsData settings = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);
            logPathBox.Text = settings.logPath;
            txtLogCleaningInterval.Text = settings.logCleaningInterval.ToString();
            chkLogCleaningInterval.Checked = settings.logCleaningEnabled;
            // Most lists fall back to "100" when the stored value matches no item. Message ID and
            // SyncML fall back to "1000", a value both of those lists contain.
            SetLogLevel(lstLogLevelDelivery, settings.deliveryLogLevel, 100);
            SetLogLevel(lstLogLevelEvents, settings.eventsLogLevel, 100);
            SetLogLevel(lstLogLevelSMTP, settings.smtpLogLevel, 100);
            SetLogLevel(lstLogLevelPOP, settings.popLogLevel, 100);
            SetLogLevel(lstLogLevelIMAP, settings.imapLogLevel, 100);
            SetLogLevel(lstLogLevelPopRetrieval, settings.popRetrievalLogLevel, 100);
            SetLogLevel(lstLogLevelLDAP, settings.LDAP_LogLevel, 100);
            SetLogLevel(lstLogMessageID, settings.messageIDLogLevel, 1000);
            SetLogLevel(lstLogLevelSyncML, settings.syncMLLogLevel, 1000);
        }

        /// <summary>
        /// The stored number is formatted with the invariant culture so it compares equal to item
        /// values such as "-1000". For example, a stored 50 matches nothing, and the default is
        /// selected instead.
        /// </summary>
        private void SetLogLevel(System.Web.UI.WebControls.DropDownList lst, int newValue, int defaultValue)
        {
            foreach (System.Web.UI.WebControls.ListItem li in lst.Items)
            {
                if (newValue.ToString(CultureInfo.InvariantCulture) == li.Value)
                {
                    lst.SelectedValue = li.Value;
                    return;
                }
            }

            lst.SelectedValue = defaultValue.ToString(CultureInfo.InvariantCulture);
        }
        #endregion

        #region Actions
        protected void SaveTextImageButton_Click(object sender, EventArgs e)
        {
            // Validate the log path
            string logPath = logPathBox.Text.Trim();
            if (logPath.Length == 0)
            {
                ResultFailure = PageString("ErrorNoLogPath");
                return;
            }
            else
            {
                try
                {
                    // Checks run in this order. A path starting with two backslashes (a UNC share)
                    // is rejected first.
                    if (logPath.StartsWith("\\\\"))
                    {
                        ResultFailure = PageString("ErrorLogPathNoUNC");
                        return;
                    }
                    else if (!System.IO.Path.IsPathRooted(logPath) || logPath.StartsWith("\\"))
                    {
                        ResultFailure = PageString("ErrorLogPathNotRooted");
                        return;
                    }

                    string logRoot = System.IO.Path.GetPathRoot(logPath);
                    // The path may not be a bare drive root. For example, "D:\" equals its own
                    // root and fails, while "D:\logs" has root "D:\" and passes.
                    if (String.Compare(logPath, logRoot, true, CultureInfo.InvariantCulture) == 0)
                    {
                        ResultFailure = PageString("ErrorLogPathCannotBeRoot");
                        return;
                    }

                    // This is a case-insensitive prefix test, so it also rejects any path that
                    // merely begins with those folder names.
                    if (logPath.ToLowerInvariant().StartsWith("c:\\windows") || logPath.ToLowerInvariant().StartsWith("c:\\winnt"))
                    {
                        ResultFailure = PageString("ErrorPathProtected");
                        return;
                    }
                }
                catch
                {
                    ResultFailure = PageString("ErrorNoLogPath");
                    return;
                }
            }

            // Validate the log cleaning interval
            int logCleaningInterval = Convert.ToInt32(txtLogCleaningInterval.Text);
            // Zero is accepted here; only negative intervals are refused.
            if (logCleaningInterval < 0)
            {
                ResultFailure = PageString("ErrorNegativeCleanInterval");
                return;
            }

            // Set new settings
            GlobalMailSettingsData settings = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);
            // The previous path is kept only to decide below whether to add the path-change note.
            string oldLog = settings.logPath;
            settings.logPath = logPath;
            settings.logCleaningInterval = logCleaningInterval;
            settings.logCleaningEnabled = chkLogCleaningInterval.Checked;
            settings.deliveryLogLevel = Convert.ToInt32(lstLogLevelDelivery.SelectedItem.Value);
            settings.eventsLogLevel = Convert.ToInt32(lstLogLevelEvents.SelectedItem.Value);
            settings.syncMLLogLevel = Convert.ToInt32(lstLogLevelSyncML.SelectedItem.Value);
            settings.smtpLogLevel = Convert.ToInt32(lstLogLevelSMTP.SelectedItem.Value);
            settings.popLogLevel = Convert.ToInt32(lstLogLevelPOP.SelectedItem.Value);
            settings.imapLogLevel = Convert.ToInt32(lstLogLevelIMAP.SelectedItem.Value);
            settings.popRetrievalLogLevel = Convert.ToInt32(lstLogLevelPopRetrieval.SelectedItem.Value);
            settings.messageIDLogLevel = Convert.ToInt32(lstLogMessageID.SelectedItem.Value);
            settings.LDAP_LogLevel = Convert.ToInt32(lstLogLevelLDAP.SelectedItem.Value);

            RemoteWrapper.SetGlobalMailSettings(Global.CurrentUser, settings);
            ResultSuccess = GlobalString("@SettingsSaved");

            // The comparison trims and lowercases both sides, so changing only letter case, such
            // as "C:\Logs" to "c:\logs", does not add the note.
            if (logPathBox.Text.Trim().ToLowerInvariant() != oldLog.Trim().ToLowerInvariant())
            {
                ResultSuccess += "<br>" + PageString("LogPathSavedNote");
            }
        }
        #endregion
    }
}
