/*
 * Shows the current user's reports from the remote wrapper in a grid with edit, view and delete
 * links, and handles deletions requested through the query string. Every load sets the column
 * headers. On the first load, a non-empty "del" value is deleted only if "tok" matches the page's
 * delete token, and the page then redirects. Otherwise the grid is built. Reports whose guid
 * starts with "--" are flagged as system rows.
 */
using System;
using System.Web.UI.WebControls;
using EvbeDex.ZallaLio.Remoting;

namespace QualeLio.SystemAdmin.Reports
{
    public class frmReports : HelperClasses.CustomPage
    {
        #region Controls

        protected UserControls.SkinTextImageButton AddReportImageButton;
        protected EvbeDex.Web.Controls.HoverGrid HoverGridResults;

        protected override void OnInit(EventArgs e)
        {
            Load += frmReports_Load;

            base.OnInit(e);
        }

        private void frmReports_Load(object sender, EventArgs e)
        {            
            SetLinks();            

            if (!IsPostBack)
            {
                if (Request.QueryString["del"] != null && Request.QueryString["del"] != "")
                {
                    string sGuid = Request.QueryString["del"];

                    // The token must equal the one BuildGrid puts in each delete link. Ids
                    // starting with "--" are never removed.
                    if (Request.QueryString["tok"] == GetDeleteToken("frmReports") && !sGuid.StartsWith("--"))
                        HelperClasses.RemoteWrapper.RemoveReport(Global.CurrentUser, sGuid);
                    // The redirect runs whether or not anything was deleted, and it drops the
                    // query string so a refresh cannot resend the request.
                    Response.Redirect("frmReports.aspx");
                    return;
                }

                BuildGrid();
            }
        }

        #endregion

        #region Methods

        private void BuildGrid()
        {
            System.Data.DataTable dt = new System.Data.DataTable();
            dt.Columns.Add("editURL");            
            dt.Columns.Add("report");
            dt.Columns.Add("view");            
            dt.Columns.Add("deleteLink");

            // The table is bound by reference, so rows added below still reach the grid.
            HoverGridResults.DataSource = dt;

            ReportingReport[] reports = HelperClasses.RemoteWrapper.GetReportList(Global.CurrentUser);
            foreach (ReportingReport report in reports)
            {
                bool isSystem = report.guid.StartsWith("--");

                System.Data.DataRow dr = dt.NewRow();                
                dr["editURL"] = isSystem ? "#" : string.Format("frmReport.aspx?edit={0}", report.guid);
                dr["report"] = report.name;
                // In the href, "&amp;" is the HTML-escaped form of the "&" that separates the
                // parameters.
                dr["deleteLink"] = isSystem ? "" : string.Format("<a href=\"frmReports.aspx?del={0}&amp;tok={2}\">{1}</a>", report.guid, GlobalString("@delete"), GetDeleteToken("frmReports"));
                dr["view"] = string.Format("<a href=\"frmViewReport.aspx?view={0}\">{1}</a>", report.guid, GlobalString("@view"));
                dt.Rows.Add(dr);               
            }

            // If binding fails, the grid retries once from page 0. A second failure is not caught.
            try
            {
                HoverGridResults.DataBind();
            }
            catch
            {
                HoverGridResults.CurrentPageIndex = 0;
                HoverGridResults.DataBind();
            }
        }

        private void SetLinks()
        {
            // The grid needs at least four columns. Only the first gets a header.
            HoverGridResults.Columns[0].HeaderText = GlobalString("@Report");
            HoverGridResults.Columns[1].HeaderText = "";
            HoverGridResults.Columns[2].HeaderText = "";
            HoverGridResults.Columns[3].HeaderText = "";
        }

        #endregion
    }
}
