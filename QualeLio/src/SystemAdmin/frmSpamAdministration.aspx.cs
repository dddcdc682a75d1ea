/*
 * Builds and saves the server-wide spam settings page. The page shows a grid of built-in checks
 * and RBL lookups, each with filtering, incoming-blocking and outgoing-blocking checkboxes, plus
 * weights and actions for three spam levels, blocking thresholds, option flags and a second grid
 * of gateway IPs. On first load the page fills its drop-downs, and LoadSettings then reads
 * settings through RemoteWrapper and renders the grids, summaries and controls. On save,
 * SetGlobalSpamFilterActions and SetEnableDisableSettings copy the posted values into the cached
 * GlobalSpamSettings object, and SaveTextImageButton_Click writes that object back and reloads.
 * The delete handlers remove checked RBL lookups or gateway IPs through RemoteWrapper and rebind
 * the affected grid.
 */
namespace QualeLio.SystemAdmin
{
	using System;
	using System.Text ;
    using System.Data;
    using System.Globalization;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;
    using QualeLio.HelperClasses;
    using EvbeDex.ZallaLio.Remoting;
    using EvbeDex.Web.Controls;
    using EvbeDex.HyperControls;
    using EvbeDex.Web;

	/// <summary>
    /// Administrator spam administration page for everything but item specific information.
    /// </summary>
    public class frmSpamAdministration : CustomPage
    {
        /// <summary>
        /// Each ID ties one built-in check together in three places. It forms the grid row key ("_"
        /// plus the check name plus the ID), the posted checkbox names chk_f_, chk_b_ and chk_ob_
        /// plus the ID that SetEnableDisableSettings reads back, and the edit link to
        /// frmSpamLists.aspx, which repeats the same literal, so a changed value here must also be
        /// changed in that link.
        /// </summary>
        private const string CustomGuid = "f04bac30e3e5ffacb3405bcaa14ca440";
        private const string DecludeGuid = "aba7efea049046c7a11edf3ab67ca017";
        private const string SpamAssassinGuid = "ba9883267d0bcdfaa087f008a020398a";
        private const string BayesianGuid = "7f7911be7c7b4d5eb6ff3fcd72f138d2";
        private const string ReverseDNSGuid = "d4e28c6ac6e44bdd9b95362f7a206eaf";
        private const string SpfGuid = "a2caa1ea4fca4f318445f76ea6ab9a73";
        private const string DKGuid = "e5971a4af4f64a4cab5fb7f342c9291a";
        /// <summary>
        /// Per-request cache behind GlobalSpamSettings; the save helpers mutate this one object in
        /// place before SaveTextImageButton_Click writes it back in a single call.
        /// </summary>
        private SpamSettingsData globalSpamSettings;
        /// <summary>
        /// Cached copy of the SpamAssassin server array, created on first read of
        /// SpamAssassinListData.
        /// </summary>
        private SpamAssassinServer[] spamAssassinListData;
        /// <summary>
        /// Cached copy of the RBL lookup array, created on first read of SpamRblListData;
        /// LoadSettings sorts it and SetEnableDisableSettings updates its items.
        /// </summary>
        private SpamIp4rLookupData[] spamRblListData;
        /// <summary>
        /// Cached mail settings behind GlobalMailSettings, kept separate from the uncached
        /// GlobalSettings property.
        /// </summary>
        private GlobalMailSettingsData globalMailSettings;

        /// <summary>
        /// Protected control fields are matched to the markup by control ID, so renaming one
        /// requires the same change in the .aspx page.
        /// </summary>
        protected ButtonBarIcon SaveTextImageButton;
        protected ButtonBarIcon AddRBLListButton;
        protected ButtonBarEditIcon btnEdit;
        protected ButtonBarDeleteIcon btnDelete;
        protected ButtonBarIcon btnAddGateway;
        protected ButtonBarEditIcon btnEditGateway;
        protected ButtonBarDeleteIcon btnDeleteGateway;
        protected Telerik.WebControls.RadTabStrip TabStrip;
        protected Telerik.WebControls.Tab Tab1;
        protected Telerik.WebControls.Tab Tab2;
        protected Telerik.WebControls.Tab Tab3;
        protected Telerik.WebControls.Tab Tab4;
        protected Telerik.WebControls.Tab Tab5;
        protected Telerik.WebControls.RadMultiPage MP1;
        protected Telerik.WebControls.PageView SpamChecksTab;
        protected UpdatePanel UpdatePanel1;
        protected EvbeDex.HyperControls.HyperGrid HyperGrid1;
        protected HyperContextMenu HyperContextMenu1;
        protected Telerik.WebControls.PageView FilteringTab;
        protected UpdatePanel UpdatePanel2;
        protected HtmlTable Table1;
        protected HtmlTableRow Tr1;
        protected GlobalizedLabel Globalizedlabel5;
        protected HtmlTableRow Tr2;
        protected Literal FilteringWeightSummary;
        protected GlobalizedLabel Globalizedlabel1;
        protected GlobalizedLabel Globalizedlabel6;
        protected TextBox WeightLow;
        protected GlobalizedLabel Globalizedlabel11;
        protected DropDownList DropDownListLow;
        protected HtmlTableRow SubjectTextLowRow;
        protected GlobalizedLabel Globalizedlabel12;
        protected TextBox TextBoxLow;
        protected GlobalizedLabel Globalizedlabel2;
        protected GlobalizedLabel Globalizedlabel7;
        protected TextBox WeightMedium;
        protected GlobalizedLabel Globalizedlabel10;
        protected DropDownList DropdownlistMedium;
        protected HtmlTableRow SubjectTextMediumRow;
        protected GlobalizedLabel Globalizedlabel13;
        protected TextBox TextBoxMed;
        protected GlobalizedLabel Globalizedlabel3;
        protected GlobalizedLabel Globalizedlabel8;
        protected TextBox WeightHigh;
        protected GlobalizedLabel Globalizedlabel9;
        protected DropDownList DropdownlistHigh;
        protected HtmlTableRow SubjectTextHighRow;
        protected GlobalizedLabel Globalizedlabel14;
        protected TextBox TextBoxHigh;
        protected Telerik.WebControls.PageView BlockingTab;
        protected GlobalizedLabel Globalizedlabel4;
        protected Literal BlockingWeightSummary;
        protected GlobalizedLabel Globalizedlabel18;
        protected GlobalizedLabel Globalizedlabel20;
        protected TextBox WeightThresholdBox;
        protected GlobalizedCheckbox chkEnableSMTPSpamBlocking;
        protected GlobalizedLabel Globalizedlabel21;
        protected Literal BlockingOutWeightSummary;
        protected GlobalizedLabel Globalizedlabel15;
        protected GlobalizedLabel Globalizedlabel17;
        protected TextBox OutgoingWeightThresholdBox;
        protected GlobalizedCheckbox chkEnableOutgoingSMTPSpamBlocking;
        protected Telerik.WebControls.PageView OptionsTab;
        protected GlobalizedLabel Globalizedlabel25;
        protected DropDownList lstAutoResponseRestrictionOptions;
        protected GlobalizedLabel Globalizedlabel26;
        protected DropDownList lstContentFilterBouncingRestrictionOptions;
        protected GlobalizedCheckbox chkAllowDomainOverride;
        protected GlobalizedCheckbox chkBounceBlocks;
        protected GlobalizedCheckbox chkUseProcFolder;
        protected GlobalizedCheckbox chkSkipIntraDomainSpamCheck;
        protected GlobalizedCheckbox chkSkipSpamChecksOnWhitelistedSmtpIPs;
        protected GlobalizedCheckbox chkEnableAutomaticCatchallResponses;
        protected Telerik.WebControls.PageView GatewaysTab;
        protected UpdatePanel UpdatePanel3;
        protected EvbeDex.HyperControls.HyperGrid HyperGrid2;
        protected HyperContextMenu HyperContextMenu2;

