/*
 * Builds a bandwidth report for the current user's domain over a date range taken from two
 * calendars. When the report button is pressed, the range is checked and per-user, per-alias and
 * "other" statistics are fetched from the remote service. Each set becomes a grid with a bar chart
 * and a totals footer. The three group totals then pass back through the same table builder to
 * fill a summary grid. Every grid shares the schema made by GetDataTable, while sort order and
 * chart series follow the sort drop-down. Header text is reset by SetLinks on every request before
 * anything is bound.
 */
using System;
using System.Data;
using System.Drawing;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Collections;
using EvbeDex.ZallaLio;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.Web;
using QualeLio.HelperClasses;
using QualeLio.HelperClasses.ChartRendering;

namespace QualeLio.DomainAdmin
{
	public class frmDomainBandwidth : CustomPage
	{
		#region Level language vars
		/// <summary>
		/// Keys for page-local text; PAGE_Totals heads the summary grid's first two columns and the
		/// three *Total keys title the summary grid's rows.
		/// </summary>
		private const string PAGE_Totals = "Totals";
		private const string PAGE_UserName = "UserName";
		private const string PAGE_ErrorNoDates = "ErrorNoDates";
		private const string PAGE_ErrorBadDate = "ErrorBadDate";
		private const string PAGE_UserTotal = "UserTotal";
		private const string PAGE_AliasTotal = "AliasTotal";
		private const string PAGE_MiscTotal = "MiscTotal";
		private const string PAGE_Total = "Total";
		#endregion

		#region Web Controls
		protected QualeLio.UserControls.SkinTextImageButton GetReportButton;
		protected EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel8;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel1;
		protected QualeLio.UserControls.PopupCalendar calStartDate;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel2;
		protected QualeLio.UserControls.PopupCalendar calEndDate;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel6;
		protected System.Web.UI.WebControls.DropDownList SortList;
		protected System.Web.UI.WebControls.CheckBox SortDescendingCheck;
		protected System.Web.UI.HtmlControls.HtmlGenericControl summarytable;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel3;
		protected EvbeDex.Web.Controls.HoverGrid HoverGridTotals;
		protected System.Web.UI.HtmlControls.HtmlGenericControl UserStatsTable;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel4;
		protected System.Web.UI.WebControls.Image imgUserChart;
		protected EvbeDex.Web.Controls.HoverGrid HoverGridUser;
		protected System.Web.UI.HtmlControls.HtmlGenericControl AliasStatsTable;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel5;
		protected System.Web.UI.WebControls.Image imgAliasChart;
		protected EvbeDex.Web.Controls.HoverGrid HoverGridAlias;
		protected System.Web.UI.HtmlControls.HtmlGenericControl OtherStatsTable;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel7;
		protected System.Web.UI.WebControls.Image imgOtherChart;
		protected EvbeDex.Web.Controls.HoverGrid HoverGridOther;
		#endregion

		#region General Page Events
		protected override void OnInit(EventArgs e)
		{
			// Only the report button and the load handler are wired here, so grid building happens
			// only on the button's postback.
			this.GetReportButton.Click += new EventHandler(this.GetReportButton_Click);
			this.Load += new EventHandler(this.Page_Load);

			base.OnInit(e);
		}

