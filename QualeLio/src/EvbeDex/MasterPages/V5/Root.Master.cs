/*
 * Root master page for the V5 application shell: a splitter with a panel bar sidebar on the left
 * and a pane frame on the right that shows the current content page, plus header actions and help,
 * logout and confirm windows. On a full load it restores the navigation section from query string,
 * session or cookie, picks the content URL, sets up the header actions and the client functions
 * for the windows, and on a first GET may pop up due alerts. AJAX callbacks skip most of that
 * work. The section and URL chosen during load, or sent by ajaxMan_AjaxRequest, are kept in
 * Session and in currentPage, and CreateSidebar reads them in PreRender to rebuild the panel bar.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using QualeLio;
using QualeLio.HelperClasses;
using EvbeDex.Common;
using EvbeDex.Events;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.Web;
using Telerik.WebControls;
using EvbeDex.Web.Controls;
using EvbeDex.Web.HttpHandlers;

namespace EvbeDex.MasterPages.V5
{
    using Licensing = QualeLio.HelperClasses.Licensing;
    /// <summary>
    /// Master page root for V5 apps
    /// </summary>
    public partial class Root : CustomMasterPage
    {
        /// <summary>
        /// Content URL shown in PaneFrame, set by SetupRedirection on full loads or by
        /// ajaxMan_AjaxRequest on callbacks; CreateSidebar passes it to every panel template, so it
        /// must be set before PreRender.
        /// </summary>
        private string currentPage = "";
        public Control MailFoldersControl;
        /// <summary>
        /// These paths are app-relative; the instance properties and SetupRedirection prefix them
        /// with WebPath.VirtualAppPath before use.
        /// </summary>
        public static string DefaultAdminPage = "SystemAdmin/frmDomains.aspx";
        public static string DefaultLogoutPage = "Logout.aspx";
        public static string DefaultPage = "Default.aspx";
        /// <summary>
        /// CreateRadWindowFuncs fills both placeholders with JavaScript fragments rather than
        /// values, so the help URL is completed in the browser.
        /// </summary>
        public static string DefaultHelpPage = "UserControls/Popups/frmHelp.aspx?url={0}&extraInfo={1}";
        public static string ConfirmPagePath = "UserControls/Popups/frmDeleteConfirm.aspx";

        /// <summary>
        /// The page users should be brought to after login
        /// </summary>
        public static string DefaultEntryPage
        {
            // Welcome page only while the wizard has made no progress and the welcome was never
            // seen; for example progress 0 and seenWelcome false gives frmWelcome, while progress
            // 1 skips it even if unseen. Otherwise a startupPage of exactly "today" gives
            // frmToday, and anything else gives frmMessages.
            get
            {
                var settings = UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
                if (settings.welcomeWizardProgress <= 0 && !settings.seenWelcome)
                    return @"Main/frmWelcome.aspx";
                if (settings.startupPage == "today")
                    return @"Main/frmToday.aspx";
                return @"Main/frmMessages.aspx";
            }
        }

        /// <summary>
        /// Virtually accessable delete confirm aspx
        /// </summary>
        public string DeleteConfirmAspx
        {
            get { return WebPath.VirtualAppPath + ConfirmPagePath; }
        }

        /// <summary>
        /// Virtually accessable logout aspx
        /// </summary>
        public string LogoutAspx
        {
            get { return WebPath.VirtualAppPath + DefaultLogoutPage; }
        }

        /// <summary>
        /// Virtually accessable default aspx
        /// </summary>
        public string DefaultAspx
        {
            get { return WebPath.VirtualAppPath + DefaultPage; }
        }

        /// <summary>
        /// Gets a configuration setting for if panels should be synced or not
        /// </summary>
        public string SyncPanels
        {
            // Returns the constant "false" and reads no setting.
            get { return "false"; }
        }

        #region " Web Form Designer Generated Code "
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
        }
        #endregion

        private void ShowAlertsPopup()
        {
            // The URL is put in with Replace rather than string.Format because the script's own
            // braces around the function body would be read as format items.
            string script = "var AlertsPopupOnLoad = true; \r\n" + 
                "function DoAlertsPopup() { GenericPopup('{0}', 'AlertsPopup', 'width=600,height=400,resizable=no,scrollbars=no,status=no,toolbar=no'); }"
                    .Replace("{0}", WebPath.VirtualAppPath + "Main/Alerts/frmAlertPopup.aspx?auto=true");
            // The key "popupAlerts" means a second registration for the same type on one request
            // is ignored.
            ScriptManager.RegisterStartupScript(Page, this.GetType(), "popupAlerts", script, true);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            ajaxMan.EnablePageHeadUpdate = false;

            // Runs in PreRender, after load and after postback events such as ajaxMan_AjaxRequest,
            // so the section and currentPage those set are already in place.
            CreateSidebar();

            // Sent with every response; the client function is only called if the page defines it.
            ajaxMan.ResponseScripts.Add("if (self.ClearTreeToggle) ClearTreeToggle();");
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // On AJAX callbacks the page's control tree is replaced by the panel bar alone, and
            // this master writes nothing itself; full requests register the shared CSS first and
            // then render normally.
            if (ajaxMan.IsAjaxRequest)
            {
                Page.Controls.Clear();
                Page.Controls.Add(PB);
            }
            else
            {
                CommonCssHandler.RegisterCommonCssFile(this, "SM5;SV5;Telerik");
                base.Render(writer);
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // The lite upgrade panel is built only for a system admin session on a lite licence
            // that is not impersonating a user.
            if (Global.CurrentAdmin != null && Licensing.Licensing.IsLiteVersion && Request.QueryString["Impersonating"].IsNullOrEmpty())
            {
                CreateLitePanel();
            }
            
            // The tree toggle cookie and the RadControl skins are handled for every request, AJAX
            // callbacks included; everything after the AJAX check runs only on full loads.
            CookieParser.ParseTreeToggle(Request, Session);
            SetupCSS();

            if (ajaxMan.IsAjaxRequest)
                return;

            // Restores the left pane's stored state from the cookie values kept under "RootLP".
            RadHelper.ReadCookiedValues(LP, "RootLP", Request);
            SetupSection();
            SetupActions();
            CreateRadWindowFuncs();
            // SetupRedirection sets currentPage and the frame URL; it must run on full loads
            // before CreateSidebar uses currentPage in PreRender.
            SetupRedirection();

            // The loading image path is built from the page's current theme, and its text comes
            // from the "@Loading" resource.
            LoadingLiteral.Text = @"<img src=""" + WebPath.VirtualAppPath + @"App_Themes/" + Page.Theme + @"/Images/Misc/loadingindicator.gif"" /> <span class=""TopBarLoadingText"">" + GlobalString("@Loading") + "</span>";

            // Reminders are checked only on the first GET, not on postbacks.
            if (!this.IsPostBack)
                PopupReminders();
        }

        private void CreateLitePanel()
        {
            // The left pane is widened to make room for the stacked lite panes below the tree.
            LP.MinWidth = 165;
            LP.Width = new Unit(235, UnitType.Pixel);

            RadSplitter liteSplitter = new RadSplitter();
            liteSplitter.VisibleDuringInit = false;
            liteSplitter.ID = "liteSplitter";
            liteSplitter.Height = new Unit("100%");
            liteSplitter.Width = new Unit("100%");
            // Horizontal orientation stacks the three panes top to bottom: the tree, a 26px
            // upgrade header and a 260px body.
            liteSplitter.Orientation = RadSplitterOrientation.Horizontal;
            liteSplitter.ResizeWithParentPane = true;
            liteSplitter.ResizeWithBrowserWindow = false;
            liteSplitter.ResizeMode = RadSplitterResizeMode.AdjacentPane;
            liteSplitter.BorderSize = 0;

            RadPane treePane = new RadPane();
            treePane.ID = "treePane";
            treePane.Width = new Unit("100%");

            RadPane liteHeader = new RadPane();
            liteHeader.ID = "liteHeader";
            liteHeader.Width = new Unit("100%");
            liteHeader.Height = new Unit("26px");
            liteHeader.CssClass = "LitePanel";

            Literal lit = new Literal();
            StringBuilder html = new StringBuilder();
            html.AppendLine("<div class=\"LitePanelHeader\">");
            html.AppendLine("<a target=\"_blank\" href=\"" + Global.Content_LiteUpgradeUrl + "\"><div class=\"LitePanelUpgradeButton\"></div></a>");
            html.AppendLine("<div class=\"LitePanelHeaderText\">" + GlobalString("@UpgradeFromLite") + "</div>");
            html.AppendLine("</div>");
            lit.Text = html.ToString();
            liteHeader.Controls.Add(lit);            

            RadPane litePane = new RadPane();
            litePane.ID = "litePane";
            litePane.Width = new Unit("100%");
            litePane.Height = new Unit("260px");
            litePane.CssClass = "LitePanel";

            Literal litBody = new Literal();
            html = new StringBuilder();
            // This empty div, with id LitePanelBody, is filled later by the script that
            // CreateSidebar adds to the AJAX response.
            html.AppendLine("<div class=\"LitePanelBody\" id=\"LitePanelBody\">");
            html.AppendLine("</div>");
            litBody.Text = html.ToString();
            litePane.Controls.Add(litBody);

            liteSplitter.Items.Add(treePane);
            liteSplitter.Items.Add(liteHeader);
            liteSplitter.Items.Add(litePane);

            LP.Controls.Add(liteSplitter);
            // The panel bar is moved out of the left pane into the top pane of the new splitter,
            // so the tree sits above the lite panes.
            LP.Controls.Remove(PB);
            treePane.Controls.Add(PB);
        }

        private void PopupReminders()
        {
            try
            {
                
                // The user's autoPopupReminders setting decides, once the count is known, whether
                // the popup opens.
                var settings = UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
                var autoPopup = settings.autoPopupReminders;
                
                int totalAlerts = 0;
                
                //System-level reminders
                if (Global.CurrentAdmin != null)
                {
                    // System admins work on the stored system alert list: warnings are added to
                    // it, it is saved back, and its due items are counted.
                    var alerts = RemoteWrapper.GetSystemPopupAlerts(Global.CurrentUser);
                    
                    LicenseData license = RemoteServers.GetLicenseInfo();

                    // The file permissions warning is added when no saved alert already holds it,
                    // and then saved with the other system alerts below.
                    string permSubject = ResourceManager.GetGlobalResourceString("@FilePermissionsWarning");
                    if (FolderPermissions.CheckFolderPermissions() == false && !alerts.Exists(a => a.Subject == permSubject))
                        alerts.Add(new PopupAlertItem(permSubject, ResourceManager.GetGlobalResourceString("@FilePermissionsWarning2"), DateTime.UtcNow));
                        
                    if (license.isBeta)
                    {
                        string subject = ResourceManager.GetGlobalResourceString("@BETAVersion");
                        // TotalDays below 7 covers the last week before expiry and any date
                        // already past; for example an expiry 3 days away gives 3, which adds the
                        // warning once.
                        if (license.betaExpiration.Subtract(DateTime.Today).TotalDays < 7)
                        {
                            bool add = true;
                            foreach (PopupAlertItem itm in alerts)
                            {
                                if (itm.Subject == subject)
                                {
                                    add = false;
                                    break;
                                }
                            }

                            if (add)
                                alerts.Add(new PopupAlertItem(subject, String.Format(ResourceManager.GetGlobalResourceString("@BetaExpireWarning"), license.betaExpiration.ToShortDateString()), DateTime.UtcNow));
                        }
                    }

                    // Saving the list keeps the added warnings, so later loads find them by
                    // subject and do not add them again.
                    RemoteWrapper.SetSystemPopupAlerts(Global.CurrentUser, alerts);
                    totalAlerts = GetPopupCount(alerts);
                }
                else
                {
                    if (Global.CurrentUser.securityFlags.IsDomainAdmin)
                    {
                        totalAlerts = GetPopupCount(RemoteWrapper.GetDomainsPopupAlerts(Global.CurrentUser, Global.CurrentUser.domain));
                    }

                    totalAlerts = GetPopupCount(RemoteWrapper.GetUsersPopupAlerts(Global.CurrentUser, Global.CurrentUser.EmailAddress)); 
                }

                // The popup opens only when at least one alert is due and the user has turned on
                // automatic popups.
                if (totalAlerts > 0)
                {
                    if (autoPopup == true)
                        ShowAlertsPopup();
                }
            }
            catch { }
        }

        /// <summary>
        /// Counts the number of popup remiders that are due
        /// </summary>
        /// <returns>The number of due popup reminders</returns>
        public int GetPopupCount(List<PopupAlertItem> alerts)
        {
            // Counts alerts whose snooze time is strictly before the current UTC time; an empty
            // list gives 0. For example, snoozes of one hour ago and one hour ahead give 1.
            int count = 0;        
            foreach (PopupAlertItem alert in alerts)
            {
                if (alert.SnoozeTimeUTC < DateTime.UtcNow)
                    count++;
            }

            return count;
        }

        /// <summary>
        /// Sets up all the CSS that uses RadControls on the main page
        /// </summary>
        protected void SetupCSS()
        {
            RadHelper.Setup(PB, this);
            RadHelper.Setup(Split2, this.Page as CustomPage);
            RadHelper.Setup(RadWindowManager1, Page);
        }

        /// <summary>
        /// Reads anything cookied or in request to see what the current section is
        /// </summary>
        protected void SetupSection()
        {
            string section = Request.QueryString["section"];

            // A fresh GET that is not a return from a popup (no rtnClientID) resets the session
            // section and takes it from the query string if one is given.
            if (this.IsPostBack == false && Request.QueryString["rtnClientID"] == null)
            {                
                Session["NavigationSessionCurrent"] = null;
                if (section != null)
                    NavigationSection.SetCurrentSection(Session, section);
            }
            else if (Session["NavigationSessionCurrent"] == null)
            {                
                // On postbacks with no section in session, the cookie is used only when its value
                // starts with the user type, compared ignoring case; for example type "admin"
                // accepts a value beginning with "admin".
                section = CookieParser.GetCookieHashValue(Request, "TopBarSection");
                if (string.IsNullOrEmpty(section) == false && section.ToLowerInvariant().StartsWith(NavigationSection.GetUserType().ToLowerInvariant()))
                    NavigationSection.SetCurrentSection(Session, section);
            }
        }

        /// <summary>
        /// Performs any redirection that is needed
        /// </summary>
        protected void SetupRedirection()
        {
            // The session redirect URL is read once and cleared, so it applies to a single load
            // only.
            string url = (Session["RedirectURL"] as string);
            Session["RedirectURL"] = null;
            // A URL containing "&ispopup=true" in any letter case sends the whole browser response
            // there instead of loading it in the frame.
            if (url != null && url.ToLowerInvariant().Contains("&ispopup=true"))
            {
                Response.Redirect(url);
                return;
            }

            // When impersonating a user, the stored URL is taken as app-relative and prefixed;
            // with none stored, the frame opens the user's settings page and the header switches
            // to user navigation.
            if (!string.IsNullOrEmpty(Request.QueryString["Impersonating"]))
            {
                if (Global.CurrentUser != null)
                {
                    if (url == null)
                        url = WebPath.VirtualAppPath + "Main/frmMySettings.aspx";
                    else
                        url = WebPath.VirtualAppPath + url;

                    HeaderNav.Type = "User";
                }
            }

            // With no URL, or one ending in default.aspx in any letter case, the start page
            // follows the user type: "admin" goes to the domains page, and every other type goes
            // to DefaultEntryPage.
            if (url == null || url.EndsWith("default.aspx", true, System.Globalization.CultureInfo.InvariantCulture))
            {
                switch ((NavigationSection.GetUserType().ToLowerInvariant()))
                {
                    case "admin":
                        url = WebPath.VirtualAppPath + DefaultAdminPage;
                        break;
                    case "user":
                    default:
                        url = WebPath.VirtualAppPath + DefaultEntryPage;
                        break;
                }
            }

            // The frame URL and currentPage get the same value; CreateSidebar later passes
            // currentPage to each panel template.
            PaneFrame.ContentUrl = currentPage = url;
        }

        /// <summary>
        /// Sets up the header actions on the page
        /// </summary>
        protected void SetupActions()
        {
            // A system admin who is not impersonating is shown under the localized administrator
            // title; in every other case the current user's email address is shown.
            if (Global.CurrentAdmin != null && string.IsNullOrEmpty(Request.QueryString["Impersonating"]))
                HA.UserName = GlobalString("@SystemAdministrator");
            else
                HA.UserName = Global.CurrentUser.EmailAddress;

            // When an admin is impersonating another user, logout carries logoutimpersonation=true
            // so that only the impersonation ends.
            if (Global.CurrentAdmin != null && Global.CurrentUser != Global.CurrentAdmin && !string.IsNullOrEmpty(Request.QueryString["Impersonating"]))
                HA.LogoutURL = LogoutAspx + "?logoutimpersonation=true";
            else
                HA.LogoutURL = LogoutAspx;

            HA.ShowAlerts = true;
            // The alerts link opens the same popup as ShowAlertsPopup, but without auto=true.
            string alertsScript = string.Format("GenericPopup('{0}', 'AlertsPopup', 'width=600,height=400,resizable=no,scrollbars=no,status=no,toolbar=no');", WebPath.VirtualAppPath + "Main/Alerts/frmAlertPopup.aspx");
            HA.AlertsURL = "javascript:" + alertsScript;

            HelpWindow.Title = ResourceManager.GetGlobalResourceString("UserControls.Popups.frmHelp_TITLE");
            LogoutWindow.Title = ResourceManager.GetGlobalResourceString("@Logout");
        }

        /// <summary>
        /// Creates actions for showing the Help and Log out windows
        /// </summary>
        protected void CreateRadWindowFuncs()
        {
            // Produces frmHelp.aspx?url=' + escape(HelpID) + '&extraInfo=' + escape(ExtraHelpID) +
            // ', which sits inside the single-quoted SetUrl argument below and reads the client's
            // HelpID and ExtraHelpID when the window opens.
            string helpPageOnOpen = string.Format(DefaultHelpPage, "' + escape(HelpID) + '", "' + escape(ExtraHelpID) + '");

            // Braces in the script are doubled because the whole block goes through string.Format.
            Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "helpwindowcode",
                string.Format(
                @"
function ShowHelpRadWindow()
{{
	var ownd = GetRadWindowManager().GetWindowByName('HelpWindow');
	ownd.SetUrl('{0}{3}');
	ownd.Show();
}}
function ShowLogoutRadWindow()
{{
	var ownd = GetRadWindowManager().GetWindowByName('LogoutWindow');
	ownd.SetUrl('{0}UserControls/Popups/frmLogout.aspx');
	ownd.Show();
}}", WebPath.VirtualAppPath, Split2.ClientID, PaneFrame.ClientID, helpPageOnOpen), true);
        }

        /// <summary>
        /// Clears out the sidebar and recreates it from the panelbar templates
        /// This will also skip panels that the user doesn't have access to (right now just notes, calendar, tasks, and contacts)
        /// </summary>
        public void CreateSidebar()
        {
            // A stored section that does not match the user's type is replaced by the default one,
            // unless an admin is impersonating.
            NavigationSection section = NavigationSection.GetCurrentSection(Session);            

            if (section.Type != NavigationSection.GetUserType() && !Global.IsImpersonating)
                section = NavigationSection.GetDefaultSection();

            if (Licensing.Licensing.IsLiteVersion)
            {
                // The localized lite body for the section gets the upgrade URL as its {0} item.
                string sidebarHTML = string.Format(GlobalString("~LiteBody_" + section.SectionName), Global.Content_LiteUpgradeUrl);
                // Double quotes and line breaks are escaped so the HTML fits inside a
                // double-quoted JavaScript string.
                sidebarHTML = sidebarHTML.Replace("\"", "\\\"").Replace("\r", "\\\r").Replace("\n", "\\\n");
                // The body is set on the client after the response loads; the script does nothing
                // when LitePanelBody is absent, such as when no lite panel was built.
                ajaxMan.ResponseScripts.Add("var el = document.getElementById('LitePanelBody'); if (el) el.innerHTML = \"" + sidebarHTML + "\";");
            }

            // A section with no templates gets the section navigator, which is added to that
            // section's own template list.
            if (section.PanelBarTemplates.Count == 0)
                section.PanelBarTemplates.Add("SectionNavigator.ascx");
            // Domain settings are loaded only for users with a domain; with none, the per-feature
            // checks below never hide a panel, though the lite checks still apply.
            DomainSettingsData domainSettings = null;
            if (!string.IsNullOrEmpty(Global.CurrentUser.domain))
                domainSettings = UserCache.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain);
            // Collaboration is hidden when all four features are off, or when contacts are off on
            // a lite licence; a user sitting in the collaboration section is then moved to the
            // default section.
            if(domainSettings != null)
				if(!domainSettings.showCalendar && !domainSettings.showContacts && !domainSettings.showTasks && !domainSettings.showNotes
					|| (!domainSettings.showContacts && Licensing.Licensing.IsLiteVersion))
				{
					HeaderNav.ShowCollaboration = false;
					if(section.SectionName.ToLowerInvariant() == "usercollaboration")
					{
						section = NavigationSection.GetDefaultSection();
					}
				}

            foreach (string templatePath in section.PanelBarTemplates)
            {
				// The navigator is matched ignoring case, titled from the section's language entry
				// and added with the value "SNav".
				if(templatePath.ToLowerInvariant() == "sectionnavigator.ascx")
				{
						RadHelper.AddPanelTemplate(PB, Page, "~/UserControls/PanelBarTemplates/SectionNavigator.ascx", ResourceManager.GetGlobalResourceString(section.LanguageEntry), "SNav", currentPage);
						continue;
				}

                string temp = templatePath;
				//Remove lite events panel for users
                if (Licensing.Licensing.IsLiteVersion && templatePath.ToLowerInvariant() == "events.ascx" && section.SectionName.EqualsInvariant("usersettings"))
                    continue;
                // Paths are lowered to pick the panel title; the four known panels use
                // "@Calendar", "@Notes", "@Tasks" or "@Contacts", and any other lowered path, such
                // as "events.ascx", is used as the resource key itself.
                if (!string.IsNullOrEmpty(temp))
                    temp = temp.ToLowerInvariant();
                if (temp == "calendar.ascx")
                {
                    // Calendar, notes and tasks are dropped when the domain turns them off or on
                    // any lite licence; contacts below are dropped only by the domain setting.
                    if ((domainSettings != null && !domainSettings.showCalendar) || Licensing.Licensing.IsLiteVersion)
                        continue; //User doesn't have access
                    else
                        temp = "@Calendar";
                }
                else if (temp == "notes.ascx")
                {
                    if ((domainSettings != null && !domainSettings.showNotes) || Licensing.Licensing.IsLiteVersion)
                        continue; //User doesn't have access
                    else
                        temp = "@Notes";
                }
                else if (temp == "tasks.ascx")
                {
                    if ((domainSettings != null && !domainSettings.showTasks) || Licensing.Licensing.IsLiteVersion)
                        continue; //User doesn't have access
                    else
                        temp = "@Tasks";
                }
                else if (temp == "contacts.ascx")
                {
                    if ((domainSettings != null && !domainSettings.showContacts))
                        continue; //User doesn't have access
                    else
                        temp = "@Contacts";
                }

                // The original path, not the lowered one, is used for the control file and the
                // panel value.
                RadHelper.AddPanelTemplate(PB, Page, "~/UserControls/PanelBarTemplates/" + templatePath, ResourceManager.GetGlobalResourceString(temp), templatePath, currentPage);
            }
            

            //Expand the panel the user requested
            string panel = CookieParser.GetCookieHashValue(Request, "Panel_" + section.SectionName);
            // All panels are collapsed, then any whose value equals the cookie stored under
            // "Panel_" plus the section name is expanded; with no match the first panel opens, and
            // an empty panel bar is left as it is.
            bool found = false;
            foreach (RadPanelItem item in PB.Items)
            {
                item.Expanded = false;
                if (item.Value == panel)
                {
                    item.Expanded = true;
                    found = true;
                }
            }

            if (!found && PB.Items.Count > 0)
                PB.Items[0].Expanded = true;

        }

        protected void ajaxMan_AjaxRequest(object sender, Telerik.WebControls.AjaxRequestEventArgs e)
        {
            // The argument is "section|url"; any pipes inside the URL are joined back, so
            // "S|a.aspx?x=1|2" gives section "S" and URL "a.aspx?x=1|2", and an argument with no
            // pipe gives an empty URL.
            string[] data = e.Argument.Split(new char[] { '|' });
            string section = data[0];
            string url = string.Join( "|", data, 1, data.Length - 1);
            
            currentPage = url;
            NavigationSection.SetCurrentSection(Session, section);
        }


        /// <summary>
        /// Writes a hidden note element with fixed text and registers a startup script that creates
        /// a PostIt object for it by id.
        /// </summary>
        private void CreateNotes()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<div id='PostItguid' class='PostItNote' style='display: none'><div class='PostItNoteText'>This is a test</div></div>");
            NotesLiteral.Text = sb.ToString();

            sb = new StringBuilder();
            sb.AppendLine("var PostItguid = new PostIt('PostItguid');");
            Page.ClientScript.RegisterStartupScript(this.GetType(), "NotesStartup", sb.ToString(), true);
        }
    }
}
