/*
 * Master page for the user area. On Load it builds the top menu and the side panel bar, but for an
 * AJAX callback it hides both and builds nothing. On PreRender it chooses which panel item to
 * open, taking the first non-empty of the hidden field, Session["OverallBest"] and "MF".
 * Down-level browsers instead get an emitted ExpandItem script, and the "Rem" item expanded on the
 * server. Load runs before PreRender, so the panel items exist by the time they are searched.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Telerik.WebControls;

using EvbeDex.Common;
using EvbeDex.Web;
using EvbeDex.Web.Controls;

using QualeLio.HelperClasses;

using EvbeDex.ZallaLio.Remoting;

namespace QualeLio.MasterPages.Apathy
{
    public class UserPage : CustomMasterPage
    {
        protected HtmlHead Head1;
        protected QualeLio.UserControls.FavIcon FavIcon1;
        protected QualeLio.UserControls.CommonScripts Scripts1;
        protected HtmlForm form;
        protected RadMenu RM;
        protected QualeLio.UserControls.Spacer Spacer1;
        protected EvbeDex.Web.Controls.ProductNameAndVersion SMV;
        protected QualeLio.UserControls.Spacer Spacer2;
        protected QualeLio.UserControls.Spacer Spacer3;
        protected QualeLio.UserControls.Spacer Spacer6;
        protected QualeLio.UserControls.Spacer Spacer7;
        protected QualeLio.UserControls.LoggedInAs LIA;
        protected QualeLio.UserControls.Spacer Spacer13;
        protected HiddenField HiddenValue;
        protected Literal litExpand;
        protected RadPanelbar PB;
        protected QualeLio.UserControls.Spacer Spacer8;
        protected ContentPlaceHolder PH;
        protected QualeLio.UserControls.Spacer Spacer9;
        protected QualeLio.UserControls.Spacer Spacer10;
        protected QualeLio.UserControls.Spacer Spacer12;
        protected QualeLio.UserControls.Spacer Spacer17;

        /// <summary>
        /// This is the URL of PanelResize.js inside the current page theme's folder.
        /// </summary>
        public string JScript { get { return WebPath.VirtualAppPath + "App_Themes/" + this.Page.Theme + "/PanelResize.js"; } }
        #region Event handlers

        protected override void OnInit(EventArgs e)
        {
            PreRender += new EventHandler(UserPage_PreRender);
            Load += new EventHandler(UserPage_Load);
            base.OnInit(e);
        }

        private void UserPage_PreRender(object sender, EventArgs e)
        {
            // A client-posted value in the hidden field takes priority over the session value.
            string overallScore = HiddenValue.Value;
            if (overallScore == null || overallScore == "")
                overallScore = (string)Session["OverallBest"];
            if (overallScore == null || overallScore == "")
                overallScore = "MF";

            RadPanelItem front = this.PB.FindItemByValue(overallScore);

            // If no panel item has the chosen value, nothing is expanded or selected.
            if (front != null)
            {
                if (RadPanelHelper.IsDownLevelBrowser(Request.Browser))
                {
                    RadPanelItem mail = this.PB.FindItemByValue("Rem");
                    if (mail != null)
                        mail.Expanded = true;

                    litExpand.Visible = true;
                    // The script expands the chosen item on the client by looking it up through
                    // the panel bar's client ID.
                    litExpand.Text = "<script type=\"text/javascript\">function ExpandItem(){" + 
                        this.PB.ClientID + ".FindItemByValue(\"" + front.Value + "\").Expand();}</script>";
                }
                else
                {
                    front.Expanded = true;
                    front.Selected = true;
                }
            }
        }

        private void UserPage_Load(object sender, EventArgs e)
        {
            // The content page must derive from CustomPage. Otherwise the as-cast yields null and
            // this line throws.
            if ((this.Page as CustomPage).AjaxCallback)
            {
                this.RM.Visible = false;
                this.PB.Visible = false;

                return;
            }

            CreateMenus();
            CreatePanelBar();
        }
        #endregion

        #region Implementation

        private void CreateMenus()
        {
            RadMenuHelper.Setup(RM, this.Page as CustomPage);
            // Menu text is translated using the current user's domain settings from UserCache.
            RadMenuHelper.TranslateMenu(RM.Items, this.Page as CustomPage, UserCache.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain));
        }
        private void CreatePanelBar()
        {
            RadPanelHelper.Setup(PB, this);
            PB.BorderWidth = Unit.Pixel(0);

            // The user's share connectors are stored in session before the panel templates are
            // added.
            this.Page.Session["SharedItems"] = RemoteWrapper.GetUsersShareConnectors(Global.CurrentUser);

            // This resets Session["OverallScore"] to 0 on every non-callback load. PreRender reads
            // a different key, "OverallBest".
            Session["OverallScore"] = 0;

            #region Mail

            // The item value "MF" links this template to the default item opened in PreRender.
            RadPanelHelper.AddTemplate(PB, Page, "~/UserControls/PanelBarTemplates/MailFolders.ascx", ResourceManager.GetGlobalResourceString("MENU_MailFolders"), "MF", false);

            #endregion

            #region Calendar

            RadPanelHelper.AddCalendarBar(PB, this.Page as CustomPage);

            #endregion

            #region Contacts

            RadPanelHelper.AddContactsBar(PB, this.Page as CustomPage);

            #endregion

            #region Notes

            RadPanelHelper.AddNoteBar(PB, this.Page as CustomPage);

            #endregion

            #region Tasks

            RadPanelHelper.AddTasksBar(PB, this.Page as CustomPage);

            #endregion

            #region Reminders

            RadPanelHelper.AddReminders(PB, Page);

            #endregion
        }
        #endregion
    }
}