		/// <summary>
		/// Sets the correct header text for the table sort grids.  Each dataset dealt with should have 
		/// these 6 values.  Since the table doesn't actually have headers specified, this is the
		/// only way to have a sorting grid.
		/// </summary>
		public void SetLinks()
		{
			// Spaces become <br> so multi-word headings wrap in narrow columns. Each grid must
			// have at least six columns or indexing throws. The totals grid uses the Totals text
			// for both of its first two headings.
			this.HoverGridTotals.Columns[0].HeaderText = PageString(PAGE_Totals).Replace(" ", "<br>");
			this.HoverGridTotals.Columns[1].HeaderText = PageString(PAGE_Totals).Replace(" ", "<br>");
			this.HoverGridTotals.Columns[2].HeaderText = GlobalString("@BytesReceived").Replace(" ", "<br>");
			this.HoverGridTotals.Columns[3].HeaderText = GlobalString("@BytesSent").Replace(" ", "<br>");
			this.HoverGridTotals.Columns[4].HeaderText = GlobalString("@MessagesReceived").Replace(" ", "<br>");
			this.HoverGridTotals.Columns[5].HeaderText = GlobalString("@MessagesSent").Replace(" ", "<br>");

			this.HoverGridUser.Columns[0].HeaderText = GlobalString("@Rank").Replace(" ", "<br>");
			this.HoverGridUser.Columns[1].HeaderText = GlobalString("@Username").Replace(" ", "<br>");
			this.HoverGridUser.Columns[2].HeaderText = GlobalString("@BytesReceived").Replace(" ", "<br>");
			this.HoverGridUser.Columns[3].HeaderText = GlobalString("@BytesSent").Replace(" ", "<br>");
			this.HoverGridUser.Columns[4].HeaderText = GlobalString("@MessagesReceived").Replace(" ", "<br>");
			this.HoverGridUser.Columns[5].HeaderText = GlobalString("@MessagesSent").Replace(" ", "<br>");

			this.HoverGridAlias.Columns[0].HeaderText = GlobalString("@Rank").Replace(" ", "<br>");
			this.HoverGridAlias.Columns[1].HeaderText = GlobalString("@EmailAddress").Replace(" ", "<br>");
			this.HoverGridAlias.Columns[2].HeaderText = GlobalString("@BytesReceived").Replace(" ", "<br>");
			this.HoverGridAlias.Columns[3].HeaderText = GlobalString("@BytesSent").Replace(" ", "<br>");
			this.HoverGridAlias.Columns[4].HeaderText = GlobalString("@MessagesReceived").Replace(" ", "<br>");
			this.HoverGridAlias.Columns[5].HeaderText = GlobalString("@MessagesSent").Replace(" ", "<br>");

			this.HoverGridOther.Columns[0].HeaderText = GlobalString("@Rank").Replace(" ", "<br>");
			this.HoverGridOther.Columns[1].HeaderText = GlobalString("@EmailAddress").Replace(" ", "<br>");
			this.HoverGridOther.Columns[2].HeaderText = GlobalString("@BytesReceived").Replace(" ", "<br>");
			this.HoverGridOther.Columns[3].HeaderText = GlobalString("@BytesSent").Replace(" ", "<br>");
			this.HoverGridOther.Columns[4].HeaderText = GlobalString("@MessagesReceived").Replace(" ", "<br>");
			this.HoverGridOther.Columns[5].HeaderText = GlobalString("@MessagesSent").Replace(" ", "<br>");
		}
		
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Runs before the postback check so headings are localized on every request, including
			// the one handling the report button.
			this.SetLinks();
			if (!IsPostBack)
			{
                // Values are DataTable sort expressions passed to Utility.SortDataTable and mapped
                // again by preGenerateChart; all but the name option sort descending so the
                // largest figures come first.
                this.SortList.Items.Add(new ListItem(GlobalString("@Username"), "title"));
				this.SortList.Items.Add(new ListItem(GlobalString("@BytesReceived"), "bytesreceived desc"));
				this.SortList.Items.Add(new ListItem(GlobalString("@BytesSent"), "bytessent desc"));
				this.SortList.Items.Add(new ListItem(GlobalString("@MessagesSent"), "messagessent desc"));
				this.SortList.Items.Add(new ListItem(GlobalString("@MessagesReceived"), "messagesreceived desc"));

				// Set sorting and date range controls to default values.  For some reason
				// .Net initializes a limited date range on the calendars if a value isn't specified.
				this.SortList.SelectedIndex = 1;
				// The default range is the last seven days up to today; GenerateDataGrid later
				// extends the end day to its final millisecond.
				this.calStartDate.DateValue = DateTime.Now.Date.AddDays(-(7)).ToShortDateString();
				this.calEndDate.DateValue = DateTime.Now.Date.ToShortDateString();

				// Nothing shows until a report is requested; BindToDataTable later turns each
				// section on only when its grid has real rows.
				this.summarytable.Visible = false;
				this.AliasStatsTable.Visible = false;
				this.UserStatsTable.Visible = false;
				this.OtherStatsTable.Visible = false;
				this.HoverGridTotals.Visible = false;
			}
		}

