namespace QualeLio.SystemAdmin.Reports
{
	#region Using Directives

	using System;
	using System.Data;
	using System.Collections;
	using System.Web;
	using System.Web.Security;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	using Telerik.WebControls;

	using static EvbeDex.Web.ChartHelper;
	using EvbeDex.ZallaLio.Remoting;
	using EvbeDex.Web.Controls;
	using QualeLio.UserControls;
	using QualeLio.HelperClasses;
	using QualeLio.HelperClasses.ChartRendering;
	using Nevron.Chart.WebForm;
	using Nevron.Utility;

	#endregion

	/// <summary>
	/// Page that shows traffic statistics per domain for a date range, as a grid with totals and a chart.
	/// </summary>
	public class frmDomainStatistics : CustomPage
	{

		#region Member Variables

		// Totals for the data bound to the grid. These totals display at the bottom of the grid.
		private long TotalBytesReceived;
		private long TotalBytesSent;
		private long TotalMessagesReceived;
		private long TotalMessagesSent;
		private long TotalSpacedUsed;

		#endregion

		#region Page modifications

		protected SkinTextImageButton GetReportButton;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel1;
		protected PopupCalendar calStartDate;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel2;
		protected PopupCalendar calStopDate;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel4;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel6;
		protected DropDownList SortList;
		protected CheckBox SortDescendingCheck;
		protected HtmlTable ResultsTable;
		protected System.Web.UI.WebControls.Image imgChart;
		protected EvbeDex.Web.Controls.HoverGrid HoverGridStats;
		#endregion

		/// <summary>
		/// Nevron chart protection
		/// </summary>
		/// <param name="e"></param>
		protected override void OnInit(EventArgs e)
		{
			// The chart library is given its license before any chart is built on this page, and
			// the license is locked so later calls cannot replace it.
			Nevron.Utility.NLicense l = new NLicense("NEVRON-LICENSE-KEY-PLACEHOLDER");
			NLicenseManager.Instance.SetLicense(l);
			NLicenseManager.Instance.LockLicense = true;

			// Handlers are wired here rather than in markup, so these lines are what connect the
			// button, Load and PreRender to this class.
			this.GetReportButton.Click += new EventHandler(GetReportButton_Click);
			this.Load += new System.EventHandler(this.Page_Load);
			this.PreRender += new EventHandler(frmDomainStatistics_PreRender);

			base.OnInit(e);
		}

		/// <summary>
		/// Handler for the Load event. Setup of the page.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Headers are set on every request, including postbacks, because column header text is
			// not kept between requests. Spaces become line breaks so long headers wrap in narrow
			// columns.
			this.HoverGridStats.Columns[0].HeaderText = GlobalString("@Rank");
			this.HoverGridStats.Columns[1].HeaderText = GlobalString("@Domain").Replace(" ", "<br>");
			this.HoverGridStats.Columns[2].HeaderText = GlobalString("@BytesReceived").Replace(" ", "<br>");
			this.HoverGridStats.Columns[3].HeaderText = GlobalString("@BytesSent").Replace(" ", "<br>");
			this.HoverGridStats.Columns[4].HeaderText = GlobalString("@MessagesReceived").Replace(" ", "<br>");
			this.HoverGridStats.Columns[5].HeaderText = GlobalString("@MessagesSent").Replace(" ", "<br>");
			
			if (!IsPostBack)
			{
				SortDescendingCheck.Text = GlobalString("@Descending");
				// Setup the sort options
				this.SortList.Items.Add(new ListItem(GlobalString("@DomainName"), "domainname"));
				this.SortList.Items.Add(new ListItem(GlobalString("@BytesReceived"), "bytesreceived desc"));
				this.SortList.Items.Add(new ListItem(GlobalString("@BytesSent"), "bytessent desc"));
				this.SortList.Items.Add(new ListItem(GlobalString("@MessagesReceived"), "messagesreceived desc"));
				this.SortList.Items.Add(new ListItem(GlobalString("@MessagesSent"), "messagessent desc"));
				this.SortList.SelectedIndex = 0;
				SortDescendingCheck.Checked = false;

				// default date values: the last week
				this.calStartDate.DateValue = DateTime.Now.Date.AddDays(-7).ToShortDateString();
				this.calStopDate.DateValue = DateTime.Now.Date.ToShortDateString();
			}
		}

