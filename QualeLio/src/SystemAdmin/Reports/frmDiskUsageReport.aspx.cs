/*
 * Builds a system-admin disk usage report. Clicking the report button loads one year of per-domain
 * statistics into a DataTable, ranks the rows in retrieval order, and sorts them by the chosen
 * column and direction. It then draws a vertical bar chart and binds a grid with a total footer.
 * The grid and chart tables live in session state so they outlive the request, while the running
 * total is only an instance field filled during the same click.
 */
using System;
using System.Collections;
using System.Data;

using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using EvbeDex.ZallaLio.Remoting;
using QualeLio.HelperClasses;

using static EvbeDex.Web.ChartHelper;
using EvbeDex.Web.Controls;

using QualeLio.UserControls;
using QualeLio.HelperClasses.ChartRendering;

namespace QualeLio.SystemAdmin.Reports
{
	public partial class frmDiskUsageReport : CustomPage
	{
        /// <summary>
        /// Sum of StatData.Size over the domains loaded by PopulateData in this request; BindFooter
        /// prints it, so it reads zero unless PopulateData ran first.
        /// </summary>
        private long TotalSpacedUsed;

        /// <summary>
        /// Registers and locks the chart library license before any chart is drawn, then wires the
        /// button, sort and load handlers.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            Nevron.Utility.NLicense oNevronLic1 = new Nevron.Utility.NLicense("YOUR-NEVRON-LICENSE-KEY");
            Nevron.Utility.NLicenseManager.Instance.SetLicense(oNevronLic1);
            Nevron.Utility.NLicenseManager.Instance.LockLicense = true;

            GetReportButton.Click += new EventHandler(GetReportButton_Click);
            HoverGridStats.SortCommand += new DataGridSortCommandEventHandler(HoverGridStats_SortCommand);
            Load += new EventHandler(Page_Load);
            base.OnInit(e);
        }

        /// <summary>
        /// Page Load event handler
        /// </summary>
		private void Page_Load(object sender, EventArgs e)
		{
            HoverGridStats.Columns[0].HeaderText = GlobalString("@Rank");
            HoverGridStats.Columns[1].HeaderText = GlobalString("@DomainName");
            HoverGridStats.Columns[2].HeaderText = GlobalString("@SpaceUsed");

			if(!IsPostBack)
			{                
                SortDescendingCheck.Text = GlobalString("@Descending");

                //setup the sort options
                SortList.Items.Add(new ListItem(GlobalString("@DomainName"), "domainname"));
                // The value carries its own direction suffix; GenerateDataGrid compares it with
                // the checkbox, so index 1 plus Checked=true keeps 'spaceused desc' unchanged.
                SortList.Items.Add(new ListItem(GlobalString("@SpaceUsed"), "spaceused desc"));                
                SortList.SelectedIndex = 1;
                SortDescendingCheck.Checked = true;
			}
		}

        #region methods

        private void PopulateData()
        {
            DataTable dataTable = new DataTable("data");
            dataTable.Columns.Add("rank");
            dataTable.Columns.Add("DomainName");
            dataTable.Columns.Add("viewURL");
            dataTable.Columns.Add(new DataColumn("SpaceUsed", typeof(long)));
            dataTable.Columns.Add(new DataColumn("SpaceUsedFriendly", typeof(string)));

            // Covers exactly one year back from now.
            ArrayList domains = SystemCache.SystemStatSearchByDomain(Global.CurrentUser, DateTime.Now.AddYears(-1), DateTime.Now);

            int rank = 0;
            foreach (DomainStatistics dom in domains)
            {
                DataRow row = dataTable.NewRow();
                // Rank follows the order the statistics were returned, starting at 1, and is not
                // recomputed after later sorting.
                row["rank"] = ++rank;
                row["DomainName"] = dom.Name;
                // The domain name is URL-encoded so names with reserved characters stay a single
                // query value.
                row["viewURL"] = "../frmDomains.aspx?ImpersonateDomain=" + System.Web.HttpUtility.UrlEncode(dom.Name);
                row["SpaceUsed"] = dom.StatData.Size;
                // SpaceUsed keeps the raw long for numeric sorting and charting; SpaceUsedFriendly
                // is the display text with the localized KB label.
                row["SpaceUsedFriendly"] = Utility.GetStatsString(dom.StatData.Size, GlobalString("@KB"));
                dataTable.Rows.Add(row);
                TotalSpacedUsed += dom.StatData.Size;
            }

            // Both session entries point at the same DataTable until the empty case below swaps in
            // a separate chart table.
            ChartTable = dataTable;
            DomainListTable = dataTable;
            
            #region create dummy table, if needed
            // With no domains, the chart gets a one-row placeholder with zero space so it has data
            // to draw, while the grid keeps the empty table.
            if (dataTable.Rows.Count == 0)
            {
                DataTable loDummyList = dataTable.Clone();
                DataRow loRow = loDummyList.NewRow();
                loRow["rank"] = "";
                loRow["DomainName"] = "";
                loRow["SpaceUsed"] = 0;
                loRow["SpaceUsedFriendly"] = "";
                loDummyList.Rows.Add(loRow);

                ChartTable = loDummyList;
            }
            #endregion
        }