		private bool VerifyDates()
		{
			DateTime startDate, endDate;
			try
			{
				startDate = DateTime.Parse(this.calStartDate.DateValue);
				endDate = DateTime.Parse(this.calEndDate.DateValue);
			}
			catch
			{
				this.ResultFailure = GlobalString("@ErrorNoDates");
				return false;
			}

			if (startDate > endDate)
			{
				this.calStartDate.DateValue = endDate.ToShortDateString();
				this.calEndDate.DateValue = startDate.ToShortDateString();
				DateTime temp = startDate;
				startDate = endDate;
				endDate = temp;
			}

			// The end date is parsed at midnight, so today always passes while any later day
			// fails; an end of tomorrow gives @ErrorDateInFuture.
			if (endDate > DateTime.Now)
			{
				this.ResultFailure = GlobalString("@ErrorDateInFuture");
				return false;
			}

			return true;
		}

		/// <summary>
		/// Generates and displays a hovergrid based on the given grid name.
		/// </summary>
		/// <param name="gridName">Name of the grid to generate</param>
		private StatisticData GenerateDataGrid(string gridName)
		{
			// Retrieve the correct data for the statistics
			ArrayList statData = null;
			// Each case sends the current user's domain and an inclusive range: the end date plus
			// one day minus one millisecond, so an end of the 10th covers through 23:59:59.999 on
			// the 10th. A name outside these three leaves statData null.
			switch(gridName.Trim().ToLowerInvariant())
			{
                case "hovergriduser":
					statData = RemoteWrapper.DomainStatSearchByUser(
						Global.CurrentUser,
						Global.CurrentUser.domain, 
						Convert.ToDateTime(this.calStartDate.DateValue), 
						Convert.ToDateTime(this.calEndDate.DateValue).AddDays(1).AddMilliseconds(-1));
					break;
                case "hovergridalias":
					statData = RemoteWrapper.DomainStatSearchByAlias(
						Global.CurrentUser,
						Global.CurrentUser.domain, 
						Convert.ToDateTime(this.calStartDate.DateValue), 
						Convert.ToDateTime(this.calEndDate.DateValue).AddDays(1).AddMilliseconds(-1));
					break;
                case "hovergridother":
					statData = RemoteWrapper.DomainStatSearchByOther(
						Global.CurrentUser,
						Global.CurrentUser.domain, 
						Convert.ToDateTime(this.calStartDate.DateValue), 
						Convert.ToDateTime(this.calEndDate.DateValue).AddDays(1).AddMilliseconds(-1));
					break;
			}

			StatisticData totals;
			// The same totals feed this grid's footer and are returned to the caller, which turns
			// them into a summary row.
			DataTable data = this.GetDataTable(statData, out totals);

			this.BindToDataTable(gridName, data, totals, this.GetSortString(gridName));
			
			return totals;
		}
			
		
		/// <summary>
		/// Sorting and the chart series come from the drop-down's current value, so all three
		/// detail grids share one order; the totals grid keeps insertion order of user, alias,
		/// other.
		/// </summary>
		private void BindToDataTable(string gridName, DataTable data, StatisticData total, string sortString)
		{
			//Save selected sort string
			string saveSortme = this.SortList.SelectedValue;

			int actualRowCount = data.Rows.Count;
			// An empty table gets one blank row before binding, while actualRowCount keeps the
			// real count so the footer is cleared and the grid and its section are hidden.
			if (actualRowCount == 0)
				data.Rows.Add(data.NewRow());

			DataGrid grid = this.GetGridByName(gridName.ToLowerInvariant());

			if (grid != this.HoverGridTotals)
				data = Utility.SortDataTable(data, saveSortme);
			
			// preGenerateChart sets section visibility from the padded row count, so the
			// visibility set below is what finally holds.
			this.preGenerateChart(gridName, data, saveSortme);

			grid.DataSource = data;

			if (actualRowCount> 0)
			{
				this.SetFooter(grid, total);
				grid.Visible = true;
			}
			else
			{
				this.ClearFooter(grid);
				grid.Visible = false;
			}

			// Each grid's enclosing section mirrors the grid's own visibility.
			if (grid == this.HoverGridTotals)
				summarytable.Visible = grid.Visible;
			else if (grid == this.HoverGridAlias)
				this.AliasStatsTable.Visible = grid.Visible;
			else if (grid == this.HoverGridUser)
				this.UserStatsTable.Visible = grid.Visible;
			else if (grid == this.HoverGridOther)
				this.OtherStatsTable.Visible = grid.Visible;
			
			// DataBind comes last so the DataSource and footer text set above are in place when
			// rows render.
			grid.DataBind();
		}
		
