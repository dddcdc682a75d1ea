/*
 * Edits folder auto-clean rules at either user or domain level. The level is chosen once from the
 * "level" query value and kept in view state through VS_DomainLevel. Page_Load applies the access
 * and label rules for that level, and on the first load LoadData sets the override radios and
 * control visibility from the global, domain and user settings before BuildGrid lists the rules.
 * With the Off radio the grid is read-only and shows the inherited list; with the On radio it
 * shows the level's own list, which can be edited. Saving writes only the override flags, while
 * DeleteItem and the add/edit page change the rule lists.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Globalization;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using EvbeDex.ZallaLio.Remoting;
using Telerik.WebControls;
using EvbeDex.Web;
using EvbeDex.Web.Controls;
using QualeLio.HelperClasses;

namespace QualeLio.Main
{
    public class frmFolderAutoClean : CustomPage
    {
        protected ButtonBarIcon SaveButton;
        protected HtmlGenericControl GridButtons;
        protected ButtonBarIcon AddTextImageButton;
        protected ButtonBarEditIcon EditIcon;
        protected ButtonBarDeleteIcon DeleteIcon;
        protected ButtonBarIcon btnBack;
        protected RadTabStrip TabStrip;
        protected Tab Tab1;
        protected Tab Tab2;
        protected RadMultiPage MP1;
        protected PageView OptionsTab;
        protected UpdatePanel UPStripContent;
        protected HtmlTableRow trSettingsLabel;
        protected GlobalizedLabel SettingsLockedLabel;
        protected RadioButton OverrideOffRadio;
        protected RadioButton OverrideOnRadio;
        protected CheckBox chkAllowUserOverride;
        protected PageView SetupTab;
        protected HyperContextMenu HyperContextMenu1;
        protected UpdatePanel UP1;
        protected EvbeDex.HyperControls.HyperGrid HyperGrid1;

        #region Webform Setup
        /// <summary>
        /// Handlers are attached before base.OnInit, so the Load handler and the control events are
        /// in place for this request's load and postback phases.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            //saving of settings
            SaveButton.Click += new System.EventHandler(Skintextimagebutton1_Click);

            this.Load += new System.EventHandler(this.Page_Load);
            btnBack.Click += new System.EventHandler(this.btnBack_Click);

            this.OverrideOffRadio.CheckedChanged += new System.EventHandler(this.OverrideOffRadio_CheckedChanged);
            this.OverrideOnRadio.CheckedChanged += new System.EventHandler(this.OverrideOnRadio_CheckedChanged);
            this.AddTextImageButton.Click += new System.EventHandler(this.AddTextImageButton_Click);

            base.OnInit(e);
        }
        #endregion

        #region page vars
        /// <summary>
        /// Returns false when the key is absent, and also when the stored value is not a bool,
        /// because the failed cast is caught and ignored.
        /// </summary>
        public bool GetVSBool(string var)
        {
            bool ret = false;
            try
            {
                object o = ViewState[var];
                if (o != null)
                    ret = (bool)o;
            }
            catch { }
            return ret;
        }

        /// <summary>
        /// Written only on the first request in Page_Load; on postbacks it is read back from view
        /// state.
        /// </summary>
        public bool VS_DomainLevel
        {
            get { return GetVSBool("VS_DomainLevel"); }
            set { ViewState["VS_DomainLevel"] = value; }
        }
        #endregion

        #region Page Functions
        /// <summary>
        /// With true it returns the inherited list: the global rules, or at user level the domain
        /// rules when the domain override is active and the global settings allow it. With false it
        /// returns the current level's own list. For example, at user level with the domain
        /// override active but the global allow flag off, the global rules are returned.
        /// </summary>
        public AutoCleanSetting[] GetAppropriateAutoCleanSettings(bool isDefaultSettings)
        {
            // The level's own list is the domain's autoCleanDomainSettings at domain level and the
            // user's autoCleanUserSettings at user level.
            if (!isDefaultSettings)
                return VS_DomainLevel
                           ? RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain).autoCleanDomainSettings
                           : RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress).autoCleanUserSettings;
            else
            {
                GlobalMailSettingsData gd = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);
                DomainSettingsData dd = RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain);

                AutoCleanSetting[] settings = gd.autoCleanGlobalSettings;

                //we're working with user settings, and domain settings are enabled/allowed at this user level, so override to the current domain settings
                if (!VS_DomainLevel && dd.autoCleanOverrideActive && gd.autoCleanAllowDomainOverride)
                    settings = dd.autoCleanDomainSettings;

                return settings;
            }
        }

        /// <summary>
        /// Reads the whole settings object for the current level, replaces only its auto-clean list
        /// and writes it back, so the other settings are sent back as they were read.
        /// </summary>
        public void SaveAppropriateAutoCleanSettings(AutoCleanSetting[] settings)
        {
            if (VS_DomainLevel)
            {
                DomainSettingsData dd = RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain);
                dd.autoCleanDomainSettings = settings;
                RemoteWrapper.SetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain, dd);
            }
            else
            {
                UserMailSettingsData ud = RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
                ud.autoCleanUserSettings = settings;
                RemoteWrapper.SetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress, ud);
            }
        }
        #endregion

        #region Page Layout
        /// <summary>
        /// Builds the page for the level: it checks access, sets the title and radio texts, and on
        /// the first request loads the data and the grid.
        /// </summary>
        private void Page_Load(object sender, System.EventArgs e)
        {
            Title = GlobalString("@FolderAutoClean");

            // The context menu is bound to the grid and to the edit and delete icons on every
            // request.
            HyperContextMenu1.CreateMenu(HyperGrid1, null, EditIcon, DeleteIcon);

            RadHelper.Setup(TabStrip, MP1, this);

            // The comparison is case-insensitive, so "?level=Domain" or "?level=DOMAIN" selects
            // domain level; any other value, or no value, selects user level.
            if(!IsPostBack)//viewstate not available yet on postback
                VS_DomainLevel = (Request.QueryString["level"] != null) && (Request.QueryString["level"].ToLowerInvariant() == "domain");

            this.OverrideOffRadio.Text = PageString("OverrideOff");
            // At domain level, when the global settings forbid a domain override, only an
            // impersonating domain admin may stay; everyone else is sent to the logout page.
            if (VS_DomainLevel)
            {//domain level making changes, do check access
                GlobalMailSettingsData gd = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);
                if (!gd.autoCleanAllowDomainOverride)
                { //domain level override not allowd, check permissions
                    if ((Global.CurrentUser.securityFlags.IsDomainAdmin == false) || (Global.IsImpersonating == false))
                    {
                        Response.Redirect("../Logout.aspx");
                        return;
                    }
                }

                // While impersonating, the domain name is added to the title and the back button
                // to the domain list is shown.
                if (Global.IsImpersonating)
                {
                    Title = GlobalString("@FolderAutoClean") + " [" + Global.CurrentUser.domain + "]";
                    btnBack.Visible = true;
                }
                else
                {
                    Title = GlobalString("@FolderAutoClean");
                }

                // Only domain level shows the checkbox that lets users override the domain rules.
                this.OverrideOnRadio.Text = PageString("OverrideOnDomain");
                this.chkAllowUserOverride.Text = PageString("AllowUserOverride");
                this.chkAllowUserOverride.Visible = true;
            }
            else
            {
                if (Global.IsImpersonating)
                {
                    Title = GlobalString("@FolderAutoClean") + " [" + Global.CurrentUser.domain + "]";
                }
                else
                {
                    Title = GlobalString("@FolderAutoClean");
                }
                this.OverrideOnRadio.Text = PageString("OverrideOnUser");
                this.chkAllowUserOverride.Visible = false;
            }

            // LoadData must run before BuildGrid, because BuildGrid reads
            // OverrideOffRadio.Checked, which LoadData sets.
            if (!IsPostBack)
            {
                LoadData();
                BuildGrid();

                // The tab at index 1 and the page view at index 1 are selected together so that
                // the strip and the multipage stay in step.
                if ((Request.QueryString["view"] != null) && (Request.QueryString["view"] != "") && (TabStrip.Tabs[1].Enabled))
                {//if not enabled, view image was clicked and the item does not exist or the user/domain is not setup to use item exceptions
                    TabStrip.Tabs[1].Selected = true;
                    MP1.PageViews[1].Selected = true;
                }
            }
        }

        #endregion

        #region Cancel button
        /// <summary>
        /// Goes back to the system admin domain list; the button is made visible only at domain
        /// level while impersonating.
        /// </summary>
        protected void btnBack_Click(object sender, System.EventArgs e)
        {
            Response.Redirect(WebPath.VirtualAppPath + "SystemAdmin/frmDomains.aspx");
        }
        #endregion

        /// <summary>
        /// Switches to the level's own rules and saves that choice before opening the add page. The
        /// level is passed on in the query so the new rule is saved at the same level.
        /// </summary>
        protected void AddTextImageButton_Click(object sender, System.EventArgs e)
        {
            this.OverrideOnRadio.Checked = true;//the value is still saved in the db, so the add buttin will still treat this as a custom setting
            SaveData();

            string levelqs = string.Empty;
            if (VS_DomainLevel)
                levelqs = "?level=domain";

            Response.Redirect(Path.Combine(WebPath.VirtualAppPath, "Main/frmFolderAutoCleanAdd.aspx" + levelqs));
        }

        #region grid
        /// <summary>
        /// Rebuilds the columns and data on every call. When Off is checked, the grid is static and
        /// gets no link or checkbox columns; when On is checked, an edit-link column (also used for
        /// double-click) and a checkbox column are added, both keyed by ID.
        /// </summary>
        private void BuildGrid()
        {
            ShowGridFooter = true;

            HyperGrid1.Columns.Clear();

            HyperGrid1.IsStaticGrid = OverrideOffRadio.Checked;

            if (!HyperGrid1.IsStaticGrid)
            {
                EvbeDex.HyperControls.HGUrlColumn urlColumn = new EvbeDex.HyperControls.HGUrlColumn("ID", WebPath.VirtualAppPath + "Main/frmFolderAutoCleanAdd.aspx?edit={0}");
                HyperGrid1.Columns.Add(urlColumn);
                HyperGrid1.DoubleClickUrlColumn = urlColumn;
                HyperGrid1.Columns.Add(new EvbeDex.HyperControls.HGCheckBoxColumn("ID"));
            }

            HyperGrid1.Columns.Add(new EvbeDex.HyperControls.HGDataColumn("Item", GlobalString("@Folder")));
            HyperGrid1.AddColumn(new EvbeDex.HyperControls.HGDataColumn("Type", GlobalString("@Type"))).HorizontalAlign = HorizontalAlign.Center;
            HyperGrid1.Columns.Add(new EvbeDex.HyperControls.HGDataColumn("More", GlobalString("@Settings")));

            //table
            DataTable dt = new DataTable();
            // Besides the four columns shown in the grid, the table carries imgLink, editUrl and
            // deleteLink, which CreateRow fills.
            dt.Columns.Add("ID");
            dt.Columns.Add("Item");
            dt.Columns.Add("Type");
            dt.Columns.Add("More");
            dt.Columns.Add("imgLink");
            dt.Columns.Add("editUrl");
            dt.Columns.Add("deleteLink");


            // Passing OverrideOffRadio.Checked shows the inherited list when Off is checked and
            // the level's own list when On is checked.
            foreach (AutoCleanSetting setting in GetAppropriateAutoCleanSettings(OverrideOffRadio.Checked))
            {
                    CreateRow(setting, dt);
            }

            HyperGrid1.DataSource = dt;
            HyperGrid1.DataBind();
        }

        /// <summary>
        /// Sets the radios and the visibility of the save controls. Domain level is locked (radios
        /// and Save hidden, locked label shown) when the global settings forbid a domain override.
        /// User level is also locked when the domain forbids a user override. On is checked only
        /// when the level's override flag and every allowing flag are set; for example, a user
        /// whose own override is active but whose domain forbids user overrides gets Off.
        /// </summary>
        private void LoadData()
        {
            GlobalMailSettingsData gd = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);
            DomainSettingsData dd = RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain);
            if (VS_DomainLevel)
            {//domain level, so user domain settings
                // The checkbox shows the domain's current allow-user-override flag.
                this.chkAllowUserOverride.Checked = dd.autoCleanAllowUserOverride;
                if (!gd.autoCleanAllowDomainOverride)
                {
                    this.OverrideOffRadio.Visible = this.OverrideOnRadio.Visible = false;
                    this.trSettingsLabel.Visible = this.SettingsLockedLabel.Visible = true;
                    this.SaveButton.Visible = false;
                    this.chkAllowUserOverride.Visible = false;
                }
                else
                {
                    this.OverrideOffRadio.Visible = this.OverrideOnRadio.Visible = true;
                    this.trSettingsLabel.Visible = this.SettingsLockedLabel.Visible = false;
                    this.SaveButton.Visible = true;
                    this.chkAllowUserOverride.Visible = true;
                }

                if (dd.autoCleanOverrideActive && gd.autoCleanAllowDomainOverride)
                {
                    this.OverrideOffRadio.Checked = false;
                    this.OverrideOnRadio.Checked = true;
                }
                else
                {
                    this.OverrideOnRadio.Checked = false;
                    this.OverrideOffRadio.Checked = true;
                }
            }
            else
            {//user level, so use user domain settings
                UserMailSettingsData ud = RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
                // At user level the allow-user checkbox is always cleared and hidden, and SaveData
                // never reads it there.
                this.chkAllowUserOverride.Checked = false;
                this.chkAllowUserOverride.Visible = false;
                if (!gd.autoCleanAllowDomainOverride || !dd.autoCleanAllowUserOverride)
                {
                    this.OverrideOffRadio.Visible = this.OverrideOnRadio.Visible = false;
                    this.trSettingsLabel.Visible = this.SettingsLockedLabel.Visible = true;
                    this.SaveButton.Visible = false;
                }
                else
                {
                    this.OverrideOffRadio.Visible = this.OverrideOnRadio.Visible = true;
                    this.trSettingsLabel.Visible = this.SettingsLockedLabel.Visible = false;
                    this.SaveButton.Visible = true;
                }

                if (ud.autoCleanOverrideActive && gd.autoCleanAllowDomainOverride && dd.autoCleanAllowUserOverride)
                {
                    this.OverrideOffRadio.Checked = false;
                    this.OverrideOnRadio.Checked = true;
                }
                else
                {
                    this.OverrideOnRadio.Checked = false;
                    this.OverrideOffRadio.Checked = true;
                }

            }


        }

        /// <summary>
        /// Adds one row per setting. At domain level, ID and editUrl carry "&amp;level=domain" so
        /// that links keep the level; DeleteIcon_Click strips that suffix before matching by Guid.
        /// </summary>
        private void CreateRow(AutoCleanSetting setting, DataTable dt)
        {
            string levelqs = "";
            if (VS_DomainLevel)
                levelqs = "&level=domain";

            DataRow row = dt.NewRow();
            row["Item"] = EvbeDex.Common.Text.FolderNameTranslater.UnTranslate(setting.FolderName);

            // Enabled rules show the green image and disabled rules show the red one.
            string imgLink = "<img src='" + SkinImages + "Misc/Green.gif' align=absmiddle border=0>";
            if (!setting.Enabled)
                imgLink = "<img src='" + SkinImages + "Misc/Red.gif' align=absmiddle border=0>";
            row["imgLink"] = imgLink;

            row["editUrl"] = "frmFolderAutoCleanAdd.aspx?edit=" + setting.Guid + levelqs;
 
            // Only Date and Size rules fill Type and More; a rule of any other type leaves both
            // cells empty. The Date template gets ThresholdDays, and the Size template gets
            // ProcessThresholdMB and ProcessGoalMB.
            switch (setting.Type)
            {
                case AutoCleanType.Date:
                    row["Type"] = GlobalString("@Date");
                    row["More"] = string.Format(GlobalString("@AutoCleanDateSettingsTemplate"), setting.ThresholdDays);
                    break;
                case AutoCleanType.Size:
                    row["Type"] = GlobalString("@Size");
                    row["More"] = string.Format(GlobalString("@AutoCleanSizeSettingsTemplate"), setting.ProcessThresholdMB, setting.ProcessGoalMB);       
                    break;
            }

            // Format slot {0} is the Guid, {2} is the level suffix and {1} is the link text; for
            // Guid "abc" at domain level the href becomes
            // "frmFolderAutoClean.aspx?del=abc&level=domain".
            row["deleteLink"] = string.Format("<a href=\"frmFolderAutoClean.aspx?del={0}{2}\">{1}</a>", setting.Guid, GlobalString("@delete"), levelqs);
            // This value is the key that the URL and checkbox columns use, and it comes back in
            // HyperGrid1.CheckedRows.
            row["ID"] = setting.Guid + levelqs;

            dt.Rows.Add(row);
        }
        #endregion

        #region Save and other buttons
        /// <summary>
        /// saves data
        /// </summary>
        private void SaveData()
        {
            // Saves only the override flags, plus the allow-user flag at domain level, and never
            // the rule lists. Each branch reads the current settings first and writes the whole
            // object back. On failure, the failure message is set and the success message is
            // skipped.
            try
            {
                if (VS_DomainLevel)
                {
                    try
                    {
                        DomainSettingsData dd = RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain);
                        dd.autoCleanAllowUserOverride = chkAllowUserOverride.Checked;
                        dd.autoCleanOverrideActive = this.OverrideOnRadio.Checked;
                        RemoteWrapper.SetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain, dd);
                    }
                    catch
                    {
                        ResultFailure = GlobalString("@FailedToSaveSettings");
                        return;
                    }

                    ResultSuccess = GlobalString("@SettingsSaved");
                }
                else
                {
                    try
                    {
                        UserMailSettingsData ud = RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
                        ud.autoCleanOverrideActive = this.OverrideOnRadio.Checked;
                        RemoteWrapper.SetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress, ud);
                    }
                    catch
                    {
                        ResultFailure = GlobalString("@FailedToSaveSettings");
                        return;
                    }

                    ResultSuccess = GlobalString("@SettingsSaved");
                }
            }
            catch
            {
                ResultFailure = GlobalString("@FailedToSaveSettings");
            }
        }

        /// <summary>
        /// The grid is rebuilt after saving so it matches the mode that was just saved.
        /// </summary>
        private void Skintextimagebutton1_Click(object sender, System.EventArgs e)
        {
            SaveData();
            BuildGrid();
        }

        /// <summary>
        /// Switching the radio changes whether BuildGrid shows the inherited list or the level's
        /// own list.
        /// </summary>
        private void OverrideOnRadio_CheckedChanged(object sender, System.EventArgs e)
        {
            this.BuildGrid();
        }

        /// <summary>
        /// Same rebuild as the On radio, for the opposite choice.
        /// </summary>
        private void OverrideOffRadio_CheckedChanged(object sender, System.EventArgs e)
        {
            this.BuildGrid();
        }

        /// <summary>
        /// Always edits the level's own list: it copies every rule whose Guid does not match delID,
        /// compared without regard to case, and then saves the copy. Every rule with the matching
        /// Guid is dropped, and an id with no match saves the list unchanged.
        /// </summary>
        private void DeleteItem(string delID)
        {
            List<AutoCleanSetting> settingsBuilder = new List<AutoCleanSetting>();
            AutoCleanSetting[] settings = GetAppropriateAutoCleanSettings(false);

            //Change methodology.  Instead of deleting if found, just populate settings list, skipping the matching one
            foreach (AutoCleanSetting setting in settings)
            {
                if (string.Compare(setting.Guid, delID, true, CultureInfo.InvariantCulture) != 0)
                {
                    settingsBuilder.Add(setting);
                }
            }

            //save our new settings
            SaveAppropriateAutoCleanSettings(settingsBuilder.ToArray());
        }
        #endregion

        #region ButtonBarEvents
        /// <summary>
        /// Edits go to the level's own list, so On is forced and saved before the edit page is
        /// used.
        /// </summary>
        protected void EditIcon_Click(object sender, System.EventArgs e)
        {
            // Make Sure we are in custom mode before letting them edit. otherwise no changes to settings will happend.
            OverrideOnRadio.Checked = true; 
            SaveData();
        }

        /// <summary>
        /// Each checked row ID has its level suffix removed before deletion. Each DeleteItem call
        /// reads and saves the whole list again, so three checked rows mean three reads and three
        /// writes. The grid is then rebuilt and the rule tab is kept selected.
        /// </summary>
        protected void DeleteIcon_Click(object sender, System.EventArgs e)
        {
            foreach (string delID in HyperGrid1.CheckedRows)
            {
                DeleteItem(delID.Replace("&level=domain", string.Empty));
            }

            BuildGrid();

            this.TabStrip.Tabs[1].Selected = true;
            this.MP1.PageViews[1].Selected = true;
        }
        /// <summary>
        /// Rebuilds the grid from the current radio state whenever the grid asks to be regenerated.
        /// </summary>
        protected void HyperGrid1_RegenerateGrid(object sender, System.EventArgs args)
        {
            BuildGrid();
        }
        #endregion

    }
}
