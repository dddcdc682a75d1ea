/*
 * Admin report page that shows server statistics fetched through RemoteWrapper. On every load,
 * Page_Load sets localized grid headers and then calls LoadInfo. LoadInfo fills the start-time and
 * uptime labels and draws a line chart of thread counts from the ten-minute samples. The chart is
 * saved as a temporary JPEG and served through TempResourceHandler under a random certificate.
 * LoadInfo then binds three grids to DataTables built by GenerateDataMsgs, GenerateDataViruses and
 * GenerateData, with AddRow supplying the average rows for GenerateData.
 * HasEnterpriseFunctionality decides whether LDAP data appears in the chart, the tables and the
 * grid. A failure anywhere in LoadInfo is logged and shown as a page error message.
 */
namespace QualeLio.SystemAdmin.Reports
{
    #region Using Directives

	using System;
	using System.Data;
	using System.Drawing;
	using System.Security.Cryptography;
	using System.Web;
	using System.Web.SessionState;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using EvbeDex.ZallaLio.Remoting;
	using EvbeDex.Web.HttpHandlers;
	using QualeLio.HelperClasses;
	using ChartRendering = QualeLio.HelperClasses.ChartRendering;
	using QualeLio.UserControls;

	using EvbeDex.Common;
	using EvbeDex.Web.Controls;
	using EvbeDex.Web;
	using EvbeDex.ZallaLio;

    #endregion

    public class frmServerStatistics : CustomPage
{
		#region Fields - Protected

		protected SkinTextImageButton GetReportButton;
		protected GlobalizedLabel Globalizedlabel1;
		protected GlobalizedLabel Globalizedlabel5;
		protected Label lblStartTime;
		protected GlobalizedLabel Globalizedlabel6;
		protected Label lblUpTime;
		protected HtmlTable Table2;
		protected GlobalizedLabel Globalizedlabel4;
		protected System.Web.UI.WebControls.Image ThreadsChart;
		protected HoverGrid HoverGridThreads;
		protected HtmlTable Table1;
		protected GlobalizedLabel Globalizedlabel3;
		protected HoverGrid HoverGridMessages;
		protected HtmlTable tblVirusStats;
		protected GlobalizedLabel Globalizedlabel2;
		protected HoverGrid HoverGridVirus;
		#endregion

		#region Construction - Javascript

		private void Page_Load(object sender, EventArgs e)
		{
			HoverGridMessages.Columns[0].HeaderText = GlobalString("@Description");
			HoverGridMessages.Columns[1].HeaderText = PageString("MessagesSent");
			HoverGridMessages.Columns[2].HeaderText = PageString("LocalDelivery");
			HoverGridMessages.Columns[3].HeaderText = PageString("RemoteDelivery");

			HoverGridVirus.Columns[0].HeaderText = GlobalString("@Description");
			HoverGridVirus.Columns[1].HeaderText = PageString("VirusesRemoved");

            HoverGridThreads.Columns[0].HeaderText = GlobalString("@Description");
			// Every space in the header text becomes an HTML line break, so a two-word header such
			// as "Imap Threads" is shown on two lines and the narrow column stays narrow.
			HoverGridThreads.Columns[1].HeaderText = PageString("ImapThreads").Replace(" ", "<br>");
			HoverGridThreads.Columns[2].HeaderText = PageString("PopThreads").Replace(" ", "<br>");
			HoverGridThreads.Columns[3].HeaderText = PageString("SmtpThreads").Replace(" ", "<br>");
			HoverGridThreads.Columns[4].HeaderText = PageString("RelayThreads").Replace(" ", "<br>");
			HoverGridThreads.Columns[5].HeaderText = PageString("LdapThreads").Replace(" ", "<br>");
			HoverGridThreads.Columns[6].HeaderText = PageString("MsgsInSpool").Replace(" ", "<br>");

			// The LDAP column of the threads grid is hidden on the first request when enterprise
			// functionality is absent.
			if (!IsPostBack && !HasEnterpriseFunctionality)
			{
				HoverGridThreads.Columns[5].Visible = false;
			}


			LoadInfo();
		}

