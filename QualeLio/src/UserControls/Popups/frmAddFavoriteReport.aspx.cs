namespace QualeLio.UserControls.Popups {
    using System;
    using System.Web;
    using System.Web.UI;
    using System.Web.SessionState;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;
    using EvbeDex.ZallaLio.Remoting;
    using EvbeDex.Reports;
    using EvbeDex.ReportEngine;
    using EvbeDex.Web.Controls;
    using QualeLio.HelperClasses;

    public class frmAddFavoriteReport : CustomPage {
        protected System.Web.UI.WebControls.Label InjectScript;
        protected EvbeDex.Web.Controls.ButtonBarIcon CancelIcon;
        protected EvbeDex.Web.Controls.ButtonBarIcon AddFavoriteButton;
        protected System.Web.UI.WebControls.Label lblResult;

		protected System.Web.UI.WebControls.Label lblID;

		protected GlobalizedLabel lblReportItem;
		protected System.Web.UI.WebControls.Label lblReportItemCont;

		protected GlobalizedLabel lblName;
		protected System.Web.UI.WebControls.TextBox txtName;

		protected GlobalizedLabel lblDateRange;
		protected System.Web.UI.WebControls.DropDownList drpDateRange;

		protected GlobalizedLabel lblRows;
		protected System.Web.UI.WebControls.DropDownList drpRows;

		protected GlobalizedLabel lblSortBy;
		protected System.Web.UI.WebControls.DropDownList drpSortBy;
		protected System.Web.UI.WebControls.DropDownList drpSortOrder;

		protected AutoLabel lblChart;
		protected System.Web.UI.WebControls.DropDownList drpChart;

		protected AutoLabel lblValue1;
		protected System.Web.UI.WebControls.DropDownList drpValue1;

		protected AutoLabel lblValue2;
		protected System.Web.UI.WebControls.DropDownList drpValue2;

		protected AutoLabel lblGroupBy;
		protected System.Web.UI.WebControls.DropDownList drpGroupBy;

		/// <summary>
		/// Only the exact, case-sensitive value "user" selects the user level; a missing, empty or
		/// other value selects system.
		/// </summary>
		public bool isUser {
			get {
				// whether we're customizing a report for system or user
				if (String.IsNullOrEmpty(Request.QueryString["level"]))
					return false;
				if (Request.QueryString["level"] == "user")
					return true;
				return false;
			}
		}

        /// <summary>
        /// The page_load is the main function call when the page loads.  It first rights out the data that will be used in the 
        /// drop down list from the selectable items available through the session.
        /// </summary>
        /// <param name="sender">Sender of the event</param>
        /// <param name="e">Arguments passed from the post</param>
        protected void Page_Load(Object sender, EventArgs e) {
			// Set on every request, postbacks included, so the processing script always sees the
			// data-entry style.
			PopupStyle = PopupType.DataEntry; // set this so the processing script knows how it was called
			AddNoCacheHeadItems();

			if (!IsPostBack) {
				// Throws if reportID is missing from the query string, although the guard further
				// down checks it for null.
				Report R = ReportingEngine.GetReport(Request.QueryString["reportID"].ToString(), null);
				// Each visible option fills its own drop-down and makes it visible. Controls of
				// options the report lacks stay hidden, and the Visible checks below depend on
				// that.
				for (int j = 0; j < R.UsedDefinition.RptOptions.Count; j++) {
					if (R.UsedDefinition.RptOptions[j].Visible) {
                        LoadOptionValues(R, j);
					}
				}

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
				// Index 2 is Last7Days, the third item added above, so reordering the list changes
				// the default.
				drpDateRange.SelectedIndex = 2;
				
				lblReportItemCont.Text = R.UsedDefinition.ReportTitle;
				txtName.Text = R.UsedDefinition.ReportTitle;

				if (drpRows.Visible) {
					// Setting SelectedValue to a value not present in the list throws; the stored
					// default has to be one of the option values.
					drpRows.SelectedValue = ReportUpdater.MaxRows;
				}

				if (drpSortBy.Visible) {
					drpSortBy.SelectedValue = ReportUpdater.Sort;
				}

				if (drpSortOrder.Visible) {
					drpSortOrder.SelectedValue = ReportUpdater.SortOrder;
				}

				if (drpChart.Visible) {
					drpChart.SelectedValue = ReportUpdater.ChartType;
				}

				if (drpValue1.Visible) {
					drpValue1.SelectedValue = ReportUpdater.Value1;
				}

				if (drpValue2.Visible) {
					drpValue2.SelectedValue = ReportUpdater.Value2;
				}

				if (drpGroupBy.Visible) {
					drpGroupBy.SelectedValue = ReportUpdater.GroupBy;
				}

				if (Request.QueryString["reportID"] != null) {
					lblID.Text = Request.QueryString["reportID"];
				}
			}
        }

		/// <summary>
		/// Caller passes the index of an option. The switch runs once per value, adding one list
		/// item each time. Unknown option names add nothing.
		/// </summary>
		private void LoadOptionValues(Report Rpt, int i) {
			for (int j = 0; j < Rpt.UsedDefinition.RptOptions[i].Values.Count; j++) {
				if (Rpt.UsedDefinition.RptOptions[i].Visible) {
					switch (Rpt.UsedDefinition.RptOptions[i].Name) {
						case "MaxRows":
							drpRows.Visible = true;
							lblRows.Visible = true;
							drpRows.Items.Add(Rpt.UsedDefinition.RptOptions[i].Values[j]);
							break;
						case "Sort":
							drpSortBy.Visible = true;
							lblSortBy.Visible = true;
							drpSortBy.Items.Add(new ListItem(ReportingEngine.GetReportTitle(Rpt, Rpt.UsedDefinition.RptOptions[i].Values[j]), Rpt.UsedDefinition.RptOptions[i].Values[j]));
							break;
						case "SortOrder":
							drpSortOrder.Visible = true;
							// The display text is looked up by the value with spaces removed, so
							// "Sort Ascending" uses the key "@SortAscending".
							drpSortOrder.Items.Add(new ListItem(GlobalString("@" + Rpt.UsedDefinition.RptOptions[i].Values[j].Replace(" ", "")), Rpt.UsedDefinition.RptOptions[i].Values[j]));
							break;
						case "Chart":
							drpChart.Visible = true;
							lblChart.Visible = true;
							drpChart.Items.Add(new ListItem(GlobalString("~Reporting_" + Rpt.UsedDefinition.RptOptions[i].Values[j].Replace(" ", "")), Rpt.UsedDefinition.RptOptions[i].Values[j]));
							break;
						case "Value1":
							drpValue1.Visible = true;
							lblValue1.Visible = true;
							drpValue1.Items.Add(new ListItem(ReportingEngine.GetReportTitle(Rpt, Rpt.UsedDefinition.RptOptions[i].Values[j]), Rpt.UsedDefinition.RptOptions[i].Values[j]));
							break;
						case "Value2":
							drpValue2.Visible = true;
							lblValue2.Visible = true;
							drpValue2.Items.Add(new ListItem(ReportingEngine.GetReportTitle(Rpt, Rpt.UsedDefinition.RptOptions[i].Values[j]), Rpt.UsedDefinition.RptOptions[i].Values[j]));
							break;
						case "GroupBy":
							drpGroupBy.Visible = true;
							lblGroupBy.Visible = true;
							drpGroupBy.Items.Add(new ListItem(GlobalString("~Reporting_" + Rpt.UsedDefinition.RptOptions[i].Values[j].Replace(" ", "")), Rpt.UsedDefinition.RptOptions[i].Values[j]));
							break;
					}
				}
			}
		}

      /// <summary>
		/// The OKButton_Click handles the On_Click event for the OK button.  It checks for validity on the
		/// data that will be sent back to the parent window.  The checks should include an error output message, 
		/// this message will  be added to what should be a red font error label on the data entry so that the user is 
		/// aware that what they have done is incorrect and an attempted save of the information will not succeed.
      /// </summary>
      /// <param name="sender">Sender of the event</param>
      /// <param name="e">Arguments passed from the post</param>
		protected void OKButton_Click(object sender, EventArgs e) {
			// On an empty name the drop-downs are refilled from the report before returning.
			// Without this they would render empty on the error postback.
			if (txtName.Text.Trim() == "") {
				ResultFailure = PageString("ErrorFavoriteNoName");
				Report R = ReportingEngine.GetReport(Request.QueryString["reportID"].ToString(), null);
				for (int j = 0; j < R.UsedDefinition.RptOptions.Count; j++) {
					if (R.UsedDefinition.RptOptions[j].Visible) {
						LoadOptionValues(R, j);
					}
				}

				return;
			}
			
			FavoriteReport rpt = new FavoriteReport();
			rpt.idReport = lblID.Text;
			rpt.name = txtName.Text;
			rpt.chartValue1 = drpValue1.SelectedValue;
			rpt.chartValue2 = drpValue2.SelectedValue;
			// The comparison ignores case. When the first chart value is "None" the chart type is
			// forced to "None", whatever is selected.
			if (rpt.chartValue1.ToUpper() != "NONE") {
				rpt.chartType = drpChart.SelectedValue;
			} else {
				rpt.chartType = "None";
			}
			
			rpt.sortBy = drpSortBy.SelectedValue;
			rpt.sortOrder = (ReportUpdater.DetermineDBSortOrder(drpSortOrder.SelectedValue)) ? 1 : 0;
			rpt.defaultDateRange = drpDateRange.SelectedValue;
			// A hidden rows list (a report without the MaxRows option) is stored as 0.
			rpt.rowsToShow = (drpRows.Visible) ? int.Parse(drpRows.SelectedValue) : 0;
			// A hidden group-by list is stored as an empty string rather than its selected value.
			rpt.groupBy = (drpGroupBy.Visible) ? drpGroupBy.SelectedValue : "";

			ReportHelper.AddFavoriteReport(rpt, isUser);
			// The script is injected only after a successful save, so the left bar reloads with
			// the new favourite.
			InjectScript.Text = "<script>ReloadLeftBar();</script>";
        }
   }
}