		/// <summary>
		/// Protected method to populate the data and data table. Called when the user requests a new report.
		/// </summary>
		/// <param name="startDate"></param>
		/// <param name="endDate"></param>
		private void PopulateData(DateTime startDate, DateTime endDate)
		{
			DataTable dtOut = new DataTable("data");
			dtOut.Columns.Add("DomainName");
			dtOut.Columns.Add("viewURL");
			dtOut.Columns.Add(new DataColumn("BytesReceived", typeof(long)));
			dtOut.Columns.Add(new DataColumn("BytesReceivedFriendly", typeof(string)));
			dtOut.Columns.Add(new DataColumn("BytesSent", typeof(long)));
			dtOut.Columns.Add(new DataColumn("BytesSentFriendly", typeof(string)));
			dtOut.Columns.Add(new DataColumn("MessagesReceived", typeof(long)));
			dtOut.Columns.Add(new DataColumn("MessagesSent", typeof(long)));
			dtOut.Columns.Add(new DataColumn("SpaceUsed", typeof(long)));
			dtOut.Columns.Add(new DataColumn("SpaceUsedFriendly", typeof(string)));


			// If the stats lookup throws, the empty list stands and the report shows no domains
			// rather than an error.
			ArrayList results = new ArrayList();
			try
			{
				results = SystemCache.SystemStatSearchByDomain(Global.CurrentUser, startDate, endDate);
			}
			catch
			{
			}
			DataRow row;
			foreach (DomainStatistics data in results)
			{
				row = dtOut.NewRow();
				row["DomainName"] = data.Name;
				// The domain name is URL-encoded so names with reserved characters still form a
				// valid query string.
				row["viewURL"] = "../frmDomains.aspx?ImpersonateDomain=" + HttpUtility.UrlEncode(data.Name);
				row["BytesReceived"] = data.StatData.BytesReceived;
				row["BytesReceivedFriendly"] = Utility.GetStatsString(data.StatData.BytesReceived, GlobalString("@KB"));
				row["BytesSent"] = data.StatData.BytesSent;
				row["BytesSentFriendly"] = Utility.GetStatsString(data.StatData.BytesSent, GlobalString("@KB"));
				row["MessagesReceived"] = data.StatData.MessagesReceived;
				row["MessagesSent"] = data.StatData.MessagesSent;
				row["SpaceUsed"] = data.StatData.Size;
				row["SpaceUsedFriendly"] = Utility.GetStatsString(data.StatData.Size, GlobalString("@KB"));
				dtOut.Rows.Add(row);
				// The totals are only ever added to, so they are correct only on a request where
				// PopulateData runs once; on other requests they are zero.
				TotalBytesReceived += data.StatData.BytesReceived;
				TotalBytesSent += data.StatData.BytesSent;
				TotalMessagesReceived += data.StatData.MessagesReceived;
				TotalMessagesSent += data.StatData.MessagesSent;
				TotalSpacedUsed += data.StatData.Size;
			}
			// The table goes into session state, so it outlives this request and is shared by
			// every page of the session that uses the same key.
			this.data = dtOut;
		}

		/// <summary>
		/// Generates the grid using the selected sort.
		/// </summary>
		private void GenerateDataGrid()
		{
			GenerateDataGrid(false);
		}

		/// <summary>
		/// Protected method that does the actual generating of the data and the grid. It applies sort requests and
		/// binds the resulting grid to the page.
		/// </summary>
		/// <param name="fromBtn"></param>
		private void GenerateDataGrid(bool fromBtn)
		{
			string sort = this.SortList.SelectedValue;
			if (this.SortDescendingCheck.Checked != sort.EndsWith(" desc"))
				sort = SwitchSortOrder(sort);

			// check user input with dates
			if (!this.VerifyDates())
				return;

			// gotta have something, otherwise sorting and results messages get all screwy
			if (data.Rows.Count == 0)
				data.Rows.Add(data.NewRow());

			this.data = Utility.SortDataTable(this.data, sort);
			// A fresh report always charts bytes received, whatever sort is selected; other calls
			// chart the selected sort column.
			if (fromBtn)
				preGenerateChart(data, "bytesreceived");
			else
				preGenerateChart(data, sort);
			this.HoverGridStats.DataSource = data;

			// Footer text must be set before DataBind, which renders the footer from the column
			// settings.
			BindFooter();

			// bind the data to the grid
			this.HoverGridStats.DataBind();
		}

		/// <summary>
		/// Bind the footer. This populates the end of the grid with totals.
		/// </summary>
		private void BindFooter()
		{			
			this.HoverGridStats.Columns[1].FooterText = GlobalString("@Total");
			this.HoverGridStats.Columns[2].FooterText = Utility.GetStatsString(this.TotalBytesReceived, GlobalString("@KB"));
			this.HoverGridStats.Columns[3].FooterText = Utility.GetStatsString(this.TotalBytesSent, GlobalString("@KB"));
			this.HoverGridStats.Columns[4].FooterText = this.TotalMessagesReceived.ToString();
			this.HoverGridStats.Columns[5].FooterText = this.TotalMessagesSent.ToString();
		}

		/// <summary>
		/// Saves the current page number in the view state.
		/// </summary>
		int CurrentPage
		{
			get{return (int)this.ViewState["__PageNum"];}
			set{this.ViewState["__PageNum"] = value;}
		}

		/// <summary>
		/// Saves the data table for use later in sorting, etc. The datatable can be 
		/// quite large depending on the data.
		/// </summary>
		DataTable data
		{
			get{return (DataTable)Session["__StatsData"];}
			set{Session["__StatsData"] = value;}
		}

		/// <summary>
		/// Reverses the sort order of the string.
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		private string SwitchSortOrder(string s)
		{
			// Five is the length of " desc". Example: "bytessent desc" becomes "bytessent", and
			// "bytessent" becomes "bytessent desc".
			if (s.ToLowerInvariant().EndsWith(" desc"))
				return s.Substring(0, s.Length - 5);
			else
				return s + " desc";
		}