		/// <summary>
		/// Switches the sort order of the given string, applying a "desc" suffix if it isn't there, or removing it if it is.
		/// </summary>
		/// <param name="s">Sort string to switch sorting on</param>
		/// <returns>new sort string</returns>
		private string SwitchSortOrder(string s)
		{
			// The check ignores case but the result keeps the input's casing: "BytesSent desc"
			// becomes "BytesSent" and "title" becomes "title desc".
			if(s.ToLowerInvariant().EndsWith(" desc"))
				return s.Substring(0, s.Length - (" desc").Length);
			else
				return s + " desc";
		}


		#region old pregenerateChart
		private void preGenerateChart(string gridName, DataTable data, string sortString)
		{			
			// Name and domain-name sorts have no numeric column to plot, so the chart falls back
			// to bytes received.
			if (sortString == "title")
				sortString = "BytesReceived";

			if (sortString == "DomainName")
				sortString = "BytesReceived";

			// Any exception here, including from MakeChart, is swallowed, so a chart failure still
			// lets the grids bind.
			try
			{
				string prettyGridName = sortString;
				// Byte series keep the disk-size template; the message cases switch to the
				// standard template.
				EvbeDex.Web.ChartHelper.BarChartTemplate template = EvbeDex.Web.ChartHelper.BarChartTemplate.StandardDiskSize;
				// Switch the heading to a friendly string to display in the chart footer
				switch (sortString.ToLowerInvariant())
				{
					case "bytesreceived":
						prettyGridName = GlobalString("@BytesReceived");
						break;
					case "bytessent":
						prettyGridName = GlobalString("@BytesSent");
						break;
					case "messagesreceived":
						prettyGridName = GlobalString("@MessagesReceived");
						template = EvbeDex.Web.ChartHelper.BarChartTemplate.Standard;
						break;
					case "messagessent":
						prettyGridName = GlobalString("@MessagesSent");
						template = EvbeDex.Web.ChartHelper.BarChartTemplate.Standard;
						break;
					// Descending choices lose their suffix so that sortString names a DataTable
					// column for the chart series.
					case "bytesreceived desc":
						sortString = "BytesReceived";
						prettyGridName = GlobalString("@BytesReceived");
						break;
					case "bytessent desc":
						sortString = "BytesSent";
						prettyGridName = GlobalString("@BytesSent");
						break;
					case "messagesreceived desc":
						sortString = "MessagesReceived";
						prettyGridName = GlobalString("@MessagesReceived");
						template = EvbeDex.Web.ChartHelper.BarChartTemplate.Standard;
						break;
					case "messagessent desc":
						sortString = "MessagesSent";
						prettyGridName = GlobalString("@MessagesSent");
						template = EvbeDex.Web.ChartHelper.BarChartTemplate.Standard;
						break;
				}
				prettyGridName = prettyGridName + " ";

				// Split(',') turns the single column name and label into one-element arrays,
				// giving a one-series chart; the row count here includes any blank placeholder
				// row.
				switch (gridName.Trim().ToLowerInvariant())
				{
					#region HoverGridUser
                    case "hovergriduser":
						this.UserStatsTable.Visible = data.Rows.Count > 0;
						this.imgUserChart.Visible = data.Rows.Count > 0;
						if (imgUserChart.Visible)
							Chart.MakeChart(ChartTypes.VerticalBar, false, data, "rank", sortString.Split(','), prettyGridName.Split(','), imgUserChart, template);
						break;
					#endregion
					#region HoverGridAlias
                    case "hovergridalias":
						this.AliasStatsTable.Visible = data.Rows.Count > 0;
						this.imgAliasChart.Visible = data.Rows.Count > 0;
						if (imgAliasChart.Visible)
							Chart.MakeChart(ChartTypes.VerticalBar, false, data, "rank", sortString.Split(','), prettyGridName.Split(','), imgAliasChart, template);
						break;
					#endregion
					#region HoverGridOutgoing
                    
                    case "hovergridother":
						this.OtherStatsTable.Visible = data.Rows.Count > 0;
						this.imgOtherChart.Visible = data.Rows.Count > 0;
						if (imgOtherChart.Visible)
							Chart.MakeChart(ChartTypes.VerticalBar, false, data, "rank", sortString.Split(','), prettyGridName.Split(','), imgOtherChart, template);
						break;
					#endregion
				}
			}
			catch
			{
				//Failed to generate chart.
			}
			
		}
		#endregion