		private void LoadInfo()
		{
			try
			{
                // All later labels, the chart and the grids come from this one stats snapshot,
                // except the spool count, traffic statistics and spam settings, which are fetched
                // by separate remote calls.
                ServerStatInfoGroup info = RemoteWrapper.GetStats(Global.CurrentUser);
				lblStartTime.Text = info.LastServiceStart.ToString();
				// Uptime is the current local time minus the last service start, reduced to days,
				// hours and minutes by GetFriendlyTimeSpanString.
				lblUpTime.Text = GetFriendlyTimeSpanString(DateTime.Now - info.LastServiceStart);

				// The image URL is cleared first, so no chart URL is set when there are no samples
				// or when an exception occurs before rendering.
				ThreadsChart.ImageUrl = "";
				DataTable Data = new DataTable();
				Data.Columns.Add("index", typeof(int));
				Data.Columns.Add("dt", typeof(DateTime));
				Data.Columns.Add("dtOEM", typeof(double));
				Data.Columns.Add("dtFmt", typeof(string));
				Data.Columns.Add("SMTPThreads", typeof(int));
				Data.Columns.Add("POPThreads", typeof(int));
				Data.Columns.Add("IMAPThreads", typeof(int));
				Data.Columns.Add("DeliveryThreads", typeof(int));
				Data.Columns.Add("LDAPThreads", typeof(int));
				DateTime dt = DateTime.Now;
				// Walks the samples from last to first and treats the last one as the most recent,
				// stamping it with the current time and stepping 10 minutes back for each earlier
				// sample. With 3 samples, index 2 gets now, index 1 gets now-10 min and index 0
				// gets now-20 min.
				for (int index = info.DataEvery10Minutes.Length - 1; index >= 0; index--)
				{
					DataRow Dr = Data.NewRow();
					Dr["index"] = index;
					Dr["dt"] = dt;
					Dr["dtOEM"] = dt.ToOADate();
					Dr["dtFmt"] = dt.ToShortTimeString();
					Dr["SMTPThreads"] = info.DataEvery10Minutes[index].SmtpThreadCount;
					Dr["POPThreads"] = info.DataEvery10Minutes[index].PopThreadCount;
					Dr["IMAPThreads"] = info.DataEvery10Minutes[index].ImapThreadCount;
					Dr["DeliveryThreads"] = info.DataEvery10Minutes[index].RelayThreadCount;
					Dr["LDAPThreads"] = info.DataEvery10Minutes[index].LDAP_ThreadCount;


					// Each row is inserted at the top, so the reverse walk still leaves the table
					// in oldest-first order: index 0, 1, 2.
					Data.Rows.InsertAt(Dr, 0);

					dt = dt.Subtract(new TimeSpan(0, 0, 10, 0, 0));
				}

				// A chart is drawn only when there is at least one sample.
				if (Data.Rows.Count > 0)
				{
					ChartRendering.ChartLine ChartLine = new QualeLio.HelperClasses.ChartRendering.ChartLine(false);
					ChartLine.ChartDimensions = new System.Drawing.Size(600, 200);
					// Colors are given to series in order, so the fifth color is used only by the
					// LDAP series in the enterprise case.
					ChartLine.SeriesColors = new Color[] { Color.Red, Color.Blue, Color.Green, Color.Black, Color.Orange };
					ChartLine.SetLabelMode(ChartRendering.ChartBase.LabelModes.Date, "t");
					ChartLine.SetupChartObject();
					// The enterprise chart plots five series including LDAP; otherwise only SMTP,
					// POP, IMAP and Delivery are plotted, and the names in the second array become
					// the legend labels.
					if (HasEnterpriseFunctionality)
					    ChartLine.FillChart(Data, "dt", new string[] { "SMTPThreads", "POPThreads", "IMAPThreads", "DeliveryThreads", "LdapThreads" }, new string[] { "SMTP", "POP", "IMAP", "Delivery", "LDAP" });
					else
						ChartLine.FillChart(Data, "dt", new string[] { "SMTPThreads", "POPThreads", "IMAPThreads", "DeliveryThreads" }, new string[] { "SMTP", "POP", "IMAP", "Delivery" });
					// The chart is rendered to a file in the temp folder before the chart object's
					// resources are released by CleanUp.
					string file = ChartLine.RenderToTempFolder(ChartRendering.RenderType.Jpeg);
					ChartLine.CleanUp();
					Guid guid = Guid.NewGuid();
					// The "n" format turns the new GUID into 32 hex digits without hyphens. This
					// value is registered for the file for 30 minutes and passed in the query
					// string, so the handler can match the file to its certificate.
					string cert = guid.ToString("n");
					TempResourceHandler.RegisterCert(file, cert, new TimeSpan(0, 30, 0));
					ThreadsChart.ImageUrl = WebPath.VirtualAppPath + "TempResourceHandler.ashx?file=" + file + "&cert=" + cert;
				}

				HoverGridMessages.DataSource = GenerateDataMsgs(info);
				HoverGridMessages.DataBind();

                // The virus grid is filled only when the global spam settings enable the ClamD
                // check; otherwise its whole table is hidden.
                if (RemoteWrapper.GetGlobalSpamSettings(Global.CurrentUser).spamCheckClamDEnabled)
                {
                    HoverGridVirus.DataSource = GenerateDataViruses(info);
                    HoverGridVirus.DataBind();
                }
                else
                {
                    tblVirusStats.Visible = false;
                }

				HoverGridThreads.DataSource = GenerateData(info);
				HoverGridThreads.DataBind();
			}
			catch (Exception ex)
			{
				// An exception stops the remaining steps, so labels or grids filled before the
				// failure keep their values, and the error shows as the page failure message.
				ResultFailure = PageString("ErrorFailedToLoad");
				Utility.LogError(ex, "failed to load stats");
			}
		}

