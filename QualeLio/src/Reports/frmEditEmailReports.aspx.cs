/*
 * Lists the scheduled email reports for either the user level or the default level, and lets the
 * user create, delete and send them. The "level" query string decides the level, and every helper
 * call and generated URL passes that same level along. GenerateGrid rebuilds the columns and
 * rebinds the rows. It runs on the first request and after every action, but not on other
 * postbacks. Send stores the checked IDs in session state and then registers a script that opens a
 * confirmation popup. While the grid is built, any email report whose custom report no longer
 * exists is deleted.
 */
namespace QualeLio.Reports
{
    using EvbeDex.HyperControls;
    using EvbeDex.Reports;
    using EvbeDex.ZallaLio.Remoting;
    using EvbeDex.Web.Controls;
    using EvbeDex.Web;
    using QualeLio.HelperClasses;
    using System;
    using System.Collections.Generic;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    public class frmEditEmailReports : CustomPage
    {
        protected UpdatePanel UpdatePanel3;
        protected ButtonBarIcon NewIcon;
        protected ButtonBarIcon SendIcon;
        protected ButtonBarEditIcon EditIcon;
        protected ButtonBarDeleteIcon DeleteIcon;
        protected HyperContextMenu HyperContextMenu1;
        protected UpdatePanel UpdatePanel1;
        protected HyperGrid HyperGrid1;
        protected UpdatePanel UpdatePanel2;
        protected HyperPager HyperPager1;

        /// <summary>
        /// Flat row shape for the grid, with all values held as strings, so the report frequency is
        /// shown through its ToString text.
        /// </summary>
        private class ModifiedEmailReport
        {
            private string id;
            private string subject;
            private string reportItem;
            private string dateRange;
            public string ID {
                get{ return id; }
                set{ id = value; }
            }
            
            public string Subject { 
                get{ return subject; }
                set{ subject = value; }
            }

            public string ReportItem { 
                get{ return reportItem; }
                set{ reportItem = value; }
            }

            public string DateRange { 
                get{ return dateRange; }
                set{ dateRange = value; }
            }
        }
        #region Event Handlers
        /// <summary>
        /// The context menu is attached on every request, but the grid is bound only on the first
        /// one. Postbacks rely on the click and regenerate handlers to rebind it.
        /// </summary>
        protected void Page_Load(object sender, System.EventArgs e)
        {
            ReportHelper.RedirectIfNotEnterprise(true);
            Title = GlobalString("@ScheduledEmailReports");
            HyperContextMenu1.CreateMenu(HyperGrid1, null, new object[] {SendIcon, EditIcon, DeleteIcon});
            ShowGridFooter = true;
            if (!IsPostBack)
            {
                GenerateGrid();
            }
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Only an exact, case-sensitive "user" value returns true. A missing or empty value, or
        /// one such as "User" or "admin", yields false.
        /// </summary>
        public bool isUser
        {
            get
            {
                if (string.IsNullOrEmpty(Request.QueryString["level"])) return false;
                if (Request.QueryString["level"] == "user") return true;

                return false;
            }
        }
        #endregion

        #region Methods
        public void SetupGrid()
        {
            // Clearing first keeps repeated GenerateGrid calls from stacking duplicate columns.
            HyperGrid1.Columns.Clear();

            // The ID is substituted for {0}, and the level is passed through so the edit page
            // stays in the same scope. For example, ID 42 at user level gives
            // "Reports/frmEditEmailReport.aspx?emailID=42&level=user".
            var urlCol = new HGUrlColumn("ID", WebPath.VirtualAppPath + "Reports/frmEditEmailReport.aspx?emailID={0}" + (isUser ? "&level=user" : ""));
            HyperGrid1.Columns.Add(urlCol);
            HyperGrid1.DoubleClickUrlColumn = urlCol;

            // The checkbox column is keyed on the same ID, which supplies the values that Delete
            // and Send read from CheckedRows.
            HyperGrid1.Columns.Add(new HGCheckBoxColumn("ID"));
            HyperGrid1.Columns.Add(new HGDataColumn("ReportItem", PageString("ReportItem")));
            HyperGrid1.Columns.Add(new HGDataColumn("Subject", GlobalString("@Subject")));
            var freq = new HGDataColumn("DateRange",GlobalString("@Frequency"));
            freq.HorizontalAlign = HorizontalAlign.Center;
            HyperGrid1.Columns.Add(freq);
        }

        /// <summary>
        /// A report whose custom report is gone from the custom report list is deleted instead of
        /// shown; one that fails to load for another reason is kept, though not listed this time.
        /// </summary>
        public void GenerateGrid()
        {
            SetupGrid();
            EmailReport[] reports = ReportHelper.GetEmailReports(isUser);
            List<ModifiedEmailReport> reportList = new List<ModifiedEmailReport>();
            foreach (EmailReport rep in reports)
            {
                try
                {
                    // The returned report is discarded, and the call is made only so that a
                    // failure sends this row to the catch block.
                    ReportHelper.GetCustomReport(rep.idReport, isUser);
                    ModifiedEmailReport repItem = new ModifiedEmailReport();
                    repItem.ID = rep.id;
                    repItem.Subject = rep.subject;
                    repItem.ReportItem = rep.name;
                    repItem.DateRange = rep.frequency.ToString();
                    reportList.Add(repItem);
                }
                catch
                {
                    // The full custom report list is fetched again for each failing row. The email
                    // report is deleted only when no custom report id matches its idReport.
                    if (!Array.Exists(ReportHelper.GetCustomReports(isUser), c => c.id == rep.idReport))
                        ReportHelper.DeleteEmailReport(rep.id, isUser);
                }
            }
            // An empty list binds an empty grid.
            HyperGrid1.QuickBind<ModifiedEmailReport>(reportList);
        }

        protected void HyperGrid1_RegenerateGrid(object sender, System.EventArgs args)
        {
            GenerateGrid();
        }

        protected void EditIcon_Click(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Each checked ID is deleted one at a time, and the grid is then rebuilt so the removed
        /// rows disappear. With nothing checked, this only rebuilds the grid.
        /// </summary>
        protected void DeleteIcon_Click(object sender, System.EventArgs e)
        {
            foreach (string id in HyperGrid1.CheckedRows)
            {
                ReportHelper.DeleteEmailReport(id, isUser);
            }
            GenerateGrid();
        }

        protected void NewIcon_Click(object sender, System.EventArgs e)
        {
            Response.Redirect(WebPath.VirtualAppPath + "Reports/frmEditEmailReport.aspx" + (isUser ? "?level=user" : ""));
        }

        protected void SendIcon_Click(object sender, System.EventArgs e)
        {
            // The popup is opened only when at least one row is checked. The grid is rebuilt in
            // both branches.
            if (HyperGrid1.CheckedRows.Count > 0)
            {
                // A new list replaces any earlier one, so IDs from a previous send don't carry
                // over.
                EmailIDList = new List<string>();
                foreach (string id in HyperGrid1.CheckedRows)
                {
                    EmailIDList.Add(id);
                }

                GenerateGrid();
                // The script opens a 210 by 380 popup through the parent window's
                // ShowGenericRadWindow function. The popup URL carries the same level flag as the
                // page.
                ScriptManager.RegisterClientScriptBlock(Page, GetType(), "EmailPopup", "var url = \"" + WebPath.VirtualAppPath + "UserControls/Popups/frmEmailConfirm.aspx" + (isUser ? "?level=user" : "") + "\"; window.name = \"GenericWindow\"; parent.ShowGenericRadWindow(url, 210, 380, null);", true);
            }
            else
            {
                GenerateGrid();
            }
        }

        /// <summary>
        /// The list is kept in session state, so the getter returns null until Send has first
        /// stored a list in the current session.
        /// </summary>
        public List<string> EmailIDList
        {
            get { return (List<string>)Session["EmailToSendIDList"]; }
            set { Session["EmailToSendIDList"] = value; }
        }
        #endregion
    }
}
