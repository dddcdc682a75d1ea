/*
 * Drives the page that names a custom report, picks its default date range and lists the report
 * items it holds. Page_Load reads the report id, the "level" flag and tab hints from the query
 * string, fills the controls and builds the item grid when an id is present. SaveCustomReport is
 * the one path that writes the report's name and date range, and the Add and Edit buttons call it
 * before redirecting to the item editor. Delete rewrites the stored item array and rebuilds the
 * grid. Every helper call passes isUser, so the same page edits either user-level or shared
 * reports.
 */
using System;
using System.Linq;
using System.Net.Mail;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using QualeLio.HelperClasses;
using EvbeDex.HyperControls;
using Telerik.WebControls;
using System.Collections.Generic;
using EvbeDex.Reports;
using EvbeDex.ReportEngine;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.Web;


namespace QualeLio.Reports
{
    public partial class frmEditCustomReport : CustomPage
    {
        /// <summary>
        /// Holds the query-string id, or a fresh 32-character lowercase hex GUID when none is
        /// given. It is reassigned on every request, so a new report is saved under the id minted
        /// in that same request.
        /// </summary>
        private string customId = String.Empty;

        /// <summary>
        /// True only when the "level" query value is exactly "user" (case-sensitive); any other
        /// value or no value gives false.
        /// </summary>
        public bool isUser
        {
            get
            {
                if ((!String.IsNullOrEmpty(Request.QueryString["level"]) &&
                      Request.QueryString["level"] == "user"))
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Runs the enterprise redirect check before any control is touched. Tabs and the context
        /// menu are wired on every request, while the dropdown is filled only on the first load and
        /// kept in view state after that.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            ReportHelper.RedirectIfNotEnterprise(isUser);

            Title = GlobalString("@CustomReports");

            CustomReport crpt;

            if (Request.QueryString["customId"] != null)
            {
                customId = Request.QueryString["customId"];
            }
            else
                customId = Guid.NewGuid().ToString("N").ToLowerInvariant();

            RadHelper.Setup(TabStrip, null, this);
            TabStrip.MultiPageID = MP1.UniqueID;

            HyperContextMenu1.CreateMenu(HyperGrid1,
                                null,
                                EditIcon,
                                DeleteIcon);

            if (!IsPostBack)
            {
                //setup the Date range droptdown
                drpDateRange.Items.Add(new ListItem(GlobalString("@Today"), "Today"));
                drpDateRange.Items.Add(new ListItem(GlobalString("@Yesterday"), "Yesterday"));
                drpDateRange.Items.Add(new ListItem(GlobalString("@Last7Days"), "Last7Days"));
                drpDateRange.Items.Add(new ListItem(GlobalString("@Last30Days"), "Last30Days"));
                drpDateRange.Items.Add(new ListItem(GlobalString("@WeekToDate"), "WeekToDate"));
                drpDateRange.Items.Add(new ListItem(GlobalString("@MonthToDate"), "MonthToDate"));
                drpDateRange.Items.Add(new ListItem(GlobalString("@QuarterToDate"), "QuarterToDate"));
                drpDateRange.Items.Add(new ListItem(GlobalString("@YearToDate"), "YearToDate"));
                drpDateRange.Items.Add(new ListItem(GlobalString("@LastWeek"), "LastWeek"));
                drpDateRange.Items.Add(new ListItem(GlobalString("@LastMonth"), "LastMonth"));
                drpDateRange.Items.Add(new ListItem(GlobalString("@LastQuarter"), "LastQuarter"));
                drpDateRange.Items.Add(new ListItem(GlobalString("@LastYear"), "LastYear"));
                // Index 2 is "Last7Days", the default for a new report; an existing report
                // overrides it with its stored range just below.
                drpDateRange.SelectedIndex = 2;

                //see if this is an existing report or not and set the values
                if (Request.QueryString["customID"] != null)
                {
                    crpt = ReportHelper.GetCustomReport(Request.QueryString["customID"], isUser);
                    txtName.Text = crpt.name;
                    drpDateRange.SelectedValue = crpt.defaultDateRange;
                }
            }

            // Tab and page index 1 show the report-item list, and index 0 shows the name and
            // date-range fields. The two controls are always set together so the tab and its page
            // stay in step.
            if (Request.QueryString["addedItem"] != null)
            {
                TabStrip.SelectedIndex = 1;
                MP1.SelectedIndex = 1;
            }
            else
            {
                TabStrip.SelectedIndex = 0;
                MP1.SelectedIndex = 0;
            }

            if (Request.QueryString["refresh"] != null)
            {
                Response.Write("<script language='javascript'>\r\n" +
                "                        parent.UpdateSection('reload');\r\n" +
                "                        //UpdateFrame('/Reports/frmEditCustomReport.aspx?" + (isUser ? "level=user&" : "") + "customID=" + EncodeQueryValue((string)Request.QueryString["customID"]) + "');</script>");
            }

            if (Request.QueryString["customId"] != null)
            {
                GenerateGrid();
            }
        }


        /// <summary>
        /// Clears and rebuilds the grid columns before each bind. The URL column's {0} is replaced
        /// by each row's ID, and double-clicking a row opens that item in the item editor. The
        /// checkbox column fills CheckedRows, which the Edit and Delete handlers read.
        /// </summary>
        public void SetupGrid()
        {
            ShowGridFooter = true;

            HyperGrid1.Columns.Clear();
            HGUrlColumn urlColumn = new HGUrlColumn("ID", WebPath.VirtualAppPath + "Reports/frmEditCustomReportItem.aspx?" + (isUser ? "level=user&" : "") + "edit=true&customItemID={0}&customID=" + EncodeQueryValue(Request.QueryString["customID"]) + "&PageSrc=" + EncodeQueryValue(Request.QueryString["customID"]) + "");
            HyperGrid1.Columns.Add(urlColumn);
            HyperGrid1.DoubleClickUrlColumn = urlColumn;
            HyperGrid1.Columns.Add(new HGCheckBoxColumn("ID"));
            HyperGrid1.Columns.Add(new HGDataColumn("Name", PageString("ReportItemName")));
            HyperGrid1.Columns.Add(new HGDataColumn("ReportItemName", GlobalString("@ReportItem")));
        }

        /// <summary>
        /// Flat row shape for the grid; the ID, Name and ReportItemName properties match the
        /// data-field names of the columns built in SetupGrid.
        /// </summary>
        public class ModifiedReportItem
        {
            private string id;

            public string ID
            {
                get { return id; }
                set { id = value; }
            }

            private string name;

            public string Name
            {
                get { return name; }
                set { name = value; }
            }
            private string reportItemName;

            public string ReportItemName
            {
                get { return reportItemName; }
                set { reportItemName = value; }
            }
        }

        /// <summary>
        /// Reloads the report on each call, so the grid reflects the latest saved state, such as
        /// after a delete. Items that fail CheckViewingSettings are left out of the grid but stay
        /// in the stored report.
        /// </summary>
        public void GenerateGrid()
        {
            SetupGrid();

            CustomReport crpt = ReportHelper.GetCustomReport(Request.QueryString["customID"], isUser);
            List<ModifiedReportItem> newReportItems = new List<ModifiedReportItem>();
            ModifiedReportItem ri;
            foreach (CustomReportItem item in crpt.reportItems)
            {
                if (ReportHelper.CheckViewingSettings(item.idReport))
                {
                    ri = new ModifiedReportItem();
                    ri.ID = item.id;
                    ri.Name = item.name;
                    ri.ReportItemName = ReportingEngine.GetReportTitle(item.idReport);
                    newReportItems.Add(ri);
                }
            }

            HyperGrid1.QuickBind(newReportItems);
        }

        protected void HyperGrid1_RegenerateGrid(object sender, EventArgs args)
        {
            if (Request.QueryString["customId"] != null)
            {
                GenerateGrid();
            }
        }

        protected void SaveIcon_Click(object sender, EventArgs e)
        {
            if (SaveCustomReport())
            {
                ClientScript.RegisterClientScriptBlock(GetType(), "SaveUpdateRedirect", "parent.UpdateFrame('" + WebPath.VirtualAppPath + "Reports/frmViewReport.aspx?" + (isUser ? "level=user&" : "") + "customID=" + EncodeQueryValue(customId) + "&PageSrc=" + EncodeQueryValue(customId) + "'); parent.UpdateSection('reload');", true);
            }
        }

        /// <summary>
        /// A null value becomes an empty string. UrlEncode leaves apostrophes as they are, so they
        /// are replaced by hand so the value cannot end a single-quoted script string. For example,
        /// "a b'c" becomes "a+b%27c".
        /// </summary>
        private static string EncodeQueryValue(string value)
        {
            return HttpUtility.UrlEncode(value ?? String.Empty).Replace("'", "%27");
        }


        /// <summary>
        /// Returns false and shows the first tab with an error when the trimmed name is empty; the
        /// name is otherwise stored untrimmed. An existing report is loaded and only its name and
        /// date range are changed, so its items are kept. Without a query id, a new report is added
        /// under customId.
        /// </summary>
        private bool SaveCustomReport()
        {
            if (txtName.Text.Trim() == "")
            {
                TabStrip.SelectedIndex = 0;
                MP1.SelectedIndex = 0;
                ResultFailure = PageString("NoNameText");
                return false;
            }

            if (Request.QueryString["customID"] != null)
            {
                CustomReport crpt = ReportHelper.GetCustomReport(Request.QueryString["customID"], isUser);
                crpt.name = txtName.Text;
                crpt.defaultDateRange = drpDateRange.SelectedValue;
                ReportHelper.UpdateCustomReport(crpt, isUser);
            }
            else
            {
                ReportHelper.AddCustomReport(new CustomReport() { name = txtName.Text, id = customId, defaultDateRange = drpDateRange.SelectedValue }, isUser);
            }

            return true;

        }

        /// <summary>
        /// Saves first so that a brand-new report exists before the item editor is opened for it.
        /// </summary>
        protected void AddIcon_Click(object sender, EventArgs e)
        {
            if (SaveCustomReport())
            {
                Response.Redirect(WebPath.VirtualAppPath + "Reports/frmEditCustomReportItem.aspx?" + (isUser ? "level=user&" : "") + "customID=" + customId + "&updateLeft=true&PageSrc=" + customId);
            }
        }

        protected void EditIcon_Click(object sender, EventArgs e)
        {
            // Only the first checked row is edited. With nothing checked, the handler just
            // switches to the item tab without saving.
            if (HyperGrid1.CheckedRows.Count > 0)
            {
                if (SaveCustomReport())
                {
                    string url = string.Format(WebPath.VirtualAppPath + "Reports/frmEditCustomReportItem.aspx?" + (isUser ? "level=user&" : "") + "edit=true&customItemID={0}&customID={1}&PageSrc={1}", HyperGrid1.CheckedRows[0], customId);
                    Response.Redirect(url + "&updateLeft=true");
                }
            }
            else
            {
                TabStrip.SelectedIndex = 1;
                MP1.SelectedIndex = 1;
            }

        }

        /// <summary>
        /// Keeps every stored item whose id is not among the checked rows; if no row is checked,
        /// the same items are written back unchanged. A report with no items is left alone and
        /// nothing is saved or rebound.
        /// </summary>
        protected void DeleteIcon_Click(object sender, EventArgs e)
        {
            CustomReport crpt = ReportHelper.GetCustomReport(Request.QueryString["customID"], isUser);
            List<CustomReportItem> newReportItems = new List<CustomReportItem>();
            if (crpt.reportItems.Length > 0)
            {
                for (int i = 0; i < crpt.reportItems.Length; i++)
                {
                    bool isChecked = false;
                    foreach (string id in HyperGrid1.CheckedRows)
                    {
                        if (crpt.reportItems[i].id == id)
                        {
                            isChecked = true;
                        }
                    }
                    if (!isChecked)
                    {
                        newReportItems.Add(crpt.reportItems[i]);
                    }
                }

                TabStrip.SelectedIndex = 1;
                MP1.SelectedIndex = 1;

                crpt.reportItems = newReportItems.ToArray();

                ReportHelper.UpdateCustomReport(crpt, isUser);
                GenerateGrid();
            }
        }

        /// <summary>
        /// Gives the query-string id, or an empty string when it is absent, unlike customId, which
        /// falls back to a new GUID.
        /// </summary>
        public string CustomID
        {
            get
            {
                if (Request.QueryString["customId"] != null)
                {
                    return Request.QueryString["customId"];

                }
                else
                    return "";

            }
        }

    }
}
