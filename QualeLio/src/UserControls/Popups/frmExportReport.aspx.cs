/*
 * Exports one or more reports as a CSV or tab-delimited download from a popup that serves both
 * user-level and system-level admin pages. Page_Load fills the format list once.
 * ExportButton_Click builds report parameters from the shared ReportUpdater values and the query
 * string, creates the reports for the requested type, and concatenates their generated output. It
 * hands that text to the first report's CreateFile, then passes the file named by that report's
 * RptFile to SaveFile, which streams it to the browser as an attachment.
 */
using System;
using System.Collections.Generic;
using System.IO;
using EvbeDex.Reports;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using QualeLio.HelperClasses;

namespace QualeLio.UserControls.Popups
{
    public partial class frmExportReport : CustomPage
    {
        /// <summary>
        /// True only when the "level" query value is exactly "user" under a case-sensitive
        /// comparison; a missing, empty or differently cased value gives false, and the result is
        /// passed on to the report helpers.
        /// </summary>
        public bool isUser
        {
            //since this popup is used for both the user admin and system admin, we need to determine which level it is.
            get { if (String.IsNullOrEmpty(Request.QueryString["level"]))
                return false;
            else
            {
                if (Request.QueryString["level"] == "user")
                    return true;
                else
                    return false;
            }
        }
        }
        /// <summary>
        /// Setups the page including default Export drop down values.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_Load(object sender, EventArgs e)
        {
            PopupStyle = PopupType.DataEntry;
            AddNoCacheHeadItems();
            // List items persist across postbacks through view state, so adding them again would
            // duplicate the two formats and lose the selection.
            if (!IsPostBack)
            {
                ExportList.Items.Add(new ListItem("CSV - Comma Seperated Values","CSV"));
                ExportList.Items.Add(new ListItem("TAB - Tab Delimited Values","TAB"));
            }
        }


        /// <summary>
        /// Exports a custom report info
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void ExportButton_Click(object sender, EventArgs e)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();