		/// <summary>
		/// Clears the footer of the given grid
		/// </summary>
		/// <param name="grid"></param>
		private void ClearFooter(DataGrid grid)
		{
			// Column 0 is hidden in addition to blanking all six footer cells; SetFooter does not
			// make it visible again.
			grid.Columns[0].Visible = false;
			int i = 0;
			grid.Columns[i++].FooterText = "";
			grid.Columns[i++].FooterText = "";
			grid.Columns[i++].FooterText = "";
			grid.Columns[i++].FooterText = "";
			grid.Columns[i++].FooterText = "";
			grid.Columns[i++].FooterText = "";
		}

		/// <summary>
		/// Sets the footer of the given grid with the given total StatisticData object
		/// </summary>
		/// <param name="grid">Grid to set the footer of</param>
		/// <param name="total">Data to use for the footer totals</param>
		private void SetFooter(DataGrid grid, StatisticData total)
		{
			int i = 0;
			grid.Columns[i++].FooterText = "";
			// Column 0 stays blank, column 1 holds the Total label, byte totals use the same KB
			// formatting as the rows, and message counts are plain numbers.
			grid.Columns[i++].FooterText = GlobalString("@Total");
			grid.Columns[i++].FooterText = Utility.GetStatsString(total.BytesReceived, GlobalString("@KB"));
			grid.Columns[i++].FooterText = Utility.GetStatsString(total.BytesSent, GlobalString("@KB"));
			grid.Columns[i++].FooterText = total.MessagesReceived.ToString();
			grid.Columns[i++].FooterText = total.MessagesSent.ToString();
		}

		/// <summary>
		/// Gets the sort string for the given grid from viewstate
		/// </summary>
		/// <param name="gridName">grid to retrieve sort string for</param>
		/// <returns>Sort string stored in viewstate, or "title" if no sort string is stored</returns>
		private string GetSortString(string gridName)
		{
			// The key is "__SortString-" plus the lower-cased grid name; a null or empty stored
			// value yields "title".
			object o = this.ViewState["__SortString-" + gridName.ToLowerInvariant()];
			if(o != null && o.ToString() != String.Empty)
				return (string)this.ViewState["__SortString-" + gridName.ToLowerInvariant()];
			return "title";
		}

		/// <summary>
		/// Stores the given sort string for the given grid into viewstate.  If the value
		/// equals the one already stored, the "desc" suffix is appended to it.
		/// </summary>
		/// <param name="gridName">Name of the relevant grid</param>
		/// <param name="val">Value of the sort string</param>
		private void SetSortString(string gridName, string val)
		{
			// Picking the stored value again toggles to descending: stored "title" with val
			// "Title" stores "Title desc", and a further "Title" stores "Title" because "title
			// desc" no longer matches.
			if(this.GetSortString(gridName).ToLowerInvariant() == val.ToLowerInvariant())
				this.ViewState["__SortString-" + gridName.ToLowerInvariant()] = val + " desc";
			else
				this.ViewState["__SortString-" + gridName.ToLowerInvariant()] = val;
		}

