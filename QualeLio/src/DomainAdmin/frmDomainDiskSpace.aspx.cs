/*
 * Shows per-user disk space for the signed-in administrator's domain as a ranked grid with a total
 * footer and a vertical bar chart. On first load it fills the sort list and hides the chart and
 * stats table. Each report click fetches user statistics from the remote wrapper and converts them
 * into a DataTable plus a running total. That table is sorted by the sort list's value, charted,
 * and bound to the grid. Header sorting keeps a per-grid sort string in ViewState.
 */
using System;
using System.Collections;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using QualeLio.HelperClasses;

using EvbeDex.Web.Controls;
using static EvbeDex.Web.ChartHelper;
using EvbeDex.ZallaLio.Remoting;

using Telerik.WebControls;

namespace QualeLio.DomainAdmin
{
	public class frmDomainDiskSpace : QualeLio.HelperClasses.CustomPage
	{
		protected QualeLio.UserControls.SkinTextImageButton GetReportButton;
		protected EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel1;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel4;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel6;
		protected DropDownList SortList;
		protected CheckBox SortDescendingCheck;
		protected System.Web.UI.HtmlControls.HtmlTable UserStatsTable;
		protected System.Web.UI.WebControls.Image imgUserChart;
		protected HoverGrid HoverGridUser;

		
		override protected void OnInit(EventArgs e)
		{
			// The handlers are attached before base.OnInit, so they are in place before the Load
			// stage runs.
			GetReportButton.Click += new EventHandler(GetReportButton_Click);
			Load += new EventHandler(Page_Load);
			base.OnInit(e);
		}

		private void Page_Load(object sender, EventArgs e)
		{
			// Header texts are set on every request, postbacks included, because grid column
			// header text is not carried between requests here.
			SetLinks();
			if (!IsPostBack) 
			{
				imgUserChart.Visible = false;
				// The list values are sort expressions passed straight to Utility.SortDataTable:
				// "title" sorts by user name, and "spaceused desc" puts the largest users first.
				SortList.Items.Add(new ListItem(PageString("UserName"), "title"));
				SortList.Items.Add(new ListItem(PageString("SpaceUsed"), "spaceused desc"));

				// Index 1 makes "spaceused desc" the default.
				SortList.SelectedIndex = 1;
				
				UserStatsTable.Visible = false;
			}
		}

		public void SetLinks()
		{
			HoverGridUser.Columns[0].HeaderText = PageString("Rank");
			HoverGridUser.Columns[1].HeaderText = PageString("UserName");
			HoverGridUser.Columns[2].HeaderText = PageString("SpaceUsed");
		}

		#region Generate Grids
		/// <summary>
		/// The grid name is trimmed and lower-cased, so a control ID such as "HoverGridUser"
		/// matches the lower-case case label. An unknown name leaves data null and skips the fetch.
		/// </summary>
		StatisticData GenerateDataGrid(string gridName)
		{
			 System.Collections.ArrayList data = null;

			switch (gridName.Trim().ToLowerInvariant())
			{
				case "hovergriduser":
					// The window runs from one day before now to one day after now, less one
					// millisecond. For example, at noon it spans noon yesterday to 11:59:59.999
					// tomorrow.
					data = RemoteWrapper.DomainStatSearchByUser(Global.CurrentUser, Global.CurrentUser.domain, Convert.ToDateTime(System.DateTime.Now.AddDays(-1)), Convert.ToDateTime(DateTime.Now).AddDays(1).AddMilliseconds(-1));
					break;
			}

			StatisticData total;
			System.Data.DataTable dt = GetDataTable(data, out total);
			BindToDataTable(gridName, dt, total, GetSortString(gridName));
			return total;
		}

		void BindToDataTable(string gridName, System.Data.DataTable data, StatisticData total, string sortString)
		{
			// The sort applied is the sort list's selected value. The sortString argument is not
			// read here.
			string mySortString = SortList.SelectedValue;

			int count = data.Rows.Count;
			// An empty result still gets one blank row, so sorting, charting and binding have a
			// row to work on. The grid is then hidden because count was taken first.
			if (count == 0)
				data.Rows.Add(data.NewRow());
			
			data = Utility.SortDataTable(data, mySortString);

			// We made the datatable, now chart
			preGenerateChart(gridName, data, mySortString);

			DataGrid grid = GetGridByName(gridName.ToLowerInvariant());
			grid.DataSource = data;
			if (count > 0)
			{
				SetFooter(grid, total);
				grid.Visible = true;
			}
			else
			{
				ClearFooter(grid);
				grid.Visible = false;
			}

			grid.DataBind();
		}