            // Setup the parameters for selecting data from the database
            List<EvbeDex.ReportEngine.Report> reports = new List<EvbeDex.ReportEngine.Report>();
            // With no reportType the click does nothing and no file is sent.
            if (Request.QueryString["reportType"] != null)
            {
                parameters.Add("StartDate", EvbeDex.ReportEngine.ReportUpdater.StartDate);
                parameters.Add("EndDate", EvbeDex.ReportEngine.ReportUpdater.EndDate);
                parameters.Add("GroupBy", EvbeDex.ReportEngine.ReportUpdater.GroupBy);

                // Another domain or user is reported only for those frmViewReport lets drill to it.
                bool mayDrill = Global.CurrentUser.securityFlags.IsSystemAdmin || Global.IsImpersonating;
                // Only a system admin or an impersonating session may report on another domain;
                // otherwise the parameter is left out.
                if (Request.QueryString["domain"] != null && mayDrill)
                    parameters.Add("ImpDomainName", Request.QueryString["domain"]);
                // && binds tighter than ||, so this passes for mayDrill, or for a domain admin
                // when StripDomain of the requested user equals, ignoring case, the admin's own
                // domain.
                if (Request.QueryString["user"] != null && (mayDrill || Global.CurrentUser.securityFlags.IsDomainAdmin
                    && string.Equals(EvbeDex.Common.Parser.StripDomain(Request.QueryString["user"]), Global.CurrentUser.domain, StringComparison.OrdinalIgnoreCase)))
                    parameters.Add("ImpUserEmail", Request.QueryString["user"]);
                // Each case reads reportID from the query string; an unrecognised reportType
                // leaves the list empty and falls through to the no-items path below.
                switch (Request.QueryString["reportType"].ToString())
                {
                    case "custom":
                        reports = ReportHelper.CreateCustomReportList(Request.QueryString["reportID"].ToString(), parameters, Page.Theme, isUser);
                        break;
                    case "favorite":
                        reports.Add(ReportHelper.CreateFavoriteReport(Request.QueryString["reportID"].ToString(), parameters, Page.Theme, isUser, true));
                        break;
                    case "reportitem":
                        reports.Add(EvbeDex.ReportEngine.ReportingEngine.GetReport(Request.QueryString["reportID"].ToString(), parameters));
                        break;
                }

                string finishedHTML = "";
                if (reports.Count <= 0)
                    finishedHTML = GlobalString("@NoReportItems");
                else
                {
                    // Every report gets the target matching the selected format, and their outputs
                    // are appended in list order into one string.
                    for (int i = 0; i < reports.Count; i++)
                    {
                        //if the user wants the CSV or the Tab formatted data.
                        switch (ExportList.SelectedValue)
                        {//4 = CSVthreaded, 5 = TAB
                            case "TAB":
                                reports[i].Target = EvbeDex.ReportEngine.ReportDefinition.ReportTarget.TABThreaded;
                                break;
                            case "CSV":
                                reports[i].Target = EvbeDex.ReportEngine.ReportDefinition.ReportTarget.CSVThreaded;
                                break;
                        }
                        // Only single report items get the shared ReportUpdater view settings
                        // (rows, sort, chart, values, grouping); UpdateReportConfig returns the
                        // report that replaces the list entry.
                        if (Request.QueryString["reportType"] != null && Request.QueryString["reportType"] == "reportitem")
                        {
                            reports[i] = ReportHelper.UpdateReportConfig(reports[i], EvbeDex.ReportEngine.ReportUpdater.MaxRows, EvbeDex.ReportEngine.ReportUpdater.Sort, EvbeDex.ReportEngine.ReportUpdater.SortOrder, EvbeDex.ReportEngine.ReportUpdater.ChartType, EvbeDex.ReportEngine.ReportUpdater.Value1, EvbeDex.ReportEngine.ReportUpdater.Value2,EvbeDex.ReportEngine.ReportUpdater.GroupBy);

                        }
                        // A null result from Generate adds nothing rather than stopping the
                        // concatenation.
                        finishedHTML = finishedHTML + (reports[i].Generate() ?? "");

                    }
                }
                if (reports.Count > 0)
                {
                    reports[0].CreateFile(finishedHTML);

                    // The download name is the report's friendly name, then the UTC month-day-year
                    // with no separator before the format code, then the temp file's extension.
                    SaveFile(EvbeDex.Web.WebPath.PhysicalAppPath + "App_Data\\Temp\\" + reports[0].RptFile.Filename, "" + reports[0].UsedDefinition.ReportFriendlyName + DateTime.UtcNow.Month + "-" + DateTime.UtcNow.Day + "-" + DateTime.UtcNow.Year + ExportList.SelectedValue + Path.GetExtension(reports[0].RptFile.Filename), Path.GetExtension(reports[0].RptFile.Filename) );
                }
                else //if the query returns no results.
                {
                    // A blank report carries the "@NoReportItems" text, so the user still receives
                    // a file.
                    reports.Add(new EvbeDex.ReportEngine.Report());
                    reports[0].CreateFile(finishedHTML);
                    SaveFile(EvbeDex.Web.WebPath.PhysicalAppPath + "App_Data\\Temp\\" + reports[0].RptFile.Filename, "" + reports[0].UsedDefinition.ReportFriendlyName + DateTime.UtcNow.Month + "-" + DateTime.UtcNow.Day + "-" + DateTime.UtcNow.Year + ExportList.SelectedValue + Path.GetExtension(reports[0].RptFile.Filename), Path.GetExtension(reports[0].RptFile.Filename));
               
                }
            }
            
        }

        private void SaveFile(string fullFileName, string fileNameFriendly, string fileExt)
        {
            {
                // Turning off buffering and flushing after the header sends the headers before the
                // file body is written.
                Response.BufferOutput = false;
                Response.Clear();
                Response.ContentType = "application/octet-stream";


                // If the friendly name contains a path separator, only the text after the last one
                // becomes the attachment name.
                string fileName = Path.GetFileName(fileNameFriendly);
                Response.AddHeader("content-disposition", "attachment; filename=\"" + fileName + "\"");
                Response.Flush();
                Response.WriteFile(fullFileName);
                // Ending the response stops page processing, so no page markup is appended to the
                // downloaded file.
                Response.End();
            }


        }
     
    }
}
