/*
 * Serves a web form that creates or edits one folder auto-clean rule, either for the current
 * user's mailbox or, when the first request carries level=domain, for the whole domain. On the
 * first request Page_Load fills the type list and folder list, then fills the fields from an
 * existing rule (edit query parameter) or with defaults, and shows the table rows that match the
 * chosen type. The save click goes to SaveEdit or SaveNew. Each one checks the numbers, builds an
 * AutoCleanSetting, reads the full settings array, replaces or appends the rule, writes the array
 * back and redirects to the list page. The domain/user choice is kept in view state across
 * postbacks, while the edit Guid is read from the query string on every request.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Collections.Generic;

namespace QualeLio.Main
{
    public class frmFolderAutoCleanAdd : QualeLio.HelperClasses.CustomPage
    {
        protected EvbeDex.Web.Controls.ButtonBarIcon SaveTextImageButton;
        protected EvbeDex.Web.Controls.ButtonBarIcon CancelTextImageButton;
        protected System.Web.UI.UpdatePanel UpdatePanel1;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel16;
        protected System.Web.UI.WebControls.DropDownList ddFolder;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel6;
        protected System.Web.UI.WebControls.DropDownList drpType;
        protected System.Web.UI.HtmlControls.HtmlTableRow trDate;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel3;
        protected System.Web.UI.WebControls.TextBox txtDays;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel5;
        protected System.Web.UI.HtmlControls.HtmlTableRow trSize1;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel1;
        protected System.Web.UI.WebControls.TextBox txtBefore;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel13;
        protected System.Web.UI.HtmlControls.HtmlTableRow trSize2;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel2;
        protected System.Web.UI.WebControls.TextBox txtAfter;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel9;
        protected EvbeDex.Web.Controls.GlobalizedCheckbox chkEnable;

        #region Properties
        /// <summary>
        /// Returns an empty string when the edit parameter is missing or empty, so any non-empty
        /// value switches both Page_Load and the save click into edit mode.
        /// </summary>
        private string EditGuid
        {
            get 
            {
                if (this.Request.QueryString["edit"] != null && this.Request.QueryString["edit"] != "")
                {
                    return this.Request.QueryString["edit"];
                }
                return "";
            }
        }

        /// <summary>
        /// Returns false when the key is absent, and also when the stored object is not a bool,
        /// because the failed cast is swallowed.
        /// </summary>
        public bool GetVSBool(string var)
        {
            bool val = false;
            try
            {
                object o = ViewState[var];
                if (o != null)
                {
                    val = (bool)o;
                }
            }
            catch { }
            return val;
        }

        /// <summary>
        /// Set only on the first request in Page_Load, so later postbacks take the level from view
        /// state and not from the query string.
        /// </summary>
        public bool VS_DomainLevel
        {
            set { ViewState["VS_DomainLevel"] = value; }
            get { return GetVSBool("VS_DomainLevel"); }
        }
        #endregion

        #region Page Events
        protected override void OnInit(EventArgs e)
        {
            Load += new EventHandler(Page_Load);
            drpType.SelectedIndexChanged += new EventHandler(drpType_SelectedIndexChanged);
            base.OnInit(e);
        }

        /// <summary>
        /// Any value other than "size" shows the date row. Page_Load calls this directly with null
        /// arguments, which works because the arguments are never read.
        /// </summary>
        protected void drpType_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (drpType.SelectedValue == "size")
            {
                trSize1.Visible = true;
                trSize2.Visible = true;
                trDate.Visible = false;
            }
            else
            {
                trSize1.Visible = false;
                trSize2.Visible = false;
                trDate.Visible = true;
            }
        }
        protected void Page_Load(object sender, EventArgs e)
        {
            // While impersonating, the title ends with the domain in brackets.
            if (Global.IsImpersonating)
                Title = GlobalString("@FolderAutoClean") + " [" + Global.CurrentUser.domain + "]";
            else
                Title = GlobalString("@FolderAutoClean");

            if (!IsPostBack)
            {
                // Only a level value equal to "domain", ignoring case, selects domain level. A
                // missing or other value means user level. This must be set before LoadFolders and
                // SetupEdit, which both branch on it.
                VS_DomainLevel = Request.QueryString["level"] != null && Request.QueryString["level"].ToLowerInvariant() == "domain";
                if (VS_DomainLevel)
                {
                    // At domain level, Cancel returns to the domain-level list rather than the
                    // default target.
                    CancelTextImageButton.NavigateURL = "frmFolderAutoClean.aspx?view=true&level=domain";
                }
                drpType.Items.Add(new ListItem(GlobalString("@Size"), "size"));
                drpType.Items.Add(new ListItem(GlobalString("@Date"), "date"));
                // Folders must be loaded before SetupEdit runs, because SetupEdit selects the
                // stored folder among these items.
                LoadFolders();
                if (EditGuid != "")
                    SetupEdit();
                else
                    SetupNew();
                // Brings row visibility in line with the type that SetupNew or SetupEdit just
                // selected.
                drpType_SelectedIndexChanged(null, null);
            }
        }
        /// <summary>
        /// At domain level the list is four fixed names, with Inbox only when the global mail
        /// settings allow auto-clean on it. At user level it lists the mailbox folders, skipping
        /// Inbox when not allowed and Drafts always (both matched ignoring case). Each item shows
        /// the translated name and keeps the raw name as its value.
        /// </summary>
        public void LoadFolders()
        {
            bool inboxOk = QualeLio.HelperClasses.RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser).autoCleanAllowInbox;
            ddFolder.Items.Clear();
            if (VS_DomainLevel)
            {
                ddFolder.Items.Add(new ListItem("Deleted Items", "Deleted Items"));
                ddFolder.Items.Add(new ListItem("Junk E-Mail", "Junk E-Mail"));
                ddFolder.Items.Add(new ListItem("Sent Items", "Sent Items"));
                if (inboxOk)
                    ddFolder.Items.Add(new ListItem("Inbox", "Inbox"));
            }
            else
            {
                EvbeDex.ZallaLio.Remoting.Folder[] folders = QualeLio.HelperClasses.RemoteWrapper.ListFolders(Global.CurrentUser, Global.CurrentUser.EmailAddress);
                foreach (EvbeDex.ZallaLio.Remoting.Folder folder in folders)
                {
                    if (folder.Name.ToLowerInvariant() == "inbox" && !inboxOk)
                        continue;
                    if (folder.Name.ToLowerInvariant() == "drafts")
                        continue;
                    ddFolder.Items.Add(new ListItem(folder.TranslatedName, folder.Name));
                }
            }
        }
        /// <summary>
        /// SaveNew and SaveEdit parse all three boxes whatever the type, so every box gets a number
        /// here. The size defaults of 10 and 5 pass the check that the goal is below the threshold.
        /// </summary>
        public void SetupNew()
        {
            this.chkEnable.Checked = true;
            drpType.SelectedValue = "size";
            txtBefore.Text = "10";
            txtAfter.Text = "5";
            txtDays.Text = "30";
        }
        /// <summary>
        /// Picks the domain's or the user's auto-clean array according to VS_DomainLevel, fetched
        /// fresh from the remote settings on each call.
        /// </summary>
        public EvbeDex.ZallaLio.Remoting.AutoCleanSetting[] GetAppropriateAutoCleanSettings()
        {
            if (VS_DomainLevel)
            {
                EvbeDex.ZallaLio.Remoting.DomainSettingsData domainSettings = QualeLio.HelperClasses.RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain);
                return domainSettings.autoCleanDomainSettings;
            }
            else
            {
                EvbeDex.ZallaLio.Remoting.UserMailSettingsData userSettings = QualeLio.HelperClasses.RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
                return userSettings.autoCleanUserSettings;
            }
        }
        /// <summary>
        /// Fetches the current settings object again, replaces only its auto-clean array and writes
        /// the whole object back. Its other fields are saved as they were read at this moment.
        /// </summary>
        public void SaveAppropriateAutoCleanSettings(EvbeDex.ZallaLio.Remoting.AutoCleanSetting[] settings)
        {
            if (VS_DomainLevel)
            {
                EvbeDex.ZallaLio.Remoting.DomainSettingsData domainSettings = QualeLio.HelperClasses.RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain);
                domainSettings.autoCleanDomainSettings = settings;
                QualeLio.HelperClasses.RemoteWrapper.SetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain, domainSettings);
            }
            else
            {
                EvbeDex.ZallaLio.Remoting.UserMailSettingsData userSettings = QualeLio.HelperClasses.RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
                userSettings.autoCleanUserSettings = settings;
                QualeLio.HelperClasses.RemoteWrapper.SetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress, userSettings);
            }
        }
        /// <summary>
        /// Scans the rules for the edit Guid. If several match, the last one wins. If none matches,
        /// it redirects to the list page without the level parameter.
        /// </summary>
        public void SetupEdit()
        {
            EvbeDex.ZallaLio.Remoting.AutoCleanSetting setting = null;
            foreach (EvbeDex.ZallaLio.Remoting.AutoCleanSetting setting1 in GetAppropriateAutoCleanSettings())
            {
                if (setting1.Guid == EditGuid)
                    setting = setting1;
            }
            if (setting == null)
            {
                Response.Redirect("frmFolderAutoClean.aspx");
                return;
            }
            // Setting SelectedValue to a value not among the items throws. The fallback then picks
            // the item whose value matches ignoring case, so a stored "inbox" selects "Inbox".
            // With no match, the list keeps its default selection.
            try
            {
                ddFolder.SelectedValue = setting.FolderName;
            }
            catch
            {
                try
                {
                    foreach (ListItem item in ddFolder.Items)
                    {
                        if (item.Value.ToLowerInvariant() == setting.FolderName.ToLowerInvariant())
                            ddFolder.SelectedValue = item.Value;
                    }
                }
                catch { }
            }
            // The boxes for the type not in use get the same defaults as SetupNew, so a later save
            // can still parse them.
            this.chkEnable.Checked = setting.Enabled;
            if (setting.Type == EvbeDex.ZallaLio.Remoting.AutoCleanType.Size)
            {
                drpType.SelectedValue = "size";
                txtBefore.Text = setting.ProcessThresholdMB.ToString();
                txtAfter.Text = setting.ProcessGoalMB.ToString();
                txtDays.Text = "30";

            }
            else
            {
                drpType.SelectedValue = "date";
                txtBefore.Text = "10";
                txtAfter.Text = "5";
                txtDays.Text = setting.ThresholdDays.ToString();
            }
        }
        /// <summary>
        /// All three boxes are parsed before the type is checked, so non-numeric or overflowing
        /// text in any box, even a hidden one, lands in the catch. For size, the goal check runs
        /// first: threshold 10 and goal 10 gives the must-be-greater message, and threshold 0 with
        /// goal -1 gives the negative message. For date, days must be at least 1. A failed check
        /// stores a localized message in ResultFailure and returns without saving.
        /// </summary>
        public void SaveEdit()
        {
            EvbeDex.ZallaLio.Remoting.AutoCleanSetting setting = null;
            try
            {
                int threshold = int.Parse(txtBefore.Text);
                int goal = int.Parse(txtAfter.Text);
                int days = int.Parse(txtDays.Text);
                if (drpType.SelectedValue == "size")
                {
                    if (goal >= threshold)
                    {
                        ResultFailure = GlobalString("@AutoCleanErrorMustBeGreater");
                        return;
                    }
                    if (threshold < 1)
                    {
                        ResultFailure = GlobalString("@AutoCleanErrorNegative");
                        return;
                    }
                    // The edited rule keeps the Guid from the query string, so it takes the place
                    // of the old entry below.
                    setting = new EvbeDex.ZallaLio.Remoting.AutoCleanSetting(EditGuid, ddFolder.SelectedValue, this.chkEnable.Checked, threshold, goal);
                }
                else
                {
                    if (days < 1)
                    {
                        ResultFailure = GlobalString("@AutoCleanErrorNegative");
                        return;
                    }
                    setting = new EvbeDex.ZallaLio.Remoting.AutoCleanSetting(EditGuid, ddFolder.SelectedValue, this.chkEnable.Checked, days);
                }
            }
            catch
            {
                ResultFailure = GlobalString("@AutoCleanValueIncorrect");
                return;
            }

            // Rebuilds the array in its existing order and swaps in the new setting where the Guid
            // matches. If no entry has the Guid any more, the array is written back unchanged.
            List<EvbeDex.ZallaLio.Remoting.AutoCleanSetting> newSettings = new List<EvbeDex.ZallaLio.Remoting.AutoCleanSetting>();
            foreach (EvbeDex.ZallaLio.Remoting.AutoCleanSetting item in GetAppropriateAutoCleanSettings())
            {
                if (item.Guid == EditGuid)
                {
                    newSettings.Add(setting);
                }
                else
                {
                    newSettings.Add(item);
                }
            }
            SaveAppropriateAutoCleanSettings(newSettings.ToArray());

            string lev = "";
            if (VS_DomainLevel)
            {
                lev = "&level=domain";
            }
            // Adds level=domain back when editing at domain level, so the list page opens at the
            // same level.
            Response.Redirect("frmFolderAutoClean.aspx?view=true" + lev);

        }
        /// <summary>
        /// Uses the same checks and messages as SaveEdit, but gives the rule a new Guid and appends
        /// it after all existing rules.
        /// </summary>
        public void SaveNew()
        {
            EvbeDex.ZallaLio.Remoting.AutoCleanSetting setting = null;
            try
            {
                int threshold = int.Parse(txtBefore.Text);
                int goal = int.Parse(txtAfter.Text);
                int days = int.Parse(txtDays.Text);
                if (drpType.SelectedValue == "size")
                {
                    if (goal >= threshold)
                    {
                        ResultFailure = GlobalString("@AutoCleanErrorMustBeGreater");
                        return;
                    }
                    if (threshold < 1)
                    {
                        ResultFailure = GlobalString("@AutoCleanErrorNegative");
                        return;
                    }
                    Guid g = Guid.NewGuid();
                    setting = new EvbeDex.ZallaLio.Remoting.AutoCleanSetting(g.ToString(), ddFolder.SelectedValue, this.chkEnable.Checked, threshold, goal);
                }
                else
                {
                    if (days < 1)
                    {
                        ResultFailure = GlobalString("@AutoCleanErrorNegative");
                        return;
                    }
                    setting = new EvbeDex.ZallaLio.Remoting.AutoCleanSetting(Guid.NewGuid().ToString(), ddFolder.SelectedValue, this.chkEnable.Checked, days);
                }
            }
            catch
            {
                ResultFailure = GlobalString("@AutoCleanValueIncorrect");
                return;
            }

            List<EvbeDex.ZallaLio.Remoting.AutoCleanSetting> newSettings = new List<EvbeDex.ZallaLio.Remoting.AutoCleanSetting>();
            foreach (EvbeDex.ZallaLio.Remoting.AutoCleanSetting item in GetAppropriateAutoCleanSettings())
            {
                newSettings.Add(item);
            }
            newSettings.Add(setting);
            // Writes back the full array, existing rules plus the new one.
            SaveAppropriateAutoCleanSettings(newSettings.ToArray());

            string lev = "";
            if (VS_DomainLevel)
            {
                lev = "&level=domain";
            }
            Response.Redirect("frmFolderAutoClean.aspx?view=true" + lev);
        }
        /// <summary>
        /// The edit parameter is read again from the postback URL, so an edit form posts to
        /// SaveEdit and a new form to SaveNew.
        /// </summary>
        public void SaveTextImageButton_Click(Object sender, EventArgs e)
        {
            if (EditGuid != "")
                SaveEdit();
            else
                SaveNew();
        }
        #endregion
    }
}