        /// <summary>
        /// Fetches the spam settings only on the first access of a request, so every later read and
        /// write in that request works on the same object. Edits are stored only when
        /// SaveTextImageButton_Click passes this object to SetGlobalSpamSettings.
        /// </summary>
        private SpamSettingsData GlobalSpamSettings
        {
            get
            {
                if(globalSpamSettings == null)
                    globalSpamSettings = RemoteWrapper.GetGlobalSpamSettings(Global.CurrentUser);

                return globalSpamSettings;
            }
        }

        /// <summary>
        /// Gets the SpamAssassin server list data
        /// </summary>
        public SpamAssassinServer[] SpamAssassinListData
        {
            // Clones the array lazily, so reordering the returned array leaves the order of
            // GlobalSpamSettings.SAServers unchanged.
            get
            {
                if(spamAssassinListData == null)
                    spamAssassinListData = (SpamAssassinServer[])GlobalSpamSettings.SAServers.Clone();

                return spamAssassinListData;
            }
        }

        /// <summary>
        /// Gets the RBL list data
        /// </summary>
        public SpamIp4rLookupData[] SpamRblListData
        {
            // Array.Clone is shallow: the array is new, but its elements are the objects held in
            // GlobalSpamSettings.ip4rLookups. They are reference types, since
            // SetEnableDisableSettings assigns fields through a foreach variable. Sorting this
            // copy keeps the stored order, while flag changes made through its items travel with
            // GlobalSpamSettings when it is saved.
            get
            {
                if(spamRblListData == null)
                    spamRblListData = (SpamIp4rLookupData[])GlobalSpamSettings.ip4rLookups.Clone();
                
                return spamRblListData;
            }
        }

        #region Initialization
        /// <summary>
        /// Wires the Load and the two delete handlers before base.OnInit runs, so they are attached
        /// before the page raises those events.
        /// </summary>
        override protected void OnInit(EventArgs e)
        {
            this.Load += new EventHandler(this.frmSpamAdministration_Load);
            this.btnDelete.Click += new EventHandler(this.btnDelete_Click);
            this.btnDeleteGateway.Click += new EventHandler(this.btnDeleteGateway_Click);
            base.OnInit(e);
        }

        /// <summary>
        /// Reads fresh mail settings as CurrentAdmin, removes each gateway whose UID matches a
        /// checked row, saves once and rebinds only the gateway grid.
        /// </summary>
        private void btnDeleteGateway_Click(object sender, EventArgs e)
        {
            GlobalMailSettingsData mailSettings = RemoteWrapper.GetGlobalMailSettings(Global.CurrentAdmin);
            // CheckedRows holds the UID values of the HGCheckBoxColumn that LoadGateways binds to
            // "UID".
            foreach (string guid in HyperGrid2.CheckedRows)
            {
                GatewayIP gateway = null;
                // Compares UIDs ignoring case with invariant rules; if several gateways share a
                // UID, the last match is the one chosen for this checked row.
                foreach (GatewayIP gw in mailSettings.gatewayIPs)
                    if (string.Compare(gw.UID, guid, true, CultureInfo.InvariantCulture) == 0)
                        gateway = gw;
                // Removing after the inner loop ends keeps the collection unchanged while it is
                // being enumerated; a checked UID with no match removes nothing.
                if (gateway != null)
                    mailSettings.gatewayIPs.Remove(gateway);
            }

            // One save covers every removal made in the loop above.
            RemoteWrapper.SetGlobalMailSettings(Global.CurrentAdmin, mailSettings);
            LoadGateways();
        }
        
        /// <summary>
        /// Removes each checked RBL lookup through RemoteWrapper and warns once if any checked row
        /// could not be matched to a lookup.
        /// </summary>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            bool hadError = false;
            foreach (string guid in HyperGrid1.CheckedRows)
            {
                // Row keys come from the grid's guid column: an RBL's own name, or "_" plus the
                // check name plus its ID for the built-in rows.
                SpamIp4rLookupData list = RemoteWrapper.GetSpamIp4rLookup(Global.CurrentUser, guid);
                // A key for which no lookup comes back is not removed; it only sets hadError.
                if (list != null)	//Just make sure we remove all non-RBLs that they select
                    RemoteWrapper.RemoveSpamIp4rLookup(Global.CurrentUser, guid);
                else
                    hadError = true;
            }
            
            // A single alert covers any number of unmatched rows. It is registered through
            // ScriptManager so that it also runs after a partial UpdatePanel postback.
            if (hadError)
                ScriptManager.RegisterClientScriptBlock(this.Page, this.GetType(), "ShowWarning", "parent.ShowAlertWindow('" + PageString("WarnSomeNotRBL") + "');", true);

            // Rebuilds both grids and all summaries from freshly fetched settings, so removed
            // lists drop out of the view.
            LoadSettings();
        }

        /// <summary>
        /// Handles the Load event.
        /// </summary>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void frmSpamAdministration_Load(object sender, System.EventArgs e)
        {
            // Built on every request, postbacks included, so the context menus and their edit and
            // delete buttons stay attached to both grids.
            this.HyperContextMenu1.CreateMenu(this.HyperGrid1, null, new object[] { btnEdit, btnDelete });
            this.HyperContextMenu2.CreateMenu(this.HyperGrid2, null, new object[] { btnEditGateway, btnDeleteGateway });

            if (!IsPostBack)
            {
                // The tab strip and multipage are set up only on first load; afterwards their
                // state comes from the postback.
                EvbeDex.Web.RadHelper.Setup(TabStrip, MP1, this);
                
                // Any non-empty Gateways query value opens the fifth tab and page view (zero-based
                // index 4); both indexes are set together so the strip and the shown content
                // agree.
                if (!string.IsNullOrEmpty(Request.QueryString["Gateways"]))
                {
                    this.TabStrip.SelectedIndex = 4;
                    this.MP1.SelectedIndex = 4;
                }

                // Runs before LoadSettings, so a server removed through delSA is already gone when
                // the settings are fetched for display.
                this.DeleteSpamAssassinIfRequested();
				
                // The action lists must be filled before LoadSettings sets their SelectedValue;
                // ASP.NET throws if that value is not among the items.
                AddItems(this.DropDownListLow);
                AddItems(this.DropdownlistMedium);
                AddItems(this.DropdownlistHigh);

                // The item values are the member names of the restriction-level enums that
                // SetGlobalSpamFilterActions maps back, so LoadSettings can select them with the
                // enum's ToString().
                this.lstAutoResponseRestrictionOptions.Items.Add(new ListItem(GlobalString("@Enabled"), "Enabled"));
                this.lstAutoResponseRestrictionOptions.Items.Add(new ListItem(GlobalString("@Disabled"), "Disabled"));
                this.lstAutoResponseRestrictionOptions.Items.Add(new ListItem(PageString("RequireSpfPass"), "RequireSpfPass"));
                this.lstAutoResponseRestrictionOptions.Items.Add(new ListItem(PageString("RequireSpfNotFail"), "RequireSpfNotFail"));

                this.lstContentFilterBouncingRestrictionOptions.Items.Add(new ListItem(GlobalString("@Enabled"), "Enabled"));
                this.lstContentFilterBouncingRestrictionOptions.Items.Add(new ListItem(GlobalString("@Disabled"), "Disabled"));
                this.lstContentFilterBouncingRestrictionOptions.Items.Add(new ListItem(PageString("RequireSpfPass"), "RequireSpfPass"));
                this.lstContentFilterBouncingRestrictionOptions.Items.Add(new ListItem(PageString("RequireSpfNotFail"), "RequireSpfNotFail"));

                // Runs only on first load; on a postback the click handlers run after Load and
                // call LoadSettings themselves when needed.
                LoadSettings();
            }

            // Recomputed on every request because a postback may have changed the action; a
            // subject-text row is shown only while its level's action is PrefixSubject, compared
            // in lower case.
            SubjectTextLowRow.Visible = (DropDownListLow.SelectedValue.ToLowerInvariant() == "prefixsubject");
            SubjectTextMediumRow.Visible = (DropdownlistMedium.SelectedValue.ToLowerInvariant() == "prefixsubject");
            SubjectTextHighRow.Visible = (DropdownlistHigh.SelectedValue.ToLowerInvariant() == "prefixsubject");
        }
        #endregion

