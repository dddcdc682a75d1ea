/*
 * Renders up to three charts of the saved report named by the "view" query string. On first load
 * it fills each chart's time-span dropdown and start date from the chart's stored settings and
 * draws it. The Refresh button redraws each chart with the start date and span the user chose.
 * CreateChart maps a chart's reporting items to statistic types, turns the span into a date range
 * and sampling step, and fetches the series through the remote wrapper. It then builds one table
 * row per sample, renders a PNG and returns a handler URL that stays valid for thirty minutes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web.UI.WebControls;

using EvbeDex.ZallaLio.Remoting;
using QualeLio.HelperClasses.ChartRendering;
using EvbeDex.Web;
using EvbeDex.Web.Controls;
using EvbeDex.Web.HttpHandlers;
using System.Web;
using System.Drawing;

namespace QualeLio.SystemAdmin.Reports {
	public class frmViewReport : HelperClasses.CustomPage {
        protected QualeLio.UserControls.SkinTextImageButton RefreshImageButton;
    
        protected EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel3;
        protected System.Web.UI.HtmlControls.HtmlTableRow Chart1Row4;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel5;
        protected QualeLio.UserControls.PopupCalendar chart1Start;
        protected System.Web.UI.WebControls.DropDownList ddChart1TimeSpan;
        protected System.Web.UI.HtmlControls.HtmlTableRow Chart2Row4;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel1;
        protected QualeLio.UserControls.PopupCalendar chart2Start;
        protected System.Web.UI.WebControls.DropDownList ddChart2TimeSpan;
        protected System.Web.UI.HtmlControls.HtmlTableRow Chart3Row4;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel2;
        protected QualeLio.UserControls.PopupCalendar chart3Start;
        protected System.Web.UI.WebControls.DropDownList ddChart3TimeSpan;
        protected System.Web.UI.HtmlControls.HtmlTableRow Chart1Row1;
        protected System.Web.UI.WebControls.Label Chart1Label;
        protected System.Web.UI.HtmlControls.HtmlTableRow Chart1Row2;
        protected System.Web.UI.WebControls.Literal Chart1Image;
        protected System.Web.UI.HtmlControls.HtmlTableRow Chart2Row1;
        protected System.Web.UI.WebControls.Label Chart2Label;
        protected System.Web.UI.HtmlControls.HtmlTableRow Chart2Row2;
        protected System.Web.UI.WebControls.Literal Chart2Image;
        protected System.Web.UI.HtmlControls.HtmlTableRow Chart3Row1;
        protected System.Web.UI.WebControls.Label Chart3Label;
        protected System.Web.UI.HtmlControls.HtmlTableRow Chart3Row2;
        protected System.Web.UI.WebControls.Literal Chart3Image;
        protected override void OnInit(EventArgs e) {
            // Registers the charting license with the library's license manager before any chart
            // is built in this request.
            Nevron.Utility.NLicense license = new Nevron.Utility.NLicense("YOUR-NEVRON-LICENSE-KEY");
			Nevron.Utility.NLicenseManager.Instance.SetLicense(license);
			Nevron.Utility.NLicenseManager.Instance.LockLicense = true;

            // The click handler is wired in OnInit so it is attached before the postback event is
            // raised, which happens after Load.
            this.RefreshImageButton.Click += new EventHandler(RefreshImageButton_Click);
            this.Load += new System.EventHandler(this.frmViewReport_Load);
            base.OnInit(e);
        }
		
        
		private void RefreshImageButton_Click(object sender, EventArgs e) {		
			// Same guard as on first load: without a report name there is nothing to draw, so the
			// user is sent back to the report list.
			if(Request.QueryString["view"] == null) {
				Response.Redirect("frmReports.aspx");
				return;
			}
            string reportName = Request.QueryString["view"];
            ReportingReport rr = HelperClasses.RemoteWrapper.GetReport(Global.CurrentUser, reportName);
            // At most three charts are shown, and any further charts in the report are ignored.
            // Each block reads the user's posted start date and span. DateTime.Parse uses the
            // current culture, which matches the ToShortDateString text written on first load.
            // Enum.Parse succeeds because the dropdown values are the enum names.
            if (rr.charts.Count> 0 ) {
				Chart1Row1.Visible = true;
				Chart1Row2.Visible = true;
				Chart1Label.Text = String.Format(PageString("ChartNum"), "1", rr.charts[0].name);
                // When CreateChart returns an empty string the literal still emits an img tag,
                // only with an empty src.
                Chart1Image.Text = String.Format("<img src=\"{0}\">", CreateChart(rr.charts[0], DateTime.Parse(chart1Start.DateValue), (ReportingTimeSpan)Enum.Parse(typeof(ReportingTimeSpan), ddChart1TimeSpan.SelectedValue)));

			}
			if (rr.charts.Count> 1 ) {
				Chart2Row1.Visible = true;
				Chart2Row2.Visible = true;
				Chart2Label.Text = String.Format(PageString("ChartNum"), "2", rr.charts[1].name);
				Chart2Image.Text = String.Format("<img src=\"{0}\">", CreateChart(rr.charts[1], DateTime.Parse(chart2Start.DateValue), (ReportingTimeSpan)Enum.Parse(typeof(ReportingTimeSpan), ddChart2TimeSpan.SelectedValue)));

			}
			if (rr.charts.Count> 2 ) {
				Chart3Row1.Visible = true;
				Chart3Row2.Visible = true;
				Chart3Label.Text = String.Format(PageString("ChartNum"), "3", rr.charts[2].name);
				Chart3Image.Text = String.Format("<img src=\"{0}\">", CreateChart(rr.charts[2], DateTime.Parse(chart3Start.DateValue), (ReportingTimeSpan)Enum.Parse(typeof(ReportingTimeSpan), ddChart3TimeSpan.SelectedValue)));
			}
		}

        /// <summary>
        /// Returns the URL of a rendered PNG for one chart, or an empty string when the service
        /// returns no series or the series have no values. The start date may be moved to the first
        /// of the month or the previous Sunday depending on the span.
        /// </summary>
        private string CreateChart(ReportingChart rc, DateTime date, ReportingTimeSpan rot) {
           System.Data.DataTable dt = new DataTable("data");
            // The table starts with a row index and a timestamp column; one Int32 column per
            // reporting item is added in the loop below.
            dt.Columns.Add("index", typeof(Int32));
            dt.Columns.Add("dt", typeof(DateTime));
            
        	StatisticData2Request sr = new StatisticData2Request();
			List<StatisticData2Type> types = new List<StatisticData2Type>();
			List<string> reportNames = new List<string>();
			List<string> reportTitles = new List<string>();
			List<Color> series = new List<Color>();
			// Each item adds a column, a series color, a column name and a localized title in the
			// same order, so the four lists line up by position when they are passed to
			// SeriesColors and FillChart.
			foreach(ReportingItem ri in rc.reports) {
				dt.Columns.Add(ri.type.ToString(), typeof(Int32));
				// The stored color is parsed as a decimal integer and used as a packed ARGB value.
				series.Add(Color.FromArgb(Int32.Parse(ri.color)));
				reportNames.Add(ri.type.ToString());
				reportTitles.Add(PageString(ri.type.ToString()));

				// Each reporting item maps to the statistic type of the same name; an item with no
				// case still gets a table column but requests no statistic.
				switch(ri.type) {
					case ReportingItems.DispatcherConnections:
						types.Add(StatisticData2Type.DispatcherConnections);
						break;
					case ReportingItems.DispatcherMails:
						types.Add(StatisticData2Type.DispatcherMails);
						break;
					case ReportingItems.DispatcherSizes:
						types.Add(StatisticData2Type.DispatcherSizes);
						break;
					case ReportingItems.AntivirusInstalls:
						types.Add(StatisticData2Type.AntivirusInstalls);
						break;
					case ReportingItems.AntivirusMails:
						types.Add(StatisticData2Type.AntivirusMails);
						break;
					case ReportingItems.AntivirusSizes:
						types.Add(StatisticData2Type.AntivirusSizes);
						break;
					case ReportingItems.AntivirusThreats:
						types.Add(StatisticData2Type.AntivirusThreats);
						break;
					case ReportingItems.SpamMails:
						types.Add(StatisticData2Type.SpamMails);
						break;
					case ReportingItems.SpamSizes:
						types.Add(StatisticData2Type.SpamSizes);
						break;
					case ReportingItems.DeliveryAttempts:
						types.Add(StatisticData2Type.DeliveryAttempts);
						break;
					case ReportingItems.DeliveryCompleted:
						types.Add(StatisticData2Type.DeliveryCompleted);
						break;
					case ReportingItems.DeliverySizes:
						types.Add(StatisticData2Type.DeliverySizes);
						break;
					case ReportingItems.SMTPConnections:
						types.Add(StatisticData2Type.SMTPConnections);
						break;
					case ReportingItems.SMTPMails:
						types.Add(StatisticData2Type.SMTPMails);
						break;
					case ReportingItems.POP3Connections:
						types.Add(StatisticData2Type.POP3Connections);
						break;
					case ReportingItems.POP3Commands:
						types.Add(StatisticData2Type.POP3Commands);
						break;
					case ReportingItems.IMAPConnections:
						types.Add(StatisticData2Type.IMAPConnections);
						break;
					case ReportingItems.IMAPCommands:
						types.Add(StatisticData2Type.IMAPCommands);
						break;
					case ReportingItems.AttachmentsScanned:
						types.Add(StatisticData2Type.AttachmentsScanned);
						break;
					case ReportingItems.MessagesScanned:
						types.Add(StatisticData2Type.MessagesScanned);
						break;
					case ReportingItems.SpamThreats:
						types.Add(StatisticData2Type.SpamThreats);
						break;
					case ReportingItems.VirusThreats:
						types.Add(StatisticData2Type.VirusThreats);
						break;
					case ReportingItems.WebAudits:
						types.Add(StatisticData2Type.WebAudits);
						break;
					case ReportingItems.SieveConnections:
						types.Add(StatisticData2Type.SieveConnections);
						break;
					case ReportingItems.SieveCommands:
						types.Add(StatisticData2Type.SieveCommands);
						break;
				}
			}
			sr.types = types.ToArray();
			sr.startDate = date;
			
			#region Setup the request size
			// Every span offered in the dropdowns has a case here, and each case sets both the end
			// date and the sampling step.
			switch(rot)
			{
				case ReportingTimeSpan.OneDay:
					// One day in ten-minute steps.
					sr.endDate = sr.startDate.AddDays(1);
					sr.step = StatisticData2Step.TenMinute;
					break;

				case ReportingTimeSpan.OneMonth:
					// Moves the start back to the first of its month by subtracting Day minus one
					// days, for example 17 March minus 16 days gives 1 March.
					sr.startDate = sr.startDate.AddDays(1 + -1 * sr.startDate.Day);
					sr.step = StatisticData2Step.EightHour;
					// The end is the first of the next month; the shared step below takes one
					// day off, so the range runs to the last day of the month (1 March to 31 March).
					sr.endDate = sr.startDate.AddMonths(1);
					break;

				case ReportingTimeSpan.SevenDays:
					// Seven days counted from the chosen date itself, unlike OneWeek below.
					sr.endDate = sr.startDate.AddDays(7);
					sr.step = StatisticData2Step.TwoHour;
					break;

				case ReportingTimeSpan.OneWeek:
					// Walks back one day at a time to the preceding Sunday, or stays put if the
					// date is already a Sunday; for example a Wednesday the 12th moves to Sunday
					// the 9th, and the end becomes the 16th before the shared trim.
					while(sr.startDate.DayOfWeek != DayOfWeek.Sunday)
						sr.startDate = sr.startDate.AddDays(-1);
					sr.endDate = sr.startDate.AddDays(7);
					sr.step = StatisticData2Step.TwoHour;
					break;

				case ReportingTimeSpan.OneYear:
					// A year sampled daily.
					sr.endDate = sr.startDate.AddMonths(12);
					sr.step = StatisticData2Step.Daily;
					break;

				case ReportingTimeSpan.ThirtyDays:
					// Thirty days counted from the chosen date, sampled every eight hours.
					sr.endDate = sr.startDate.AddDays(30);
					sr.step = StatisticData2Step.EightHour;
					break;
			}

			// The same one-day trim applies to every span. SevenDays from 1 March ends on 7 March.
			// OneDay from midnight ends exactly at its own start.
			sr.endDate = sr.endDate.AddDays(-1);
			#endregion
			
            
			StatisticData2[] stats = HelperClasses.RemoteWrapper.GetStats2(Global.CurrentUser, sr);
			// An empty result means nothing to draw, so no image is rendered and the caller gets
			// an empty string.
			if(stats.Length == 0) {
				return "";
			}

			// Create a datatable of data
			int size = stats[0].values.Length;
			// Timestamps are rebuilt locally from the adjusted start date, moving forward one step
			// per row. For example a OneDay chart from midnight gives rows at 00:00, 00:10, 00:20
			// and so on.
			DateTime dtVal = sr.startDate;
			for(int cnt = 0; cnt < size; cnt ++ ) {
				DataRow dr = dt.NewRow();
				dr["index"] = cnt;
				dr["dt"] = dtVal;
				foreach(StatisticData2 sd in stats) {
					// Each value goes into the column named after its statistic type, which
					// matches the reporting item name used for that column because the mapping
					// above is name for name.
					dr[sd.type.ToString()] = sd.values[cnt];
				}
				switch(sr.step) {
					case StatisticData2Step.TenMinute:
						dtVal = dtVal.AddMinutes(10);
						break;
					// No span above chooses Hourly, but the step is still handled here.
					case StatisticData2Step.Hourly:
						dtVal = dtVal.AddHours(1);

						break;
					case StatisticData2Step.TwoHour:
						dtVal = dtVal.AddHours(2);
						break;
					case StatisticData2Step.EightHour:
						dtVal = dtVal.AddHours(8);
						break;
					case StatisticData2Step.Daily:
						dtVal = dtVal.AddDays(1);
						break;
				}
				dt.Rows.Add(dr);
			}

			// Create the graph
			if(dt.Rows.Count > 0) {
				ChartLine myChart = new ChartLine(false);
				myChart.ChartDimensions = new System.Drawing.Size(500, 200);
				myChart.SeriesColors = series.ToArray();
				// Spans longer than a day get month-day labels, for example SevenDays covers six
				// days after the trim. Because of the trim OneDay never exceeds one day, so it
				// gets short time-of-day labels.
				if (sr.endDate.Subtract(sr.startDate).TotalDays > 1)
					myChart.SetLabelMode(ChartBase.LabelModes.Date, "MMM dd");
				else
					myChart.SetLabelMode(ChartBase.LabelModes.Date, "t");
				myChart.SetupChartObject();
				myChart.FillChart(dt, "dt", reportNames.ToArray(), reportTitles.ToArray()); 
				string fileName = myChart.RenderToTempFolder(RenderType.Png);
				// CleanUp runs only after the PNG has been written to the temp folder, and only
				// the returned file name is used after that.
				myChart.CleanUp();
				// A new GUID in "n" form, 32 hex digits without hyphens, is registered with the
				// temp resource handler as the certificate for this file for thirty minutes; the
				// URL carries both the file name and that certificate.
				Guid fileCookie = Guid.NewGuid();
				string fileCookieName = fileCookie.ToString("n");
				TempResourceHandler.RegisterCert(fileName, fileCookieName, new TimeSpan(0, 30, 0));
				return WebPath.VirtualAppPath + "TempResourceHandler.ashx?file=" + fileName + "&cert=" + fileCookieName;
			}

			return "";
		}
        

        /// <summary>
        /// Only a first load fills the dropdowns and draws the charts; on postback the Refresh
        /// click handler redraws them from the user's choices.
        /// </summary>
        private void frmViewReport_Load(object sender, System.EventArgs e) {
			if(!IsPostBack) {
				if(Request.QueryString["view"] == null) {
					Response.Redirect("frmReports.aspx");
					return;
				}
                string reportName = Request.QueryString["view"];
                ReportingReport rr = HelperClasses.RemoteWrapper.GetReport(Global.CurrentUser, reportName);
                // Each of the up to three chart blocks below does the same work on its own
                // controls. It fills the span dropdown with the six spans the CreateChart switch
                // handles and preselects the chart's stored span. It then shows the rows, computes
                // a default start date and draws the chart.
                if (rr.charts.Count > 0)
                {
                    ddChart1TimeSpan.Items.Add(new ListItem(GlobalString("@OneDay"), ReportingTimeSpan.OneDay.ToString()));
                    ddChart1TimeSpan.Items.Add(new ListItem(GlobalString("@SevenDays"), ReportingTimeSpan.SevenDays.ToString()));
                    ddChart1TimeSpan.Items.Add(new ListItem(GlobalString("@OneWeek"), ReportingTimeSpan.OneWeek.ToString()));
                    ddChart1TimeSpan.Items.Add(new ListItem(GlobalString("@ThirtyDays"), ReportingTimeSpan.ThirtyDays.ToString()));
                    ddChart1TimeSpan.Items.Add(new ListItem(GlobalString("@OneMonth"), ReportingTimeSpan.OneMonth.ToString()));
                    ddChart1TimeSpan.Items.Add(new ListItem(GlobalString("@OneYear"), ReportingTimeSpan.OneYear.ToString()));
                    // The stored span must be one of the six names just added, because
                    // SelectedValue accepts only a value present in the list.
                    ddChart1TimeSpan.SelectedValue = rr.charts[0].timeSpan.ToString();
                    Chart1Row1.Visible = true;
                    Chart1Row2.Visible = true;
                    Chart1Row4.Visible = true;
                    Chart1Label.Text = String.Format(PageString("ChartNum"), "1", rr.charts[0].name);
                    DateTime st = DateTime.Now.Date;
                    ReportingChart rc = rr.charts[0];
                    // The default start date is today minus the chart's stored offset. For example
                    // Week with offsetTime 2 on 20 May gives 6 May. Year counts as 12 months per
                    // unit, and any other offset type leaves today.
                    switch (rc.offsetType) {
                        case ReportingOffsetType.Day:
                            st = st.AddDays(-1 * rc.offsetTime);
                            break;
                        case ReportingOffsetType.Month:
                            st = st.AddMonths(-1 * rc.offsetTime);
                            break;
                        case ReportingOffsetType.Week:
                            st = st.AddDays(-7 * rc.offsetTime);
                            break;
                        case ReportingOffsetType.Year:
                            st = st.AddMonths(-12 * rc.offsetTime);
                            break;
                    }
                    // The start date is written to the calendar as a short date so the Refresh
                    // handler can parse it back with DateTime.Parse.
                    chart1Start.DateValue = st.Date.ToShortDateString();
                    Chart1Image.Text = String.Format("<img src=\"{0}\">", CreateChart(rr.charts[0], st, rr.charts[0].timeSpan));
                    
			    }
                // Second chart: same steps as the first block, using the second chart's offset,
                // span and controls.
                if (rr.charts.Count > 1)
                {
                    ddChart2TimeSpan.Items.Add(new ListItem(GlobalString("@OneDay"), ReportingTimeSpan.OneDay.ToString()));
                    ddChart2TimeSpan.Items.Add(new ListItem(GlobalString("@SevenDays"), ReportingTimeSpan.SevenDays.ToString()));
                    ddChart2TimeSpan.Items.Add(new ListItem(GlobalString("@OneWeek"), ReportingTimeSpan.OneWeek.ToString()));
                    ddChart2TimeSpan.Items.Add(new ListItem(GlobalString("@ThirtyDays"), ReportingTimeSpan.ThirtyDays.ToString()));
                    ddChart2TimeSpan.Items.Add(new ListItem(GlobalString("@OneMonth"), ReportingTimeSpan.OneMonth.ToString()));
                    ddChart2TimeSpan.Items.Add(new ListItem(GlobalString("@OneYear"), ReportingTimeSpan.OneYear.ToString()));
                    ddChart2TimeSpan.SelectedValue = rr.charts[1].timeSpan.ToString();
                    Chart2Row1.Visible = true;
                    Chart2Row2.Visible = true;
                    Chart2Row4.Visible = true;
                    DateTime st = DateTime.Now.Date;
                    ReportingChart rc = rr.charts[1];
                    switch (rc.offsetType) {
                        case ReportingOffsetType.Day:
                            st = st.AddDays(-1 * rc.offsetTime);
                            break;
                        case ReportingOffsetType.Month:
                            st = st.AddMonths(-1 * rc.offsetTime);
                            break;
                        case ReportingOffsetType.Week:
                            st = st.AddDays(-7 * rc.offsetTime);
                            break;
                        case ReportingOffsetType.Year:
                            st = st.AddMonths(-12 * rc.offsetTime);
                            break;
                    }
                    // Stored so a later Refresh parses this date rather than recomputing the
                    // offset.
                    chart2Start.DateValue = st.Date.ToShortDateString();
                    Chart2Label.Text = String.Format(PageString("ChartNum"), "2", rr.charts[1].name);
                    Chart2Image.Text = String.Format("<img src=\"{0}\">", CreateChart(rr.charts[1], st, rr.charts[1].timeSpan));

			    }
                // Third chart: same steps again; charts beyond the third are never shown.
                if (rr.charts.Count > 2)
                {
                    ddChart3TimeSpan.Items.Add(new ListItem(GlobalString("@OneDay"), ReportingTimeSpan.OneDay.ToString()));
                    ddChart3TimeSpan.Items.Add(new ListItem(GlobalString("@SevenDays"), ReportingTimeSpan.SevenDays.ToString()));
                    ddChart3TimeSpan.Items.Add(new ListItem(GlobalString("@OneWeek"), ReportingTimeSpan.OneWeek.ToString()));
                    ddChart3TimeSpan.Items.Add(new ListItem(GlobalString("@ThirtyDays"), ReportingTimeSpan.ThirtyDays.ToString()));
                    ddChart3TimeSpan.Items.Add(new ListItem(GlobalString("@OneMonth"), ReportingTimeSpan.OneMonth.ToString()));
                    ddChart3TimeSpan.Items.Add(new ListItem(GlobalString("@OneYear"), ReportingTimeSpan.OneYear.ToString()));
                    ddChart3TimeSpan.SelectedValue = rr.charts[2].timeSpan.ToString();
                    Chart3Row1.Visible = true;
                    Chart3Row2.Visible = true;
                    Chart3Row4.Visible = true;
                    DateTime st = DateTime.Now.Date;
                    ReportingChart rc = rr.charts[2];
                    switch (rc.offsetType) {
                        case ReportingOffsetType.Day:
                            st = st.AddDays(-1 * rc.offsetTime);
                            break;
                        case ReportingOffsetType.Month:
                            st = st.AddMonths(-1 * rc.offsetTime);
                            break;
                        case ReportingOffsetType.Week:
                            st = st.AddDays(-7 * rc.offsetTime);
                            break;
                        case ReportingOffsetType.Year:
                            st = st.AddMonths(-12 * rc.offsetTime);
                            break;
                    }
                    // Stored so a later Refresh parses this date rather than recomputing the
                    // offset.
                    chart3Start.DateValue = st.Date.ToShortDateString();
                    Chart3Label.Text = String.Format(PageString("ChartNum"), "3", rr.charts[2].name);
                    Chart3Image.Text = String.Format("<img src=\"{0}\">", CreateChart(rr.charts[2], st, rr.charts[2].timeSpan));
			    }
			}
		}
	}
}