		/// <summary>
		/// Builds the threads grid's table. All columns are strings because the numbers are
		/// formatted with "N0" (thousands separators, no decimals; 12345 becomes "12,345" under an
		/// en-US culture). The first row holds current values; the 5-minute, hour and 24-hour
		/// average rows come from AddRow.
		/// </summary>
		private DataTable GenerateData(ServerStatInfoGroup info)
		{
			DataTable data = new DataTable("data");
			data.Columns.Add("Description", typeof(string));
			data.Columns.Add("DescriptionAlt", typeof(string));
			data.Columns.Add("ImapThreadCount", typeof(string));
			data.Columns.Add("PopThreadCount", typeof(string));
			data.Columns.Add("SmtpThreadCount", typeof(string));
			data.Columns.Add("RelayThreadCount", typeof(string));
			data.Columns.Add("LdapThreadCount", typeof(string));
			data.Columns.Add("SpoolMessageCount", typeof(string));
			data.Columns.Add("DeliveryCount", typeof(string));

            // The spool count in the first row is read live through a separate remote call rather
            // than taken from the stats snapshot.
            int spoolcount = RemoteWrapper.GetSpoolMessageCount(Global.CurrentUser, true);

			DataRow dr = data.NewRow();
			dr["Description"] = PageString("Current"); ;
			dr["DescriptionAlt"] = GlobalString("@Total");
			dr["ImapThreadCount"] = info.CurrentStats.ImapThreadCount.ToString("N0");
			dr["PopThreadCount"] = info.CurrentStats.PopThreadCount.ToString("N0");
			dr["SmtpThreadCount"] = info.CurrentStats.SmtpThreadCount.ToString("N0");
			dr["RelayThreadCount"] = info.CurrentStats.RelayThreadCount.ToString("N0");
			// Without enterprise functionality the LDAP cell is left unset and stays DBNull.
			if (HasEnterpriseFunctionality)
				dr["LdapThreadCount"] = info.CurrentStats.LDAP_ThreadCount.ToString("N0");
            dr["SpoolMessageCount"] = spoolcount.ToString("N0");
            dr["DeliveryCount"] = info.messagesDelivered.ToString("N0");
            data.Rows.Add(dr);

            this.AddRow(data, PageString("Last5MinAvg"), PageString("Last5Min"), info.StatAvgLast5Min);
            this.AddRow(data, PageString("LastHourAvg"), PageString("LastHour"), info.StatAvgLastHour);
            this.AddRow(data, PageString("Last24HoursAvg"), PageString("Last24Hours"), info.StatAvgLastDay);

			return data;
		}
        /// <summary>
        /// Builds the virus table with rows for 5 minutes, the last hour, the last 24 hours and
        /// since start. The windows are checked in the order 5 minutes, hour, day; the first one
        /// with no data, and every longer window after it, shows the since-start total
        /// virusesRemoved instead. For example, with 5-minute data present but no hour data, row
        /// one shows the 5-minute count and rows two and three show virusesRemoved.
        /// </summary>
        private DataTable GenerateDataViruses(ServerStatInfoGroup info)
        {
            DataTable data = new DataTable("data");
            data.Columns.Add("Description", typeof(string));
            data.Columns.Add("VirusCount", typeof(string));

            DataRow dr;
            if (info.DeliveryStatAvgLast5Min == null)
            {
                dr = data.NewRow();
                dr["Description"] = PageString("Last5Min");
                dr["VirusCount"] = info.virusesRemoved.ToString("N0");
                data.Rows.Add(dr);

                dr = data.NewRow();
                dr["Description"] = PageString("LastHour");
                dr["VirusCount"] = info.virusesRemoved.ToString("N0");
                data.Rows.Add(dr);

                dr = data.NewRow();
                dr["Description"] = PageString("Last24Hours");
                dr["VirusCount"] = info.virusesRemoved.ToString("N0");
                data.Rows.Add(dr);
            }
            else if (info.DeliveryStatAvgLastHour == null)
            {
                dr = data.NewRow();
                dr["Description"] = PageString("Last5Min");
                dr["VirusCount"] = info.DeliveryStatAvgLast5Min.VirusCount.ToString("N0");
                data.Rows.Add(dr);

                dr = data.NewRow();
                dr["Description"] = PageString("LastHour");
                dr["VirusCount"] = info.virusesRemoved.ToString("N0");
                data.Rows.Add(dr);
                
                dr = data.NewRow();
                dr["Description"] = PageString("Last24Hours");
                dr["VirusCount"] = info.virusesRemoved.ToString("N0");
                data.Rows.Add(dr);
            }
            else if (info.DeliveryStatAvgLastDay == null)
            {
                dr = data.NewRow();
                dr["Description"] = PageString("Last5Min");
                dr["VirusCount"] = info.DeliveryStatAvgLast5Min.VirusCount.ToString("N0");
                data.Rows.Add(dr);
                
                dr = data.NewRow();
                dr["Description"] = PageString("LastHour");
                dr["VirusCount"] = info.DeliveryStatAvgLastHour.VirusCount.ToString("N0");
                data.Rows.Add(dr);
                
                dr = data.NewRow();
                dr["Description"] = PageString("Last24Hours");
                dr["VirusCount"] = info.virusesRemoved.ToString("N0");
                data.Rows.Add(dr);
            }
            else
            {
                dr = data.NewRow();
                dr["Description"] = PageString("Last5Min");
                dr["VirusCount"] = info.DeliveryStatAvgLast5Min.VirusCount.ToString("N0");
                data.Rows.Add(dr);
                
                dr = data.NewRow();
                dr["Description"] = PageString("LastHour");
                dr["VirusCount"] = info.DeliveryStatAvgLastHour.VirusCount.ToString("N0");
                data.Rows.Add(dr);
                
                dr = data.NewRow();
                dr["Description"] = PageString("Last24Hours");
                dr["VirusCount"] = info.DeliveryStatAvgLastDay.VirusCount.ToString("N0");
                data.Rows.Add(dr);
            }

            // The since-start row is added in every branch, always from virusesRemoved.
            dr = data.NewRow();
            dr["Description"] = PageString("SinceStart");
            dr["VirusCount"] = info.virusesRemoved.ToString("N0");
            data.Rows.Add(dr);

            return data;
        }

