/*
 * Lets a user name a new custom report and pick its default date range, then saves it through
 * ReportHelper and tells the parent frame to reload and open the new report's edit page. Page_Load
 * checks access and fills the date range list on the first request, and SaveCustomReport_Click
 * reads the name and the selected key back on postback. The isUser flag is read from the query
 * string on every use and decides both the level the report is saved at and whether the edit URL
 * carries level=user.
 */
using System;
using System.Web.UI;
using EvbeDex.Web.Controls;
using QualeLio.HelperClasses;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.Reports;
using EvbeDex.Web;

namespace QualeLio.Reports
{
    public class frmAddCustomReport : CustomPage
    {
        protected AutoLabel NameLabel;
        protected System.Web.UI.WebControls.TextBox txtName;
        protected GlobalizedLabel DateRangeLabel;
        protected System.Web.UI.WebControls.DropDownList drpDateRange;
        protected ButtonBarIcon SaveCustomReport;
        protected Telerik.WebControls.RadTabStrip TabStrip;
        protected Telerik.WebControls.Tab tabCustomReport;

        #region Properties
        /// <summary>
        /// True only when the level query value is exactly "user"; a missing, empty or differently
        /// cased value gives false.
        /// </summary>
        public bool isUser
        {
            get
            {
                if (String.IsNullOrEmpty(Request.QueryString["level"]))
                    return false;

                return (Request.QueryString["level"] == "user") ? true : false;
            }
        }
        #endregion
        protected void Page_Load(object sender, EventArgs e)
        {
            Title = GlobalString("@CustomReport");

            // Runs before the tab strip and the list are set up, and uses the same user flag that
            // the save later passes to ReportHelper.
            ReportHelper.RedirectIfNotEnterprise(isUser);

            RadHelper.Setup(TabStrip, null, this);

            // Only setup contents on page initialize
            if (!IsPostBack)
            {
                // Each item shows a localized label but posts back a fixed key, and that key is
                // what is stored as defaultDateRange.
                drpDateRange.Items.Add(new System.Web.UI.WebControls.ListItem(GlobalString("@Today"), "Today"));
                drpDateRange.Items.Add(new System.Web.UI.WebControls.ListItem(GlobalString("@Yesterday"), "Yesterday"));
                drpDateRange.Items.Add(new System.Web.UI.WebControls.ListItem(GlobalString("@Last7Days"), "Last7Days"));
                drpDateRange.Items.Add(new System.Web.UI.WebControls.ListItem(GlobalString("@Last30Days"), "Last30Days"));
                drpDateRange.Items.Add(new System.Web.UI.WebControls.ListItem(GlobalString("@WeekToDate"), "WeekToDate"));
                drpDateRange.Items.Add(new System.Web.UI.WebControls.ListItem(GlobalString("@MonthToDate"), "MonthToDate"));
                drpDateRange.Items.Add(new System.Web.UI.WebControls.ListItem(GlobalString("@QuarterToDate"), "QuarterToDate"));
                drpDateRange.Items.Add(new System.Web.UI.WebControls.ListItem(GlobalString("@YearToDate"), "YearToDate"));
                drpDateRange.Items.Add(new System.Web.UI.WebControls.ListItem(GlobalString("@LastWeek"), "LastWeek"));
                drpDateRange.Items.Add(new System.Web.UI.WebControls.ListItem(GlobalString("@LastMonth"), "LastMonth"));
                drpDateRange.Items.Add(new System.Web.UI.WebControls.ListItem(GlobalString("@LastQuarter"), "LastQuarter"));
                drpDateRange.Items.Add(new System.Web.UI.WebControls.ListItem(GlobalString("@LastYear"), "LastYear"));
                // Index 2 is the third item added, so Last7Days is preselected.
                drpDateRange.SelectedIndex = 2;
            }
        }

        protected void SaveCustomReport_Click(object sender, EventArgs e)
        {
            // A name of only spaces counts as empty; any other name is stored as typed, without
            // trimming.
            if (txtName.Text.Trim() == "")
            {
                ResultFailure = PageString("ErrorNoName");
                return;
            }

            CustomReport report = new CustomReport();
            // Guid text without hyphens, lowercased: 32 hex characters, also used as customID in
            // the edit page URL.
            report.id = Guid.NewGuid().ToString().Replace("-", "").ToLowerInvariant();
            report.name = txtName.Text;
            report.defaultDateRange = drpDateRange.SelectedValue;

            ReportHelper.AddCustomReport(report, isUser);

            // The script calls functions on the parent window, so the page must be hosted in a
            // frame that defines them; with isUser the URL ends in
            // frmEditCustomReport.aspx?level=user&customID=<id>, otherwise in
            // frmEditCustomReport.aspx?customID=<id>.
            ClientScript.RegisterClientScriptBlock(GetType(), "UpdateRedirect", "parent.UpdateSection('reload'); parent.UpdateFrame('" + WebPath.VirtualAppPath + "Reports/frmEditCustomReport.aspx?" + (isUser ? "level=user&" : "") + "customID=" + report.id + "');", true);
        }
    }
}
