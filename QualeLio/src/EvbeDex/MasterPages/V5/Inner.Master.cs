/*
 * Code-behind for a master page that lays out a header, button row, search row, share info, tip
 * text, tab strip, main content and footer around the content page's placeholders. On load it
 * registers shared CSS. On first load it also sends the current path and query to the parent
 * frame, and hides the header for popups. Just before rendering it reads flags from the content
 * page, which must be a CustomPage, and checks whether each placeholder holds controls, then shows
 * or hides each row to match. During partial postbacks it asks the client to resize when the tip
 * text area appears or disappears.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using EvbeDex.Common;
using EvbeDex.Web;
using HyperControls=EvbeDex.HyperControls;
using QualeLio;
using QualeLio.HelperClasses;

namespace EvbeDex.MasterPages.V5
{
    /// <summary>
    /// ASP.NET fills these protected fields with the markup controls whose IDs match their names.
    /// </summary>
    public class Inner : CustomMasterPage
    {
        protected HtmlHead Head1;
        protected HtmlForm form;
        protected QualeLio.UserControls.CommonScripts Scripts1;
        protected ScriptManager ScriptManager1;
        protected HtmlGenericControl HeaderPanel;
        protected EvbeDex.Web.Controls.CustomPageTitle CustomPageTitle1;
        protected HtmlGenericControl ButtonRow;
        protected ContentPlaceHolder BPH;
        protected ContentPlaceHolder BrPH;
        protected HtmlGenericControl SearchRow;
        protected ContentPlaceHolder SPH;
        protected HtmlGenericControl ShareInfo;
        protected ContentPlaceHolder ShPH;
        protected UpdatePanel UpdatePanel1;
        protected HtmlGenericControl TipTextDiv;
        protected Literal litTipText;
        protected HtmlGenericControl trTabStrip;
        protected ContentPlaceHolder TPH;
        protected HtmlGenericControl trTabStripBreak;
        protected EvbeDex.Web.Controls.SpacerImage Spacer1;
        protected HtmlGenericControl PTAB;
        protected ContentPlaceHolder MPH;
        protected HtmlGenericControl Footer;
        protected ContentPlaceHolder NavPH;
        protected ContentPlaceHolder CntPH;
        protected ContentPlaceHolder Scripts;

        /// <summary>
        /// The css class for the tip text area.
        /// </summary>
        public string TipTextCssClass = "";

        /// <summary>
        /// When the page is loaded
        /// </summary>
        /// <param name="e">Passed arguments</param>
        protected override void OnLoad(EventArgs e)
        {
            // Runs on every request, postbacks included, so the shared style sheets are always
            // registered; the argument names several sets separated by semicolons.
            Web.HttpHandlers.CommonCssHandler.RegisterCommonCssFile(this, "SM5;SV5;Telerik"); //All
            if (!IsPostBack)
            {
                // Only on first load: the page path and query string are each passed through
                // TextHelper.EscapeString before being placed inside the single-quoted script
                // string, and the script calls nothing when the parent lacks UpdateHash.
                this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "UpdateHash", "if (parent.UpdateHash) { parent.UpdateCurrentPage('" + TextHelper.EscapeString(Request.Path) + "?" + TextHelper.EscapeString(Request.QueryString.ToString()) + "'); }", true);
                // Either popup or inpopup in the query, whatever its value, hides the header.
                if (HttpContext.Current.Request.QueryString["popup"] != null || HttpContext.Current.Request.QueryString["inpopup"] != null)
                {
                    HeaderPanel.Visible = false;
                }
            }

            base.OnLoad(e);
        }

        private EvbeDex.ZallaLio.Remoting.UserMailSettingsData UserSettings
        {
            get
            {
                return UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress); }
        }

        /// <summary>
        /// The client id to the div used to display the tip text
        /// </summary>
        public string TipTextDivClientID
        {
            get { return TipTextDiv.ClientID; }
        }

        /// <summary>
        /// The last event to fire off before the page is rendered
        /// </summary>
        /// <param name="e">Passed arguments</param>
        protected override void OnPreRender(EventArgs e)
        {
            // Show or hide search row based on whether or not the page has any controls in the search section
            if (!(Page as CustomPage).ShowSearchRow)
                SearchRow.Style["display"] = "none";
            else
                SearchRow.Style["display"] = "";

            // The content page must derive from CustomPage; otherwise each as cast gives null and
            // the property read throws.
            if (!string.IsNullOrEmpty((Page as CustomPage).TipText))
            {
                // The resize script is sent only when the div's visibility changes during a
                // partial postback, since full loads lay out from scratch; both branches use the
                // key Resize, so it is registered at most once per request.
                if (!TipTextDiv.Visible && ScriptManager1.IsInAsyncPostBack)
                {
                    ScriptManager.RegisterStartupScript(Page, this.GetType(), "Resize", "if (document.ResizeEvent) document.ResizeEvent();", true);
                }
                litTipText.Text = (Page as CustomPage).TipText;
                TipTextDiv.Visible = true;
                // Appends TipTextCssClass after a space to the class already on the div, e.g.
                // "tip" and "warn" give "tip warn"; an empty TipTextCssClass leaves a trailing
                // space.
                TipTextDiv.Attributes["class"] = TipTextDiv.Attributes["class"] + " " + TipTextCssClass;
            }
            else
            {
                if (TipTextDiv.Visible && ScriptManager1.IsInAsyncPostBack)
                {
                    ScriptManager.RegisterStartupScript(Page, this.GetType(), "Resize", "if (document.ResizeEvent) document.ResizeEvent();", true);
                }
                TipTextDiv.Visible = false;
            }

            // PTAB loses its top and bottom padding when the tab placeholder is empty or the
            // content page asks to hide the tab strip break.
            if (!TPH.HasControls() || (Page as CustomPage).HideTabStripBreak)
            {
                trTabStripBreak.Visible = false;
                PTAB.Attributes["class"] = "DoNotPadTopAndBottom";
            }
            else
            {
                PTAB.Attributes["class"] = "PadTopAndBottom";
                trTabStripBreak.Visible = true;
            }

            // These two lines set the rows' final visibility: both show exactly when TPH has
            // controls, so HideTabStripBreak only affects the PTAB class above.
            trTabStrip.Visible = TPH.HasControls();
            trTabStripBreak.Visible = TPH.HasControls();

            if ((Page as CustomPage).ShowGridFooter)
            {
                Footer.Visible = true;
            }
            else
            {
                Footer.Visible = false;
            }

            // The button row shows when either button placeholder has content.
            if (BPH.HasControls() || BrPH.HasControls())
            {
                ButtonRow.Visible = true;
            }
            else
            {
                ButtonRow.Visible = false;
            }

            if ((Page as CustomPage).ShowShareInfo)
            {
                ShareInfo.Visible = true;
            }
            else
            {
                ShareInfo.Visible = false;
            }

            if (SPH.HasControls())
            {
                // Hooks the search key handler only when the page has search controls. DetectSearch
                // is defined by the common scripts; it hooks key downs, as browsers send no key press
                // for a key held with Ctrl.
                ScriptManager.RegisterStartupScript(Page, this.GetType(), "CtrlShiftS", "document.onkeydown = DetectSearch;", true);
            }
            base.OnPreRender(e);
        }
    }
}