        /// <summary>
        /// Builds the message traffic table with four rows (last 5 minutes, last hour, last 24
        /// hours, since start) from one MessageTrafficStatistics fetch. Description carries the
        /// "Avg" label and DescriptionAlt the plain label, except that both use SinceStart in the
        /// last row.
        /// </summary>
        private DataTable GenerateDataMsgs(ServerStatInfoGroup info)
		{
			DataTable data = new DataTable("data");
			data.Columns.Add("Description", typeof(string));
			data.Columns.Add("DescriptionAlt", typeof(string));
			data.Columns.Add("DeliveryCount", typeof(string));
			data.Columns.Add("LocalCount", typeof(string));
			data.Columns.Add("RemoteCount", typeof(string));

			// Fetch counts
			int spoolcount = RemoteWrapper.GetSpoolMessageCount(Global.CurrentUser, true);
			MessageTrafficStatistics messageTrafficStatistics = RemoteWrapper.GetMessageTrafficStatistics(Global.CurrentUser);

			DataRow dr = data.NewRow();
			dr["Description"] = PageString("Last5MinAvg");
			dr["DescriptionAlt"] = PageString("Last5Min");
			dr["DeliveryCount"] = messageTrafficStatistics.deliveryCount_Last5Minutes.ToString("N0");
			dr["RemoteCount"] = messageTrafficStatistics.remoteDeliveryCount_Last5Minutes.ToString("N0");
			dr["LocalCount"] = messageTrafficStatistics.localDeliveryCount_Last5Minutes.ToString("N0");
			data.Rows.Add(dr);

			dr = data.NewRow();
			dr["Description"] = PageString("LastHourAvg");
			dr["DescriptionAlt"] = PageString("LastHour");
			dr["DeliveryCount"] = messageTrafficStatistics.deliveryCount_LastHour.ToString("N0");
			dr["RemoteCount"] = messageTrafficStatistics.remoteDeliveryCount_LastHour.ToString("N0");
			dr["LocalCount"] = messageTrafficStatistics.localDeliveryCount_LastHour.ToString("N0");
			data.Rows.Add(dr);

			dr = data.NewRow();
			dr["Description"] = PageString("Last24HoursAvg");
			dr["DescriptionAlt"] = PageString("Last24Hours");
			dr["DeliveryCount"] = messageTrafficStatistics.deliveryCount_Last24Hours.ToString("N0");
			dr["RemoteCount"] = messageTrafficStatistics.remoteDeliveryCount_Last24Hours.ToString("N0");
			dr["LocalCount"] = messageTrafficStatistics.localDeliveryCount_Last24Hours.ToString("N0");
			data.Rows.Add(dr);

			dr = data.NewRow();
			dr["Description"] = PageString("SinceStart");
			dr["DescriptionAlt"] = PageString("SinceStart");
			dr["DeliveryCount"] = messageTrafficStatistics.deliveryCount_SinceLastStart.ToString("N0");
			dr["RemoteCount"] = messageTrafficStatistics.remoteDeliveryCount_SinceLastStart.ToString("N0");
			dr["LocalCount"] = messageTrafficStatistics.localDeliveryCount_SinceLastStart.ToString("N0");
			data.Rows.Add(dr);

			return data;
		}

