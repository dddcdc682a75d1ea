/*
 * Shows the last generated report as a printable page. The page applies a theme, reads the report
 * HTML from session state, writes it into a literal and triggers the browser's print dialog. On
 * any postback it closes the window instead, and with no stored report it redirects to the user's
 * mail page.
 */
using System;
using EvbeDex.Web.HttpHandlers;
using EvbeDex.Web;
using EvbeDex.ReportEngine;
using EvbeDex.Common;
using QualeLio.HelperClasses;

namespace QualeLio.Reports
{
    public partial class frmPrintPreview : System.Web.UI.Page
    {
        /// <summary>
        /// The theme must be chosen in PreInit. A changeskin parameter is saved to session first,
        /// and a session theme wins over the user's skin setting. A failing lookup falls back to
        /// the default skin, and any theme that does not exist is replaced by the default.
        /// </summary>
        protected override void OnPreInit(EventArgs e)
        {
            if (Request.QueryString["changeskin"] != null)
                Session["Theme"] = Request.QueryString["changeskin"];

            if (Session["Theme"] != null)
                Theme = (string)Session["Theme"];
            else
            {
                try
                {
                    Theme = SkinHelper.GetTheme();
                }
                catch
                {
                    Theme = SkinHelper.DefaultSkin;
                }
            }

            //if an invalid skin is being displayed, set the default skin
            if (!SkinHelper.ThemeExists(Theme))
                Theme = SkinHelper.DefaultSkin;

            base.OnPreInit(e);
        }

        protected override void OnInit(EventArgs e)
        {
            CommonCssHandler.RegisterCommonCssFile(this, "SV5_Reports");
            base.OnInit(e);
        }
        private string GlobalString(string id)
        {
            return ResourceManager.GetGlobalResourceString(id);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // The title depends on type. reportitem uses the report's own title, while favorite
            // and custom use fixed localized names. Any other or missing type leaves the title
            // unchanged.
            if (Request.QueryString["reportId"] != null && Request.QueryString["type"] != null && Request.QueryString["type"].ToLowerInvariant() == "reportitem")
                this.Title = ReportingEngine.GetReportTitle(Request.QueryString["reportId"]) + " " + GlobalString("@PrintPreview");
            else if (Request.QueryString["type"] != null && Request.QueryString["type"].ToLowerInvariant() == "favorite")
                this.Title = GlobalString("@FavoriteReport") + " " + GlobalString("@PrintPreview");
            else if (Request.QueryString["type"] != null && Request.QueryString["type"].ToLowerInvariant() == "custom")
                this.Title = GlobalString("@CustomReport") + " " + GlobalString("@PrintPreview");
            // A postback closes the window instead of rendering the report again.
            if (IsPostBack)
            {
                System.Web.UI.ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "CloseWindow", "window.close();", true);
                return;
            }
            if (PrintCode != "")
            {
                litReport.Text = PrintCode;
                System.Web.UI.ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "PrintWindow", "window.print();", true);
            }
            else
            {
                // With no stored report, the user is sent to their mail page under Main.
                Response.Redirect(WebPath.VirtualAppPath + "Main/" + UserInformation.UsersMailPage);
            }
        }
        /// <summary>
        /// Backed by the LastPrintReportCode session entry; a missing entry reads as an empty
        /// string.
        /// </summary>
        public string PrintCode
        {
            get
            {
                if (Session["LastPrintReportCode"] != null)
                    return Session["LastPrintReportCode"].ToString();
                else
                    return "";
            }
            set
            {
                Session["LastPrintReportCode"] = value;
            }
        }
    }
}