		/// <summary>
		/// Makes sure no inconsitencies occur on dates
		/// </summary>
		private void SwitchIfNeeded()
		{
			if (DateTime.Parse(this.calStartDate.DateValue) > DateTime.Parse(this.calStopDate.DateValue))
			{
				string hold = this.calStopDate.DateValue;
				this.calStopDate.DateValue = this.calStartDate.DateValue;
				this.calStartDate.DateValue = hold;
			}
		}

		/// <summary>
		/// Verifies that the start and stop dates as entered by the user are correct, and sorts them 
		/// if they are incorrect.
		/// </summary>
		/// <returns></returns>
		private bool VerifyDates()
		{
			DateTime start;
			DateTime stop;
			try
			{
				start = DateTime.Parse(this.calStartDate.DateValue);
				stop = DateTime.Parse(this.calStopDate.DateValue);
			}
			catch
			{
				this.ResultFailure = GlobalString("@ErrorNoDates");

				return false;
			}
			// A reversed range is swapped into order, unless the later-looking start date is
			// itself in the future, which is rejected.
			if (start > stop)
			{
				if (start > DateTime.Now)
				{
					this.ResultFailure = GlobalString("@ErrorDateInFuture");
					return false;
				}

				// switch them
				this.calStartDate.DateValue = stop.ToShortDateString();
				// The swapped dates are written back so the page shows the range that was actually
				// used.
				this.calStopDate.DateValue = start.ToShortDateString();
				DateTime tmp = start;
				start = stop;
				stop = tmp;
			}
			// A stop date of today passes, since it parses to midnight, which is before the
			// current time.
			if (stop > DateTime.Now)
			{
				this.ResultFailure = GlobalString("@ErrorDateInFuture");
				return false;
			}
			return true;
		}
		string colNameFriendly = "";
        /// <summary>
        /// Prepares the data for image generation by removing format data
        /// </summary>
        /// <param name="data">data</param>
        /// <param name="sortString">Sorting type</param>
		private void preGenerateChart(DataTable data, string sortString)
		{
			if (sortString == "DomainName")
				sortString = "BytesReceived";

			try
			{
				colNameFriendly = sortString;

				BarChartTemplate template = BarChartTemplate.StandardDiskSizeShort;
                // setup regular/friendky column names
				switch (sortString.ToLowerInvariant())
				{
					case "bytesreceived":
						colNameFriendly = GlobalString("@BytesReceived");
						break;
					case "bytessent":
						colNameFriendly = GlobalString("@BytesSent");
						break;
					case "messagesreceived":
						colNameFriendly = GlobalString("@MessagesReceived");
						template = BarChartTemplate.Standard;
						break;
					case "messagessent":
						colNameFriendly = GlobalString("@MessagesSent");
						template = BarChartTemplate.Standard;
						break;
					case "spaceused":
						colNameFriendly = GlobalString("@SpaceUsed");
						break;
						// descending
					case "bytesreceived desc":
						sortString = "BytesReceived";
						colNameFriendly = GlobalString("@BytesReceived");
						break;
					case "bytessent desc":
						sortString = "BytesSent";
						colNameFriendly = GlobalString("@BytesSent");
						break;
					case "messagesreceived desc":
						sortString = "MessagesReceived";
						colNameFriendly = GlobalString("@MessagesReceived");
						template = BarChartTemplate.Standard;
						break;
					case "messagessent desc":
						sortString = "MessagesSent";
						colNameFriendly = GlobalString("@MessagesSent");
						template = BarChartTemplate.Standard;
						break;
					case "spaceused desc":
						sortString = "SpaceUsed";
						colNameFriendly = GlobalString("@SpaceUsed");
						break;
				}
				// The trailing space is appended to the chart label.
				colNameFriendly += " ";
				
				// hide the image since it's going to be changed anyway
				imgChart.Visible = false;
				ChartTypes chartType = ChartTypes.VerticalBar;
				bool showAll = false;

				// Both column and label strings are split on commas, so each comma-separated
				// column name is paired with the label at the same position.
				Chart.MakeChart(chartType, showAll, data, "rank", sortString.Split(','), colNameFriendly.Split(','), imgChart, template);
				imgChart.Visible = true;
			}
			catch
			{
			}
		}

		private void frmDomainStatistics_PreRender(object sender, EventArgs e)
		{
			// This runs after binding, so the results table is shown only when the grid has items.
			this.ResultsTable.Visible = this.HoverGridStats.Items.Count > 0;
		}

		private void GetReportButton_Click(object sender, EventArgs e)
		{
			if (!VerifyDates())
				return;

			// The stop date is moved to the last millisecond of that day so the whole day is
			// included. Example: a stop date of the 10th searches up to 23:59:59.999 on the 10th.
			this.PopulateData(DateTime.Parse(calStartDate.DateValue), DateTime.Parse(calStopDate.DateValue).AddDays(1).AddMilliseconds(-1));
			GenerateDataGrid(true);

		}
	}
}