		private void AddRow(DataTable data, string Description, string DescriptionAlt, ServerStatInfo info)
		{
			DataRow dr;
			if (info == null)
			{
				dr = data.NewRow();
				dr["Description"] = Description;
				dr["DescriptionAlt"] = DescriptionAlt;
				dr["ImapThreadCount"] = GlobalString("@NA");
				dr["PopThreadCount"] = GlobalString("@NA");
				dr["SmtpThreadCount"] = GlobalString("@NA");
				dr["RelayThreadCount"] = GlobalString("@NA");
				if (HasEnterpriseFunctionality)
					dr["LdapThreadCount"] = GlobalString("@NA");
				dr["SpoolMessageCount"] = GlobalString("@NA");
				dr["DeliveryCount"] = GlobalString("@NA"); 
				data.Rows.Add(dr);
				return;
			}
			dr = data.NewRow();
			dr["Description"] = Description;
			dr["DescriptionAlt"] = DescriptionAlt;
			dr["ImapThreadCount"] = info.ImapThreadCount.ToString("N0");
			dr["PopThreadCount"] = info.PopThreadCount.ToString("N0");
			dr["SmtpThreadCount"] = info.SmtpThreadCount.ToString("N0");
			dr["RelayThreadCount"] = info.RelayThreadCount.ToString("N0");
			if (HasEnterpriseFunctionality)
				dr["LdapThreadCount"] = info.LDAP_ThreadCount.ToString("N0");
			dr["SpoolMessageCount"] = info.SpoolMessageCount.ToString("N0");
			dr["DeliveryCount"] = info.DeliveryCount.ToString("N0");
			data.Rows.Add(dr);
		}

		/// <summary>
		/// Only the Days, Hours and Minutes parts are passed to the localized UptimeFormat, so
		/// seconds are dropped: 1 day, 2 h, 3 min, 40 s gives the arguments 1, 2, 3.
		/// </summary>
		private string GetFriendlyTimeSpanString(TimeSpan ts)
		{
			int days = ts.Days;
			int hours = ts.Hours;
			int minutes = ts.Minutes;

			return string.Format(PageString("UptimeFormat"),
				days,
				hours,
				minutes);
		}
		#endregion

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			// Page_Load is attached before base.OnInit, so it runs in this request's Load phase.
			Load+=new EventHandler(this.Page_Load);
			base.OnInit(e);
		}

		#endregion

    }
}