		#region Chart helpers
		/// <summary>
		/// Any exception from building the chart is swallowed, so the grid is still bound even when
		/// no chart is drawn.
		/// </summary>
		void preGenerateChart(string gridName, System.Data.DataTable data, string sortString)
		{
			try
			{
				BarChartTemplate template = BarChartTemplate.StandardDiskSizeShort;

				switch (gridName.Trim().ToLowerInvariant())
				{
					case "hovergriduser":
					{
						UserStatsTable.Visible = true;
						// The chart always plots the SpaceUsed column, whatever sort was passed
						// in.
						sortString = "SpaceUsed";

						string legend = GlobalString("@SpaceUsed");

						QualeLio.HelperClasses.ChartRendering.Chart.MakeChart(QualeLio.HelperClasses.ChartRendering.ChartTypes.VerticalBar, false, data, "rank", sortString.Split(','), legend.Split(','), imgUserChart, template);
						imgUserChart.Visible = true;
						break;
					}
					
				}
			}
			catch 
			{
			}
		}
		#endregion

		#region Footer helpers
		void ClearFooter(DataGrid grid)
		{
			// With no rows, the rank column is also hidden. SetFooter does not turn it back on.
			grid.Columns[0].Visible = false;
			grid.Columns[0].FooterText = "";
			grid.Columns[1].FooterText = "";
			grid.Columns[2].FooterText = "";
		}

		void SetFooter(DataGrid grid, StatisticData total)
		{
			int i = 0;

			// The footer layout is blank, then the "Total" label, then the summed size formatted
			// in KB.
			grid.Columns[i++].FooterText = "";
			grid.Columns[i++].FooterText = GlobalString("@Total");
			grid.Columns[i].FooterText = Utility.GetStatsString(total.Size, GlobalString("@KB"));
		}

		string GetSortString(string gridName)
		{
			// ViewState keys are per grid, for example "__SortString-hovergriduser". A missing or
			// empty value falls back to "title".
			string temp = ViewState["__SortString-" + gridName.ToLowerInvariant()] as string;
			if (temp != null && temp != String.Empty)
				return temp;
			
			return "title";
		}

		void SetSortString(string gridName, string val)
		{
			// Clicking the same column again toggles descending. A stored "title" plus a click on
			// "title" becomes "title desc". A third click no longer matches ("title desc" is not
			// "title"), so it reverts to "title".
			if (GetSortString(gridName).ToLowerInvariant() == val.ToLowerInvariant())
				ViewState["__SortString-" + gridName.ToLowerInvariant()] = val + " desc";
			else
				ViewState["__SortString-" + gridName.ToLowerInvariant()] = val;
		}
		#endregion

		DataGrid GetGridByName(string name)
		{
			switch (name.Trim().ToLowerInvariant())
			{
				case "hovergriduser":
					return HoverGridUser;
			}

			return null;
		}

		void GenerateDataGrids()
		{
			GenerateDataGrid("hovergriduser");
		}
		#endregion

		#region Data Table Stuff
		DataTable GetDataTable(System.Collections.ICollection stats, out StatisticData totals)
		{
			DataTable data = new DataTable("data");
			DataRow dr;

			data.Columns.Add("Title", typeof(string));
			data.Columns.Add("SpaceUsed", typeof(long));
			data.Columns.Add("SpaceUsedFriendly", typeof(string));

			StatisticData total = new StatisticData();
			foreach (EvbeDex.ZallaLio.Remoting.UserStatistics userStat in stats)
			{
				dr = data.NewRow();
				// The row title is the e-mail's part before the first '@'. An address without '@'
				// is used whole.
				SetDataRow(dr, userStat.Email.Split('@')[0], userStat.StatData);
				data.Rows.Add(dr);
				// The total is accumulated with StatisticData's + operator, starting from a new
				// StatisticData.
				total += userStat.StatData;
			}

			totals = total;
			return data;
		}

		void SetDataRow(DataRow row, string title, StatisticData data)
		{
			row["Title"] = title;
			row["SpaceUsed"] = data.Size;
			row["SpaceUsedFriendly"] = Utility.GetStatsString(data.Size, GlobalString("@KB"));
		}
		#endregion

		private void dgOutput_SortCommand(object sender, DataGridSortCommandEventArgs e) 
		{
			// The sender's control ID is used as the grid name, which GenerateDataGrid and
			// GetGridByName match without regard to case.
			string gridName = ((DataGrid)sender).ID;
			SetSortString(gridName, e.SortExpression);
			GenerateDataGrid(gridName);
		}

		private void frmDomainStatistics_PreRender(object sender, EventArgs e)
		{
		}

		private void GetReportButton_Click(object sender, EventArgs e)
		{
			imgUserChart.Visible = false;

			GenerateDataGrids();
		}
	}
}
