/*
 * Master page for the admin area that marks each content page as an admin page when it loads and,
 * just before rendering, builds the system-admin menu and the side panel bar. The panel bar is
 * filled by CreatePanelBar with template items keyed by short values; OnPreRender then looks up
 * the "CA" item and opens it. Browsers that RadPanelHelper reports as down-level get the "HD" item
 * expanded on the server and a client script that expands "CA" later. Other browsers get "CA"
 * expanded and selected on the server. Some panels appear only under runtime conditions: license
 * state, existing notifications, or the RSS control's own check.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using Telerik.WebControls;

using EvbeDex.Common;
using EvbeDex.Web.Controls;
using EvbeDex.ZallaLio;
using EvbeDex.Web;
using QualeLio.HelperClasses;
using QualeLio.UserControls.PanelBarTemplates;
using QualeLio.UserControls;


namespace QualeLio.MasterPages.Apathy
{
    public class AdminPage : CustomMasterPage
    {
        protected FavIcon FavIcon1;
        protected CommonScripts Scripts1;
        protected HtmlForm form;
        protected RadMenu RM;
        protected Spacer Spacer1;
        protected EvbeDex.Web.Controls.ProductNameAndVersion SMV;
        protected Spacer Spacer2;
        protected Spacer Spacer3;
        protected Spacer Spacer6;
        protected Spacer Spacer7;
        protected QualeLio.UserControls.LoggedInAs LIA;
        protected Spacer Spacer13;
        protected HiddenField HiddenValue;
        protected Literal litExpand;
        protected RadPanelbar PB;
        protected Spacer Spacer8;
        protected ContentPlaceHolder PH;
        protected Spacer Spacer9;
        protected Spacer Spacer10;
        protected Spacer Spacer12;
        protected Spacer Spacer17;

        /// <summary>
        /// URL of the theme's panel resize script, built from the application's virtual path and
        /// the current page theme; for a theme named "Blue" it ends in
        /// "App_Themes/Blue/PanelResize.js".
        /// </summary>
        public string JScript
        {
            get
            {
                return WebPath.VirtualAppPath + @"App_Themes/" + this.Page.Theme + @"/PanelResize.js";
            }
        }

        protected override void OnInit(EventArgs e)
        {
            // The Load handler is attached before base.OnInit runs, so it is in place for this
            // request's Load phase.
            this.Load += new EventHandler(AdminPageNewLook_Load);
            base.OnInit(e);
        }

        void AdminPageNewLook_Load(object sender, EventArgs e)
        {
            (this.Page as CustomPage).AdminPage = true;
        }

        protected override void OnPreRender(EventArgs e)
        {
            // Menu and panel bar are built here, before the lookup below, because FindItemByValue
            // can only find items that CreatePanelBar has already added; "CA" must match the value
            // given to the CurrentActivity template.
            CreateMenus();
            CreatePanelBar();
            string Value = "CA";

            RadPanelItem startingItem = PB.FindItemByValue(Value);
            if (startingItem != null)
            {
                //Expanding the item on the server such as on an old, weak browser such as Netscape 4
                if (RadPanelHelper.IsDownLevelBrowser(this.Request.Browser))
                {
                    // For down-level browsers only the "HD" item is opened on the server. Opening
                    // "CA" is left to the emitted ExpandItem function, which finds the item
                    // through the panel bar's client ID.
                    RadPanelItem hdItem = PB.FindItemByValue("HD");
                    if (hdItem != null)
                        hdItem.Expanded = true;

                    this.litExpand.Visible = true;
                    this.litExpand.Text = "<script type=\"text/javascript\">function ExpandItem(){" + PB.ClientID + ".FindItemByValue(\"" + startingItem.Value + "\").Expand();}</script>";
                }
                else
                {
                    startingItem.Expanded = true;
                    startingItem.Selected = true;
                }

            }
            // Called after the item states are set so the base pre-render sees the expanded and
            // selected items.
            base.OnPreRender(e);
        }

        private void CreateMenus()
        {
            RM = QualeLio.HelperClasses.RadMenuHelper.BuildSystemAdminMenu(RM, this.Page as CustomPage);
        }

        private void CreatePanelBar()
        {
            // The order of the AddTemplate calls below sets the order of the items in the panel
            // bar.
            RadPanelHelper.Setup(PB, this);

            RadPanelHelper.AddTemplate(PB, this.Page, "~/UserControls/PanelBarTemplates/SearchBar.ascx", ResourceManager.GetGlobalResourceString("@Search"), "Search");

            RadPanelHelper.AddTemplate(PB, this.Page, "~/UserControls/PanelBarTemplates/LicenseNotification.ascx", ResourceManager.GetGlobalResourceString("@LicenseInfo"), "License");
            try
            {
                // Reaches two control levels into the "License" item to get the loaded
                // LicenseNotification; if the item is missing or the control is of another type,
                // the empty catch swallows the error and the item stays visible.
                LicenseNotification LN = (LicenseNotification)PB.FindItemByValue("License").Controls[0].Controls[0];
                if (!LN.ShowThisControl)
                {
                    PB.FindItemByValue("License").Visible = false;
                }
            }
            catch
            {

            }



            // The Notifications panel is added only when at least one notification exists.
            if (Notification.GetAll().Length > 0)
            {
                RadPanelHelper.AddTemplate(PB, this.Page, "~/UserControls/PanelBarTemplates/Notifications.ascx", ResourceManager.GetGlobalResourceString("@Notifications"), "Note");
            }

            RadPanelHelper.AddTemplate(PB, this.Page, "~/UserControls/PanelBarTemplates/CurrentActivity.ascx", ResourceManager.GetGlobalResourceString("@CurrentActivity"), "CA");
            RadPanelHelper.AddTemplate(PB, this.Page, "~/UserControls/PanelBarTemplates/GeneralData.ascx", ResourceManager.GetGlobalResourceString("@GeneralData"), "GD");
            if (UserControls.SidebarRss.ShowControl())
                RadPanelHelper.AddTemplate(PB, this.Page, "~/UserControls/PanelBarTemplates/SidebarRSS.ascx", ResourceManager.GetGlobalResourceString("@Updates"), "UP");
            RadPanelHelper.AddTemplate(PB, this.Page, "~/UserControls/PanelBarTemplates/HardDrives.ascx", ResourceManager.GetGlobalResourceString("@HardDrives"), "HD");
        }
    }
}