        /// <summary>
        /// This message is used to delete a spam assassin server if a delSA query string
        /// element is present in this message.  It is called from the Page_Load method.
        /// </summary>
        public void DeleteSpamAssassinIfRequested()
        {
            // A missing or empty delSA value makes this a no-op; any other value is passed
            // unchanged to RemoveSpamAssassinServer.
            string delItem = Request.QueryString["delSA"];
            if (delItem == null || delItem == "")
                return;
            
            RemoteWrapper.RemoveSpamAssassinServer(Global.CurrentUser, delItem);
        }

        /// <summary>
        /// Return a ReadOnly settings data
        /// </summary>
        private GlobalMailSettingsData GlobalSettings
        {
            // Calls RemoteWrapper on every access, unlike GlobalMailSettings, which caches. A
            // caller that edits and saves must keep the returned object in a local, as
            // SetGlobalSpamFilterActions does.
            get { return RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser); }
        }

        private void AddItems( DropDownList list)
        {
            // Clearing first means repeated calls never duplicate items.
            list.Items.Clear();
            list.Items.Add( new ListItem( PageString("ActionNone"), "None" ) );
            list.Items.Add( new ListItem( PageString("ActionDelete"), "Delete" ) );
            list.Items.Add( new ListItem( PageString("ActionMoveToFolder"), "MoveToFolder" ) );
            // Item values are the action type names; the lower-case switch cases in
            // SetGlobalSpamFilterActions and the "prefixsubject" visibility checks depend on them.
            list.Items.Add(new ListItem(PageString("ActionPrefixSubject"), "PrefixSubject"));
        }

        public void LoadGateways()
        {
            // Reads as CurrentAdmin, matching btnDeleteGateway_Click, which saves the same
            // settings.
            GlobalMailSettingsData settings = RemoteWrapper.GetGlobalMailSettings(Global.CurrentAdmin);

            // This checkbox column bound to UID supplies the keys that btnDeleteGateway_Click
            // reads from CheckedRows.
            HyperGrid2.Columns.Add(new HGCheckBoxColumn("UID"));

            HyperGrid2.Columns.Add(new HGDataColumn("IP", GlobalString("@IPAddress")));
            HyperGrid2.Columns.Add(new HGDataColumn("Description", GlobalString("@Description")));

            // A double click opens the gateway edit page with the row's UID substituted for {0}.
            HyperGrid2.DoubleClickUrlColumn = (HGUrlColumn)HyperGrid2.AddColumn(new HGUrlColumn("UID", "frmAddGatewayIP.aspx?edit={0}"));
            // The grid's delete key triggers the same client command as the delete-gateway button,
            // so both paths end in btnDeleteGateway_Click.
            HyperGrid2.DeleteKeyCallback = this.btnDeleteGateway.GetJavascriptCommand();

            HyperGrid2.DataSource = settings.gatewayIPs;
            HyperGrid2.DataBind();
        }

        #region SettingsTable object
        /// <summary>
        /// Rebinds the gateway grid, then builds one DataTable row per built-in check and per RBL
        /// lookup. Each row carries raw checkbox HTML whose names SetEnableDisableSettings reads
        /// back on save. It also fills the option controls and three HTML summaries of the enabled
        /// checks for filtering, incoming blocking and outgoing blocking.
        /// </summary>
        public void LoadSettings()
        {
            // The gateway grid is rebound on every settings reload, including after saves and RBL
            // deletions.
            LoadGateways();

            // Clearing the columns lets this method run several times in one page life without
            // stacking columns.
            HyperGrid1.Columns.Clear();

            // The first URL column is the one opened on double click, using each row's editLink.
            HGUrlColumn editColumn = new HGUrlColumn("editLink");
            HyperGrid1.Columns.Add(editColumn);
            // The checkbox column bound to guid supplies the CheckedRows keys that btnDelete_Click
            // resolves.
            HyperGrid1.Columns.Add(new HGCheckBoxColumn("guid"));
            HyperGrid1.Columns.Add(new HGDataColumn("SpamCheck", GlobalString("@SpamCheck")));
            HGDataColumn weightColumn = new HGDataColumn("SpamWeightControl", GlobalString("@Weight"));
            weightColumn.HorizontalAlign = HorizontalAlign.Center;
            HyperGrid1.Columns.Add(weightColumn);
            HyperGrid1.Columns.Add(new HGDataColumn("FilteringWeightControl", PageString("EnableFiltering")));
            HyperGrid1.Columns.Add(new HGDataColumn("BlockingWeightControl", PageString("EnableBlocking")));
            HyperGrid1.Columns.Add(new HGDataColumn("OutgoingBlockingControl", PageString("EnableOutgoingSpamBlocking")));
            HyperGrid1.Columns.Add(new HGUrlColumn("editLink"));
            HyperGrid1.DoubleClickUrlColumn = editColumn;

            StringBuilder filteringSummary = new StringBuilder();
            StringBuilder blockingInSummary = new StringBuilder();
            StringBuilder blockingOutSummary = new StringBuilder();
            int filteringCount = 0;
            int blockingInCount = 0;
            int blockingOutCount = 0;

            DataRow settingsRow;
            // An untyped table: every cell is a string, and the control columns hold HTML markup
            // rendered by the grid.
            DataTable settings = new DataTable();
            settings.Columns.Add("SpamCheck");
            settings.Columns.Add("SpamWeightControl");
            settings.Columns.Add("FilteringWeightControl");
            settings.Columns.Add("BlockingWeightControl");
            settings.Columns.Add("OutgoingBlockingControl");
            settings.Columns.Add("editLink");
            settings.Columns.Add("deleteLink");
            settings.Columns.Add("guid");

            // A fresh fetch used for most displayed values; the cached GlobalSpamSettings supplies
            // the option flags and the custom-header rules.
            SpamSettingsData allSettings = RemoteWrapper.GetGlobalSpamSettings(Global.CurrentUser);

            // Each GlobalSettings access here is a separate remote fetch.
            chkEnableAutomaticCatchallResponses.Checked = GlobalSettings.allowSystemResponsesToCatchallMessages;
            
            //Global Settings
            chkAllowDomainOverride.Checked = this.GlobalSpamSettings.spamCheckAllowDomainOverride;
            // The enum ToString() yields Enabled, Disabled, RequireSpfPass or RequireSpfNotFail,
            // matching the item values added in the Load handler.
            lstContentFilterBouncingRestrictionOptions.SelectedValue = GlobalSettings.cfBounceRestrictionLevel.ToString();
            lstAutoResponseRestrictionOptions.SelectedValue = GlobalSettings.arRestrictionLevel.ToString();
            chkSkipIntraDomainSpamCheck.Checked = this.GlobalSpamSettings.skipIntraDomainSpamCheck;
            chkUseProcFolder.Checked = this.GlobalSpamSettings.useProcFolder;
            chkBounceBlocks.Checked = this.GlobalSpamSettings.bounceOutgoingBlocks;
            chkSkipSpamChecksOnWhitelistedSmtpIPs.Checked = this.GlobalSpamSettings.skipSmtpWhiteListedIPSpamCheck;
            chkEnableSMTPSpamBlocking.Checked = allSettings.spamSmtpBlockingEnabled;
            chkEnableOutgoingSMTPSpamBlocking.Checked = allSettings.spamOutgoingBlockingEnabled;
            // The thresholds are shown as plain integers; SetEnableDisableSettings trims and
            // parses them back on save.
            WeightThresholdBox.Text = allSettings.spamSmtpBlockThreshold.ToString();
            OutgoingWeightThresholdBox.Text = allSettings.spamOutgoingBlockThreshold.ToString();

            // Each summary opens a table here, gains a row per enabled check, falls back to a
            // notice row if none was added and is closed before being assigned to its Literal.
            filteringSummary.Append("<table cellspacing=\"0\" cellpadding=\"2\" width=\"100%\">");
            blockingInSummary.Append("<table cellspacing=\"0\" cellpadding=\"2\" width=\"100%\">");
            blockingOutSummary.Append("<table cellspacing=\"0\" cellpadding=\"2\" width=\"100%\">");

            //DECLUDE CHECK

            settingsRow = settings.NewRow();
            // The Declude row is always added; its filtering and outgoing checkboxes post back as
            // chk_f_ and chk_ob_ plus DecludeGuid.
            settingsRow["SpamCheck"] = GlobalString("@Declude");
            settingsRow["guid"] = "_Declude" + DecludeGuid;
            // The range is shown as 0 to the recommended high weight; for example a high weight of
            // 30 shows "0-30".
            settingsRow["SpamWeightControl"] = "0-" + allSettings.spamCheckDecludeRecommendedWeight_High.ToString();
            // The checked attribute is emitted only when the flag is true; browsers post only
            // checked boxes, which is how the save reads the state back.
            settingsRow["FilteringWeightControl"] = string.Format("<input type=\"checkbox\" name=\"chk_f_{1}\" id=\"chk_f_{1}\" {0}></input>", allSettings.spamCheckDecludeEnabled ? "checked=\"checked\"" : "", DecludeGuid);
            // Incoming blocking is rendered disabled with an N/A label; browsers do not post
            // disabled inputs, so no chk_b_ value for this check comes back on save.
            settingsRow["BlockingWeightControl"] = string.Format("<input type=\"checkbox\" name=\"chk_b_{1}\" id=\"chk_b_{1}\" disabled=\"true\">{0}</input>", GlobalString("@NA"), DecludeGuid);
            settingsRow["OutgoingBlockingControl"] = string.Format("<input type=\"checkbox\" name=\"chk_ob_{1}\" id=\"chk_ob_{1}\" {0}</input>", allSettings.spamCheckDecludeEnabledOut ? "checked=\"checked\"" : "", DecludeGuid);
            // The edit query value is the same literal as DecludeGuid.
            settingsRow["editLink"] = "frmSpamLists.aspx?edit=aba7efea049046c7a11edf3ab67ca017&ret=spamadmin";
            settingsRow["deleteLink"] = "";
            settings.Rows.Add(settingsRow);

            // Declude appears only in the outgoing-blocking summary, and only when its outgoing
            // flag is set.
            if (allSettings.spamCheckDecludeEnabledOut)
            {
                blockingOutSummary.AppendFormat("<tr><td class=\"SettingsLabelInd\">{0}</td><td class=\"SettingsSetting\">0-{1}</td></tr>", GlobalString("@Declude"), allSettings.spamCheckDecludeRecommendedWeight_High.ToString());
                blockingOutCount++;
            }

            //SPAM ASSASSIN CHECK
            if (!QualeLio.HelperClasses.Licensing.Licensing.IsLiteVersion)
            {
                // This row exists only when the licence is not the lite version. Under lite, its
                // checkboxes never render, so a save stores both SpamAssassin flags as false.
                settingsRow = settings.NewRow();
                settingsRow["guid"] = "_SpamAssassin" + SpamAssassinGuid;
                settingsRow["SpamCheck"] = GlobalString("@SpamAssassin");
                settingsRow["SpamWeightControl"] = "0-" + allSettings.spamCheckSpamAssassinRecommendedWeight_High.ToString();
                settingsRow["FilteringWeightControl"] = string.Format("<input type=\"checkbox\" name=\"chk_f_{1}\" id=\"chk_f_{1}\" {0}></input>", allSettings.spamCheckSpamAssassinEnabled ? "checked=\"checked\"" : "", SpamAssassinGuid);
                settingsRow["BlockingWeightControl"] = string.Format("<input type=\"checkbox\" name=\"chk_b_{1}\" id=\"chk_b_{1}\" disabled=\"true\">{0}</input>", GlobalString("@NA"), SpamAssassinGuid);
                settingsRow["OutgoingBlockingControl"] = string.Format("<input type=\"checkbox\" name=\"chk_ob_{1}\" id=\"chk_ob_{1}\" {0}</input>", allSettings.spamCheckSpamAssassinEnabledOut ? "checked=\"checked\"" : "", SpamAssassinGuid);
                settingsRow["editLink"] = "frmSpamLists.aspx?edit=ba9883267d0bcdfaa087f008a020398a&ret=spamadmin";
                settingsRow["deleteLink"] = "";
                settings.Rows.Add(settingsRow);

                if (allSettings.spamCheckSpamAssassinEnabledOut)
                {
                    blockingOutSummary.AppendFormat("<tr><td class=\"SettingsLabelInd\">{0}</td><td class=\"SettingsSetting\">{1}</td></tr>", GlobalString("@SpamAssassin"), "0-" + allSettings.spamCheckSpamAssassinRecommendedWeight_High.ToString());
                    blockingOutCount++;
                }

                if (allSettings.spamCheckSpamAssassinEnabled)
                {
                    filteringSummary.AppendFormat("<tr><td class=\"SettingsLabelInd\">{0}</td><td class=\"SettingsSetting\">{1}</td></tr>", GlobalString("@SpamAssassin"), "0-" + allSettings.spamCheckSpamAssassinRecommendedWeight_High.ToString());
                    filteringCount++;
                }
            }

            //CUSTOM HEADER CHECK
            int max = 0;
            int min = 0;
            // The bounds start at 0, so the range always includes 0; for example, rule weights 5,
            // 12 and -3 give min -3 and max 12, displayed as "-3-12".
            foreach (CustomHeaderRule rule in this.GlobalSpamSettings.customHeadersRules)
            {
                if (rule.Weight > max)
                    max = rule.Weight;
                if (rule.Weight < min)
                    min = rule.Weight;
            }

            settingsRow = settings.NewRow();
            settingsRow["guid"] = "_CustomHeaders" + CustomGuid;
            settingsRow["SpamCheck"] = GlobalString("@CustomHeaders");
            // An empty rule list leaves both bounds at 0 and shows "0-0".
            settingsRow["SpamWeightControl"] = min.ToString() + "-" + max.ToString();
            settingsRow["FilteringWeightControl"] = string.Format("<input type=\"checkbox\" name=\"chk_f_{1}\" id=\"chk_f_{1}\" {0}></input>", allSettings.spamCheckCustomHeaders ? "checked=\"checked\"" : "", CustomGuid);
            settingsRow["BlockingWeightControl"] = string.Format("<input type=\"checkbox\" name=\"chk_b_{1}\" id=\"chk_b_{1}\" disabled=\"true\">{0}</input>", GlobalString("@NA"), CustomGuid);
            settingsRow["OutgoingBlockingControl"] = string.Format("<input type=\"checkbox\" name=\"chk_ob_{1}\" id=\"chk_ob_{1}\" {0}</input>", allSettings.spamCheckOutCustomHeaders ? "checked=\"checked\"" : "", CustomGuid);
            settingsRow["editLink"] = "frmSpamLists.aspx?edit=f04bac30e3e5ffacb3405bcaa14ca440&ret=spamadmin";
            settingsRow["deleteLink"] = "";
            settings.Rows.Add(settingsRow);

            if (allSettings.spamCheckOutCustomHeaders)
            {
                // The summary passes 0 as {2} and max as {1}, so with the example above it shows
                // "0-12".
                blockingOutSummary.AppendFormat("<tr><td class=\"SettingsLabelInd\">{0}</td><td class=\"SettingsSetting\">{2}-{1}</td></tr>", GlobalString("@CustomHeaders"), max, 0);
                blockingOutCount++;
            }

            if (allSettings.spamCheckCustomHeaders)
            {
                filteringSummary.AppendFormat("<tr><td class=\"SettingsLabelInd\">{0}</td><td class=\"SettingsSetting\">{2}-{1}</td></tr>", GlobalString("@CustomHeaders"), max, 0);
                filteringCount++;
            }

            //Bayesian Filtering
            settingsRow = settings.NewRow();
            settingsRow["guid"] = "_BayesianFiltering" + BayesianGuid;
            settingsRow["SpamCheck"] = GlobalString("@BayesianFiltering");
            // Bayesian filtering has a single weight rather than a range.
            settingsRow["SpamWeightControl"] = allSettings.spamCheckBayesianFilteringWeight.ToString();
            settingsRow["FilteringWeightControl"] = string.Format("<input type=\"checkbox\" name=\"chk_f_{1}\" id=\"chk_f_{1}\" {0}></input>", allSettings.spamCheckBayesianFilteringEnabled ? "checked=\"checked\"" : "", BayesianGuid);
            settingsRow["BlockingWeightControl"] = string.Format("<input type=\"checkbox\" name=\"chk_b_{1}\" id=\"chk_b_{1}\" disabled=\"true\">{0}</input>", GlobalString("@NA"), BayesianGuid);
            settingsRow["OutgoingBlockingControl"] = string.Format("<input type=\"checkbox\" name=\"chk_ob_{1}\" id=\"chk_ob_{1}\" {0}</input>", allSettings.spamCheckOutBayesianFilteringEnabled ? "checked=\"checked\"" : "", BayesianGuid);
            settingsRow["editLink"] = "frmSpamLists.aspx?edit=7f7911be7c7b4d5eb6ff3fcd72f138d2&ret=spamadmin";
            settingsRow["deleteLink"] = "";
            settings.Rows.Add(settingsRow);

            if (allSettings.spamCheckOutBayesianFilteringEnabled)
            {
                blockingOutSummary.AppendFormat("<tr><td class=\"SettingsLabelInd\">{0}</td><td class=\"SettingsSetting\">{1}</td></tr>", GlobalString("@BayesianFiltering"), allSettings.spamCheckBayesianFilteringWeight);
                blockingOutCount++;
            }

            if (allSettings.spamCheckBayesianFilteringEnabled)
            {
                filteringSummary.AppendFormat("<tr><td class=\"SettingsLabelInd\">{0}</td><td class=\"SettingsSetting\">{1}</td></tr>", GlobalString("@BayesianFiltering"), allSettings.spamCheckBayesianFilteringWeight);
                filteringCount++;
            }

            //DomainKeys
            settingsRow = settings.NewRow();
            settingsRow["guid"] = "_DomainKeys" + DKGuid;
            settingsRow["SpamCheck"] = GlobalString("@DomainKeys");
            // The range is wtPass then wtFail; for example a pass weight of -5 and a fail weight
            // of 10 show "-5-10".
            settingsRow["SpamWeightControl"] = string.Format("{0}-{1}", allSettings.dkSettings.wtPass, allSettings.dkSettings.wtFail);
            settingsRow["FilteringWeightControl"] = string.Format("<input type=\"checkbox\" name=\"chk_f_{1}\" id=\"chk_f_{1}\" {0}></input>", allSettings.dkSettings.enabled ? "checked=\"checked\"" : "", DKGuid);
            settingsRow["BlockingWeightControl"] = string.Format("<input type=\"checkbox\" name=\"chk_b_{1}\" id=\"chk_b_{1}\" disabled=\"true\">{0}</input>", GlobalString("@NA"), DKGuid);
            settingsRow["OutgoingBlockingControl"] = string.Format("<input type=\"checkbox\" name=\"chk_ob_{0}\" id=\"chk_ob_{0}\" disabled=\"true\">{0}</input>", GlobalString("@NA"), DKGuid);
            settingsRow["editLink"] = "frmSpamLists.aspx?edit=e5971a4af4f64a4cab5fb7f342c9291a&ret=spamadmin";
            settingsRow["deleteLink"] = "";
            settings.Rows.Add(settingsRow);

            if (allSettings.dkSettings.enabled)
            {
                // The format uses only {1}, so this summary line shows wtFail alone.
                filteringSummary.AppendFormat("<tr><td class=\"SettingsLabelInd\">{0}</td><td class=\"SettingsSetting\">{1}</td></tr>", GlobalString("@DomainKeys"), allSettings.dkSettings.wtFail, allSettings.dkSettings.wtPass);
                filteringCount++;
            }

            //SPF Lookups
            settingsRow = settings.NewRow();
            settingsRow["guid"] = "_SpfFiltering" + SpfGuid;
            settingsRow["SpamCheck"] = GlobalString("@SPF");
            // Same pass-then-fail layout as DomainKeys.
            settingsRow["SpamWeightControl"] = string.Format("{0}-{1}", allSettings.spfSettings.wtPass, allSettings.spfSettings.wtFail);
            settingsRow["FilteringWeightControl"] = string.Format("<input type=\"checkbox\" name=\"chk_f_{1}\" id=\"chk_f_{1}\" {0}></input>", allSettings.spfSettings.enabled ? "checked=\"checked\"" : "", SpfGuid);
            // Unlike the checks above, SPF has a live incoming-blocking checkbox, read back as
            // chk_b_ plus SpfGuid.
            settingsRow["BlockingWeightControl"] = string.Format("<input type=\"checkbox\" name=\"chk_b_{1}\" id=\"chk_b_{1}\" {0}></input>", allSettings.spfSettings.smtpEnabled ? "checked=\"checked\"" : "", SpfGuid);
            settingsRow["OutgoingBlockingControl"] = string.Format("<input type=\"checkbox\" name=\"chk_ob_{1}\" id=\"chk_ob_{1}\" {0}></input>", allSettings.spfSettings.smtpOutEnabled ? "checked=\"checked\"" : "", SpfGuid);
            settingsRow["editLink"] = "frmSpamLists.aspx?edit=a2caa1ea4fca4f318445f76ea6ab9a73&ret=spamadmin";
            settingsRow["deleteLink"] = "";
            settings.Rows.Add(settingsRow);

            if (allSettings.spfSettings.smtpOutEnabled)
            {
                // The {2}-{1} slots print wtPass-wtFail; for example a pass weight of -2 and a
                // fail weight of 8 show "-2-8".
                blockingOutSummary.AppendFormat("<tr><td class=\"SettingsLabelInd\">{0}</td><td class=\"SettingsSetting\">{2}-{1}</td></tr>", GlobalString("@SPF"), allSettings.spfSettings.wtFail, allSettings.spfSettings.wtPass);
                blockingOutCount++;
            }

            if (allSettings.spfSettings.enabled)
            {
                filteringSummary.AppendFormat("<tr><td class=\"SettingsLabelInd\">{0}</td><td class=\"SettingsSetting\">{2}-{1}</td></tr>", GlobalString("@SPF"), allSettings.spfSettings.wtFail, allSettings.spfSettings.wtPass);
                filteringCount++;
            }

            if (allSettings.spfSettings.smtpEnabled)
            {
                blockingInSummary.AppendFormat("<tr><td class=\"SettingsLabelInd\">{0}</td><td class=\"SettingsSetting\">{2}-{1}</td></tr>", GlobalString("@SPF"), allSettings.spfSettings.wtFail, allSettings.spfSettings.wtPass);
                blockingInCount++;
            }

            //Reverse DNS Lookup
            settingsRow = settings.NewRow();
            // Reverse DNS has a single weight but live checkboxes in all three columns.
            settingsRow["guid"] = "_ReverseDNS" + ReverseDNSGuid;
            settingsRow["SpamCheck"] = GlobalString("@ReverseDNS");
            settingsRow["SpamWeightControl"] = allSettings.spamCheckReverseDnsWeight.ToString();
            settingsRow["FilteringWeightControl"] = string.Format("<input type=\"checkbox\" name=\"chk_f_{1}\" id=\"chk_f_{1}\" {0}></input>", allSettings.spamCheckReverseDnsEnabled ? "checked=\"checked\"" : "", ReverseDNSGuid);
            settingsRow["BlockingWeightControl"] = string.Format("<input type=\"checkbox\" name=\"chk_b_{1}\" id=\"chk_b_{1}\" {0}></input>", allSettings.spamCheckReverseDnsSmtpEnabled ? "checked=\"checked\"" : "", ReverseDNSGuid);
            settingsRow["OutgoingBlockingControl"] = string.Format("<input type=\"checkbox\" name=\"chk_ob_{1}\" id=\"chk_ob_{1}\" {0}></input>", allSettings.spamCheckReverseDnsOutgoingSmtpEnabled ? "checked=\"checked\"" : "", ReverseDNSGuid);
            settingsRow["editLink"] = "frmSpamLists.aspx?edit=d4e28c6ac6e44bdd9b95362f7a206eaf&ret=spamadmin";
            settingsRow["deleteLink"] = "";
            settings.Rows.Add(settingsRow);

            if (allSettings.spamCheckReverseDnsEnabled)
            {
                filteringSummary.AppendFormat("<tr><td class=\"SettingsLabelInd\">{0}</td><td class=\"SettingsSetting\">{1}</td></tr>", GlobalString("@ReverseDNS"), allSettings.spamCheckReverseDnsWeight);
                filteringCount++;
            }

            if (allSettings.spamCheckReverseDnsSmtpEnabled)
            {
                blockingInSummary.AppendFormat("<tr><td class=\"SettingsLabelInd\">{0}</td><td class=\"SettingsSetting\">{1}</td></tr>", GlobalString("@ReverseDNS"), allSettings.spamCheckReverseDnsWeight);
                blockingInCount++;
            }
            if (allSettings.spamCheckReverseDnsOutgoingSmtpEnabled)
            {
                blockingOutSummary.AppendFormat("<tr><td class=\"SettingsLabelInd\">{0}</td><td class=\"SettingsSetting\">{1}</td></tr>", GlobalString("@ReverseDNS"), allSettings.spamCheckReverseDnsWeight);
                blockingOutCount++;
            }

            //RBL Lists
            Array.Sort(SpamRblListData);
            // The loop walks the sorted clone, so grid rows and summary lines follow the sort
            // order without reordering the stored lookups.
            foreach (SpamIp4rLookupData item in SpamRblListData)
            {
                // URL-encoded so names containing spaces or reserved characters survive in the
                // edit and delete query strings.
                string encodedName = HttpUtility.UrlEncode(item.name);
                // The checkbox IDs use the name with spaces removed; for example "My List" gives
                // chk_f_MyList, which SetEnableDisableSettings rebuilds the same way.
                string callbackID = GetRBLID(item.name, item.domainLookup);
                settingsRow = settings.NewRow();
                // The raw, unencoded name is the row key that btnDelete_Click passes to
                // GetSpamIp4rLookup.
                settingsRow["guid"] = item.name;
                settingsRow["SpamCheck"] = string.Format(PageString("SpamListFormat"), item.name, item.domainLookup);
                settingsRow["SpamWeightControl"] = item.weight.ToString();
                settingsRow["FilteringWeightControl"] = string.Format("<input type=\"checkbox\" name=\"chk_f_{1}\" id=\"chk_f_{1}\" {0}></input>", item.enabled ? "checked=\"checked\"" : "", callbackID);
                settingsRow["BlockingWeightControl"] = string.Format("<input type=\"checkbox\" name=\"chk_b_{1}\" id=\"chk_b_{1}\" {0}></input>", item.smtpEnabled ? "checked=\"checked\"" : "", callbackID);
                settingsRow["OutgoingBlockingControl"] = string.Format("<input type=\"checkbox\" name=\"chk_ob_{1}\" id=\"chk_ob_{1}\" {0}></input>", item.smtpEnabledOut ? "checked=\"checked\"" : "", callbackID);
                settingsRow["editLink"] = "frmSpamLists.aspx?edit=" + encodedName + "&ret=spamadmin";
                // Only RBL rows get a delete link; the built-in rows leave it empty.
                settingsRow["deleteLink"] = "frmSpamAdministration.aspx?del=" + encodedName + "&ret=spamadmin";
                settings.Rows.Add(settingsRow);

                if (item.enabled)
                {
                    filteringSummary.AppendFormat("<tr><td class=\"SettingsLabelInd\">{0}</td><td class=\"SettingsSetting\">{1}</td></tr>", item.name, item.weight);
                    filteringCount++;
                }
                if (item.smtpEnabled)
                {
                    blockingInSummary.AppendFormat("<tr><td class=\"SettingsLabelInd\">{0}</td><td class=\"SettingsSetting\">{1}</td></tr>", item.name, item.weight);
                    blockingInCount++;
                }
                if (item.smtpEnabledOut)
                {
                    blockingOutSummary.AppendFormat("<tr><td class=\"SettingsLabelInd\">{0}</td><td class=\"SettingsSetting\">{1}</td></tr>", item.name, item.weight);
                    blockingOutCount++;
                }
            }
            
            // Binding happens after every row is added, so the built-in checks come first,
            // followed by the sorted RBLs.
            HyperGrid1.DataSource = settings;
            HyperGrid1.DataBind();
            
            // The level weights are shown as plain integers; SetGlobalSpamFilterActions parses
            // them back.
            this.WeightLow.Text = allSettings.spamLevelLowWeight.ToString();
            this.WeightMedium.Text = allSettings.spamLevelMedWeight.ToString();
            this.WeightHigh.Text = allSettings.spamLevelHighWeight.ToString();

            //Actions
            this.DropDownListLow.SelectedValue = allSettings.spamLevelLowAction.type.ToString();
            // Visibility is set right after SelectedValue, so the subject row matches the stored
            // action even when this runs from a click handler after Load has already set it.
            this.SubjectTextLowRow.Visible = (DropDownListLow.SelectedValue.ToLowerInvariant() == "prefixsubject");
            // The argument holds the subject prefix text; for other actions it is whatever the
            // stored action carries.
            this.TextBoxLow.Text = allSettings.spamLevelLowAction.argument;
            this.DropdownlistMedium.SelectedValue = allSettings.spamLevelMedAction.type.ToString();
            this.SubjectTextMediumRow.Visible = (DropdownlistMedium.SelectedValue.ToLowerInvariant() == "prefixsubject");
            this.TextBoxMed.Text = allSettings.spamLevelMedAction.argument;
            this.DropdownlistHigh.SelectedValue = allSettings.spamLevelHighAction.type.ToString();
            this.SubjectTextHighRow.Visible = (DropdownlistHigh.SelectedValue.ToLowerInvariant() == "prefixsubject");
            this.TextBoxHigh.Text = allSettings.spamLevelHighAction.argument;

            // An empty summary still gets one full-width row holding a notice instead of an empty
            // table.
            if (filteringCount == 0)
                filteringSummary.AppendFormat("<tr><td class=\"SettingsLabelInd\" colspan=\"2\">{0}</td></tr>", PageString("NoSpamChecksEnabled"));
            if (blockingInCount == 0)
                blockingInSummary.AppendFormat("<tr><td class=\"SettingsLabelInd\" colspan=\"2\">{0}</td></tr>", PageString("NoSmtpSpamChecksEnabled"));
            if (blockingOutCount == 0)
                blockingOutSummary.AppendFormat("<tr><td class=\"SettingsLabelInd\" colspan=\"2\">{0}</td></tr>", PageString("NoOutSmtpSpamChecksEnabled"));

            filteringSummary.Append("</table>");
            blockingInSummary.Append("</table>");
            blockingOutSummary.Append("</table>");

            // The Literals render the built HTML as is.
            this.BlockingOutWeightSummary.Text = blockingOutSummary.ToString();
            this.FilteringWeightSummary.Text = filteringSummary.ToString();
            this.BlockingWeightSummary.Text = blockingInSummary.ToString();
        }
        #endregion

        /// <summary>
        /// Returns RemoteWrapper.IsDecludeInstalled for the current user; SaveTextImageButton_Click
        /// uses it to decide whether newly enabled Declude flags may stay on.
        /// </summary>
        public bool IsDecludeRunning()
        {
            return RemoteWrapper.IsDecludeInstalled(Global.CurrentUser);
        }

        /// <summary>
        /// Copies the restriction levels into fresh mail settings and saves them at once. It then
        /// copies the option flags, level weights and level actions into the cached
        /// GlobalSpamSettings without saving it. Any exception makes it return false.
        /// </summary>
        private bool SetGlobalSpamFilterActions()
        {
            try
            {
                // Held in a local because the GlobalSettings property fetches a new object on
                // every access.
                GlobalMailSettingsData globalSettings = GlobalSettings;

                // A value matching no case leaves the existing restriction level unchanged.
                switch (lstContentFilterBouncingRestrictionOptions.SelectedValue.ToLowerInvariant())
                {
                    case "enabled":
                        globalSettings.cfBounceRestrictionLevel = ContentFilterBounceRestrictionLevel.Enabled;
                        break;
                    case "disabled":
                        globalSettings.cfBounceRestrictionLevel = ContentFilterBounceRestrictionLevel.Disabled;
                        break;
                    case "requirespfpass":
                        globalSettings.cfBounceRestrictionLevel = ContentFilterBounceRestrictionLevel.RequireSpfPass;
                        break;
                    case "requirespfnotfail":
                        globalSettings.cfBounceRestrictionLevel = ContentFilterBounceRestrictionLevel.RequireSpfNotFail;
                        break;
                }

                switch (lstAutoResponseRestrictionOptions.SelectedValue.ToLowerInvariant())
                {
                    case "enabled":
                        globalSettings.arRestrictionLevel = AutoResponseRestrictionLevel.Enabled;
                        break;
                    case "disabled":
                        globalSettings.arRestrictionLevel = AutoResponseRestrictionLevel.Disabled;
                        break;
                    case "requirespfpass":
                        globalSettings.arRestrictionLevel = AutoResponseRestrictionLevel.RequireSpfPass;
                        break;
                    case "requirespfnotfail":
                        globalSettings.arRestrictionLevel = AutoResponseRestrictionLevel.RequireSpfNotFail;
                        break;
                }

                // This save runs before the weight parsing below, so it is already stored if a
                // weight box later fails to parse and the method returns false.
                RemoteWrapper.SetGlobalMailSettings(Global.CurrentUser, globalSettings);

                //Global Settings
                this.GlobalSpamSettings.spamCheckAllowDomainOverride = chkAllowDomainOverride.Checked;
                // These flags change only the cached object; they are stored when
                // SaveTextImageButton_Click saves GlobalSpamSettings.
                this.GlobalSpamSettings.skipIntraDomainSpamCheck = chkSkipIntraDomainSpamCheck.Checked;
                this.GlobalSpamSettings.bounceOutgoingBlocks = chkBounceBlocks.Checked;
                this.GlobalSpamSettings.useProcFolder = chkUseProcFolder.Checked;
                this.GlobalSpamSettings.useProcFolder = chkUseProcFolder.Checked;
                this.GlobalSpamSettings.skipSmtpWhiteListedIPSpamCheck = chkSkipSpamChecksOnWhitelistedSmtpIPs.Checked;

                //Filter Thresholds
                this.GlobalSpamSettings.spamLevelLowWeight = int.Parse(this.WeightLow.Text);
                // int.Parse throws on empty, non-numeric or out-of-range text, which the catch
                // turns into a false result.
                this.GlobalSpamSettings.spamLevelMedWeight = int.Parse(this.WeightMedium.Text);
                this.GlobalSpamSettings.spamLevelHighWeight = int.Parse(this.WeightHigh.Text);

                //Actions
                switch (this.DropDownListLow.SelectedValue.ToLowerInvariant())
                {
                    // Cases are the lower-cased AddItems values; an unmatched value keeps the
                    // existing action.
                    case "none":
                        this.GlobalSpamSettings.spamLevelLowAction = new ContentFilterAction2("None", "");
                        break;
                    case "delete":
                        this.GlobalSpamSettings.spamLevelLowAction = new ContentFilterAction2("Delete", "");
                        break;
                    case "movetofolder":
                        // Move-to-folder always uses the fixed folder name "Junk E-Mail"; the text
                        // box is ignored.
                        this.GlobalSpamSettings.spamLevelLowAction = new ContentFilterAction2("MoveToFolder", "Junk E-Mail");
                        break;
                    case "prefixsubject":
                        // Prefix-subject takes the matching text box as its argument, even if that
                        // text is empty.
                        this.GlobalSpamSettings.spamLevelLowAction = new ContentFilterAction2("PrefixSubject", this.TextBoxLow.Text);
                        break;
                }
                switch (this.DropdownlistMedium.SelectedValue.ToLowerInvariant())
                {
                    case "none":
                        this.GlobalSpamSettings.spamLevelMedAction = new ContentFilterAction2("None", "");
                        break;
                    case "delete":
                        this.GlobalSpamSettings.spamLevelMedAction = new ContentFilterAction2("Delete", "");
                        break;
                    case "movetofolder":
                        this.GlobalSpamSettings.spamLevelMedAction = new ContentFilterAction2("MoveToFolder", "Junk E-Mail");
                        break;
                    case "prefixsubject":
                        this.GlobalSpamSettings.spamLevelMedAction = new ContentFilterAction2("PrefixSubject", this.TextBoxMed.Text);
                        break;
                }
                switch (this.DropdownlistHigh.SelectedValue.ToLowerInvariant())
                {
                    case "none":
                        this.GlobalSpamSettings.spamLevelHighAction = new ContentFilterAction2("None", "");
                        break;
                    case "delete":
                        this.GlobalSpamSettings.spamLevelHighAction = new ContentFilterAction2("Delete", "");
                        break;
                    case "movetofolder":
                        this.GlobalSpamSettings.spamLevelHighAction = new ContentFilterAction2("MoveToFolder", "Junk E-Mail");
                        break;
                    case "prefixsubject":
                        this.GlobalSpamSettings.spamLevelHighAction = new ContentFilterAction2("PrefixSubject", this.TextBoxHigh.Text);
                        break;
                }
            }
            catch
            {
                // The caller treats false as a failed save and skips the later steps.
                return false;
            }

            return true;
        }

        /// <summary>
        /// Removes spaces from the RBL name to form the checkbox ID suffix; LoadSettings and
        /// SetEnableDisableSettings must both build IDs through this method so that they match.
        /// </summary>
        private string GetRBLID(string rblName, string rblUrl)
        {
            return rblName.Replace(" ", "");
        }

        /// <summary>
        /// Reads the raw grid checkboxes from Request.Form, since they are plain HTML rather than
        /// server controls. It sets each built-in and RBL flag on the cached settings, then parses
        /// the two blocking thresholds. Any exception returns false.
        /// </summary>
        private bool SetEnableDisableSettings()
        {
            try
            {
                // A name is present only when its box was checked and enabled, so null means off.
                // Every flag below is therefore reset to false unless its box was posted.
                bool customEnabled = (Request.Form["chk_f_" + CustomGuid] != null);
                bool customOutEnabled = (Request.Form["chk_ob_" + CustomGuid] != null);
                bool spfSmtpEnabled = (Request.Form["chk_b_" + SpfGuid] != null);
                bool spfOutgoingSmtpEnabled = (Request.Form["chk_ob_" + SpfGuid] != null);
                bool spfFilteringEnabled = (Request.Form["chk_f_" + SpfGuid] != null);
                bool decludeEnabled = (Request.Form["chk_f_" + DecludeGuid] != null);
                bool saEnabled = (Request.Form["chk_f_" + SpamAssassinGuid] != null);
                bool bayesianEnabled = (Request.Form["chk_f_" + BayesianGuid] != null);
                bool dkEnabled = (Request.Form["chk_f_" + DKGuid] != null);
                bool reverseSmtpEnabled = (Request.Form["chk_b_" + ReverseDNSGuid] != null);
                bool reverseFilteringEnabled = (Request.Form["chk_f_" + ReverseDNSGuid] != null);
                bool reverseOutgoingSmtpEnabled = (Request.Form["chk_ob_" + ReverseDNSGuid] != null);
                bool decludeOutgoingSmtpEnabled = (Request.Form["chk_ob_" + DecludeGuid] != null);
                bool bayesianOutgoingSmtpEnabled = (Request.Form["chk_ob_" + BayesianGuid] != null);
                bool saOutgoingSmtpEnabled = (Request.Form["chk_ob_" + SpamAssassinGuid] != null);

                // All flags are written to the cached object only; nothing is saved here.
                this.GlobalSpamSettings.spamCheckCustomHeaders = customEnabled;
                this.GlobalSpamSettings.spamCheckOutCustomHeaders = customOutEnabled;
                this.GlobalSpamSettings.spamCheckReverseDnsEnabled = reverseFilteringEnabled;
                this.GlobalSpamSettings.spamCheckReverseDnsSmtpEnabled = reverseSmtpEnabled;
                this.GlobalSpamSettings.spamCheckReverseDnsOutgoingSmtpEnabled = reverseOutgoingSmtpEnabled;
                this.GlobalSpamSettings.dkSettings.enabled = dkEnabled;
                this.GlobalSpamSettings.spfSettings.enabled = spfFilteringEnabled;
                this.GlobalSpamSettings.spfSettings.smtpEnabled = spfSmtpEnabled;
                this.GlobalSpamSettings.spfSettings.smtpOutEnabled = spfOutgoingSmtpEnabled;
                this.GlobalSpamSettings.spamCheckDecludeEnabled = decludeEnabled;
                this.GlobalSpamSettings.spamCheckDecludeEnabledOut = decludeOutgoingSmtpEnabled;
                this.GlobalSpamSettings.spamCheckSpamAssassinEnabled = saEnabled;
                this.GlobalSpamSettings.spamCheckSpamAssassinEnabledOut = saOutgoingSmtpEnabled;
                this.GlobalSpamSettings.spamCheckBayesianFilteringEnabled = bayesianEnabled;
                this.GlobalSpamSettings.spamCheckOutBayesianFilteringEnabled = bayesianOutgoingSmtpEnabled;

                //RBL Lists
                bool incomingEnabled, filteringEnabled, outgoingEnabled;
                // The items are the shared objects from GlobalSpamSettings.ip4rLookups, so setting
                // their flags here changes what SaveTextImageButton_Click saves.
                foreach(SpamIp4rLookupData item in SpamRblListData)
                {
                    string callbackID = GetRBLID(item.name, item.domainLookup);
                    incomingEnabled = (Request.Form["chk_b_" + callbackID] != null);
                    filteringEnabled = (Request.Form["chk_f_" + callbackID] != null);
                    outgoingEnabled = (Request.Form["chk_ob_" + callbackID] != null);

                    // The prefixes match LoadSettings: chk_ob_ for outgoing, chk_f_ for filtering
                    // and chk_b_ for incoming blocking.
                    item.smtpEnabledOut = outgoingEnabled;
                    item.enabled = filteringEnabled;
                    item.smtpEnabled = incomingEnabled;
                }

                this.GlobalSpamSettings.spamOutgoingBlockingEnabled = chkEnableOutgoingSMTPSpamBlocking.Checked;
                // Trimmed before parsing; empty or non-numeric text throws and turns into a false
                // result.
                this.GlobalSpamSettings.spamOutgoingBlockThreshold = int.Parse(this.OutgoingWeightThresholdBox.Text.Trim());
                this.GlobalSpamSettings.spamSmtpBlockingEnabled = chkEnableSMTPSpamBlocking.Checked;
                this.GlobalSpamSettings.spamSmtpBlockThreshold = int.Parse(this.WeightThresholdBox.Text.Trim());
            }
            catch
            {
                // The cached object may already hold some of the new flags when this returns
                // false, but the save handler does not store it in that case.
                return false;
            }

            return true;
        }

        /// <summary>
        /// Fetched once per request on first use; only the Declude spool check in
        /// SaveTextImageButton_Click reads it.
        /// </summary>
        private GlobalMailSettingsData GlobalMailSettings
        {
            get
            {
                if(globalMailSettings == null)
                    globalMailSettings = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);

                return globalMailSettings;
            }
        }
        #region Info and Error message functions
        /// <summary>
        /// Applies the posted form in order: filter actions, then checkbox flags, then the
        /// catch-all flag, the Declude checks and a single spam-settings save, then a reload. A
        /// failure at any stage shows the generic failure message.
        /// </summary>
        protected void SaveTextImageButton_Click(object sender, System.EventArgs e)
        {
            // Captured before the helpers overwrite the cached flags, so it holds the stored
            // Declude filtering state from before this save.
            bool decludeTurnedOn = GlobalSpamSettings.spamCheckDecludeEnabled;
            bool failedToDisableDecludeOut = false;
            // Each later stage runs only if the earlier ones succeeded.
            bool success = SetGlobalSpamFilterActions();
            
            if (success)
                success = SetEnableDisableSettings();

            if (success)
            {
                try
                {
                    // A fresh fetch, taken after SetGlobalSpamFilterActions has already saved the
                    // restriction levels, so that save is not overwritten.
                    GlobalMailSettingsData gms = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);
                    gms.allowSystemResponsesToCatchallMessages = chkEnableAutomaticCatchallResponses.Checked;
                    RemoteWrapper.SetGlobalMailSettings(Global.CurrentUser, gms);

                    // The Declude checks run only when filtering was previously off; if it was
                    // already on, the posted flags are saved without checking the installation.
                    if (decludeTurnedOn == false)
                    {
                        if (GlobalSpamSettings.spamCheckDecludeEnabled || GlobalSpamSettings.spamCheckDecludeEnabledOut)
                        {
                            // If Declude is not installed, both Declude flags are turned back off
                            // before saving, and the result message reports it.
                            if (IsDecludeRunning() == false)
                            {
                                GlobalSpamSettings.spamCheckDecludeEnabled = false;
                                GlobalSpamSettings.spamCheckDecludeEnabledOut = false;
                                failedToDisableDecludeOut = true;
                            }
                            else
                            {
                                //Check if declude is running with post-process...
                                if (GlobalMailSettings.spoolExecutableCmdLine.ToLowerInvariant().IndexOf("declude") != -1)
                                {
                                    // When the spool command line mentions "declude" in any case,
                                    // spool execution is switched off and the command line
                                    // cleared. The cached GlobalMailSettings is first read here,
                                    // after the catch-all save above, so that save is kept.
                                    GlobalMailSettings.runExecutableOnSpoolMessages = false;
                                    GlobalMailSettings.spoolExecutableCmdLine = "";
                                    RemoteWrapper.SetGlobalMailSettings(Global.CurrentUser, GlobalMailSettings);
                                }
                            }
                        }
                    }

                    // The single save of everything the helpers changed, including the RBL flags
                    // set through the shared items.
                    RemoteWrapper.SetGlobalSpamSettings(Global.CurrentUser, GlobalSpamSettings);

                    // A Declude revert is reported through ResultSuccess with its own page string,
                    // in place of the usual saved message.
                    if (failedToDisableDecludeOut)
                        this.ResultSuccess = PageString("DecludeEnableFailed");
                    else
                        ResultSuccess = GlobalString("@SettingsSaved");

                    // Reloads from the server so the grid, summaries and controls show what was
                    // actually stored.
                    LoadSettings();
                }
                catch
                {
                    // Any remote or parsing error lands here, leaving success false so the failure
                    // message below is set.
                    success = false;
                }
            }

            // Set whenever any stage failed.
            if (success == false)
                ResultFailure = GlobalString("@FailedToSaveSettings");
        }

        protected void AddRBLListButton_Click(object sender, System.EventArgs e)
        {
            // Opens the RBL editor in add mode; ret=spamadmin is passed along with it.
            Response.Redirect("frmSpamLists.aspx?add=true&ret=spamadmin");
        }

        protected void AddSpamAssassinButton_Click(object sender, System.EventArgs e)
        {
            // Opens the list editor in SpamAssassin-server add mode, passing ret=spamadmin in the
            // same way.
            Response.Redirect("frmSpamLists.aspx?addSAS=true&ret=spamadmin");
        }
        #endregion
    }
}