		private void GenerateDataGrid()
		{
            GenerateDataGrid(false);
		}

        private void GenerateDataGrid(bool fromBtn)
        {
            // Example: value 'domainname' with Descending checked: true differs from false, so
            // SwitchSortOrder gives 'domainname desc'; 'spaceused desc' with the box unchecked
            // becomes 'spaceused'.
            string sortBy = SortList.SelectedValue;
            if (SortDescendingCheck.Checked != sortBy.EndsWith(" desc"))
                sortBy = SwitchSortOrder(sortBy);

            //sort tables
            DomainListTable = Utility.SortDataTable(DomainListTable, sortBy);
            // The chart table is sorted on its own because it may be the placeholder copy rather
            // than the grid table.
            ChartTable = Utility.SortDataTable(ChartTable, sortBy);
            
            //charts will come first
            if(fromBtn)
                preGenerateChart(ChartTable, "spaceused");
            else
                preGenerateChart(ChartTable, sortBy);
            
            //bind data to datagrid
            HoverGridStats.DataSource = DomainListTable;

            // Footer text must be set before the DataBind call below so the bound footer shows it.
            BindFooter();

            //this must be last!
            HoverGridStats.DataBind();
            ResultsTable.Visible = true;
        }

        private void BindFooter()
        {
            HoverGridStats.Columns[1].FooterText = GlobalString("@Total");
            HoverGridStats.Columns[2].FooterText = Utility.GetStatsString(TotalSpacedUsed, GlobalString("@KB"));
        }

		/// <summary>
		/// Page number kept in view state; reading it needs a prior set, since the stored object is
		/// unboxed directly.
		/// </summary>
		private int CurrentPage
		{
			get
			{
				return (int)ViewState["__PageNum"];
			}
			set
			{
				ViewState["__PageNum"] = value;
			}
		}


		/// <summary>
		/// Defaults to 'DomainName'. Setting the same column again, ignoring case, appends ' desc':
		/// current 'DomainName' plus new 'domainname' gives 'domainname desc'. Every set rebuilds
		/// the grid.
		/// </summary>
		private string SortString
		{
			get
			{
				if(ViewState["__SortString"] == null)
					ViewState["__SortString"] = "DomainName";

				return ViewState["__SortString"].ToString();
			}
			set
			{
				string currValue = (string)ViewState["__SortString"];
				if(currValue != null && value.ToLowerInvariant() == currValue.ToLowerInvariant())
					ViewState["__SortString"] = value + " desc";
				else
					ViewState["__SortString"] = value;

				GenerateDataGrid();
			}
		}

		/// <summary>
		/// Kept in session so loaded data survives postbacks; separate keys let the grid and chart
		/// tables differ.
		/// </summary>
		private DataTable DomainListTable
		{
			get { return (DataTable)Session["__StatsData"]; }
			set { Session["__StatsData"] = value; }
		}
        private DataTable ChartTable
        {
            get { return (DataTable)Session["__ChartData"]; }
            set { Session["__ChartData"] = value; }
        }


		/// <summary>
		/// Example: 'spaceused desc' ends with the five-character ' desc' and becomes 'spaceused';
		/// 'domainname' becomes 'domainname desc'. The suffix check ignores case.
		/// </summary>
		private string SwitchSortOrder(string s)
		{
			if(s.ToLowerInvariant().EndsWith(" desc"))
				return s.Substring(0, s.Length - 5);
			else
				return s + " desc";
		}

        /// <summary>
        /// Chart legend text, rebuilt on each preGenerateChart call.
        /// </summary>
        private string colNameFriendly = "";
        private void preGenerateChart(DataTable data, string sortString)
        {
            // An exact-case 'DomainName' value is replaced by space used as the plotted column.
            if (sortString == "DomainName")
                sortString = "spaceused";

            try
            {
                colNameFriendly = sortString;

                BarChartTemplate template = BarChartTemplate.StandardDiskSizeShort;

                // Both space-used forms get the localized label, and 'spaceused desc' is cut to
                // the bare column name because the value is used as a column list below; other
                // values are plotted and labelled as given.
                switch (sortString.ToLowerInvariant())
                {
                    case "spaceused":
                        colNameFriendly = GlobalString("@SpaceUsed");
                        break;
                    case "spaceused desc":
                        sortString = "SpaceUsed";
                        colNameFriendly = GlobalString("@SpaceUsed");
                        break;
                }

                colNameFriendly = colNameFriendly + " ";

                // Series names and labels are comma-split, and rank forms the x axis; an exception
                // here leaves the image as it was and the grid still binds.
                Chart.MakeChart(ChartTypes.VerticalBar, false, data, "rank", sortString.Split(','), colNameFriendly.Split(','), imgChart, template);
                imgChart.Visible = true;
            }
            catch { }
        }
        #endregion



        #region events
        private void HoverGridStats_SortCommand(object source, DataGridSortCommandEventArgs e)
		{
		}

        /// <summary>
        /// Loads fresh statistics, then passes fromBtn true so the chart plots space used whatever
        /// the sort order.
        /// </summary>
        private void GetReportButton_Click(object sender, EventArgs e)
        {
            PopulateData();
            GenerateDataGrid(true);
        }
        #endregion
    }
}