		/// <summary>
		/// Gets the requested HoverGrid object by looking up the requested name
		/// </summary>
		/// <param name="name">Grid to retrieve</param>
		/// <returns>HoverGrid of the corresponding name, or null if no useable name is given</returns>
		private DataGrid GetGridByName(string name)
		{
			// Matching ignores case and surrounding spaces; any other name returns null.
			switch(name.Trim().ToLowerInvariant())
			{
                case "hovergriduser":
					return this.HoverGridUser;
                case "hovergridalias":
					return this.HoverGridAlias;
                case "hovergridother":
					return this.HoverGridOther;
                case "hovergridtotals":
					return this.HoverGridTotals;
			}
			return null;
		}
		#endregion

		#region User defined functions
		
		/// <summary>
		/// Goes through every known relevant grid name and generates it.
		/// </summary>
		private void GenerateDataGrids()
		{
			// An invalid range stops here with ResultFailure set, before any remote call.
			if(!this.VerifyDates())
				return;

			ArrayList totalList = new ArrayList();
			// Runs in order user, alias, other; each call binds its own grid and returns its
			// totals, which become one summary row titled by the page string.
			totalList.Add(new UserStatistics(PageString(PAGE_UserTotal), this.GenerateDataGrid("hovergriduser")));
			totalList.Add(new UserStatistics(PageString(PAGE_AliasTotal), this.GenerateDataGrid("hovergridalias")));
			totalList.Add(new UserStatistics(PageString(PAGE_MiscTotal), this.GenerateDataGrid("hovergridother")));

			StatisticData totals;
			// The summary titles contain no "@", so GetDataTable's split keeps them whole, and the
			// summed totals fill the summary footer.
			DataTable totalsData = this.GetDataTable(totalList, out totals);
			this.BindToDataTable("hovergridtotals", totalsData, totals, "title");

			this.summarytable.Visible = true;
		}

		private DataTable GetDataTable(ICollection stats, out StatisticData totals)
		{
			// Every grid binds to this schema: raw long columns for sorting and charting sit
			// beside preformatted strings for display.
			DataTable data = new DataTable("data");
			data.Columns.Add("Title", typeof(string));
			data.Columns.Add("BytesReceived", typeof(long));
			data.Columns.Add("BytesReceivedFriendly", typeof(string));
			data.Columns.Add("BytesSent", typeof(long));
			data.Columns.Add("BytesSentFriendly", typeof(string));
			data.Columns.Add("MessagesReceived", typeof(long));
			data.Columns.Add("MessagesSent", typeof(long));

			StatisticData total = new StatisticData();
			// Each element must be a UserStatistics or the foreach cast throws; an empty
			// collection gives an empty table and a new, unincremented StatisticData total.
			foreach(UserStatistics u in stats)
			{
				// Create new data row
				DataRow dr = data.NewRow();

				//strip off domain name for title
				this.SetDataRow(dr, u.Email.Split('@')[0], u.StatData);

				//Add row to datatable
				data.Rows.Add(dr);

				// Relies on StatisticData's + operator to accumulate the counters.
				total += u.StatData;
			}
			totals = total;
			return data;
		}

		private void SetDataRow(DataRow row, string title, StatisticData data)
		{
			// A title of "_other" is shown as the localized OtherAddresses text instead.
			if (title == "_other")
				title = PageString("OtherAddresses");
	
			row["Title"] = title;
			row["BytesReceived"] = data.BytesReceived;
			row["BytesReceivedFriendly"] = Utility.GetStatsString(data.BytesReceived, GlobalString("@KB"));
			row["BytesSent"] = data.BytesSent;
			row["BytesSentFriendly"] = Utility.GetStatsString(data.BytesSent, GlobalString("@KB"));
			row["MessagesReceived"] = data.MessagesReceived;
			row["MessagesSent"] = data.MessagesSent;
		}
		#endregion

		#region Web events
		private void dgOutput_SortCommand(object sender, DataGridSortCommandEventArgs e)
		{
			// The sending grid's ID serves as the grid name, so it must match one of
			// GenerateDataGrid's names ignoring case; only that grid is rebuilt.
			string gridName = ((DataGrid)sender).ID;
			this.SetSortString(gridName, e.SortExpression);
			this.GenerateDataGrid(gridName);
		}

		private void frmDomainStatistics_PreRender(object sender, System.EventArgs e)
		{

		}
		
		private void GetReportButton_Click(object sender, EventArgs e)
		{
			this.GenerateDataGrids();
		}
		#endregion
	}
}
