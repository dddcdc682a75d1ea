using System;
using System.Collections.Generic;
using System.Xml;
using EvbeDex.ZallaLio.Remoting;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// This is used to represent a chart or graph in RalveLia.  This can contain
	/// one or multiple ReportingItems which are the data series.
	/// </summary>
	public class ReportingChart
	{
		public string name;
		/// <summary>
		/// Holds the data series. Each built-in chart is given the same list instance as its two
		/// sibling charts, so changing the series of one built-in chart changes all three.
		/// </summary>
		public List<ReportingItem> reports = new List<ReportingItem>();
		public int offsetTime;
		public ReportingOffsetType offsetType;
		public ReportingTimeSpan timeSpan;

		/// <summary>
		/// Saves this object to xml using the given <see cref="XmlWriter"/>.
		/// </summary>
		/// <param name="xmlWriter">Writer to save to.</param>
		public void SaveToXml(XmlWriter xmlWriter)
		{
			// Element names written here must match, ignoring case, the names LoadFromXml switches
			// on. Enums are written by member name, so renaming a member stops previously saved
			// files from loading.
			xmlWriter.WriteStartElement("ReportChart");
			xmlWriter.WriteElementString("name", this.name);
			xmlWriter.WriteElementString("offsetTime", this.offsetTime.ToString());
			xmlWriter.WriteElementString("offsetType", this.offsetType.ToString());
			xmlWriter.WriteElementString("timeSpan", this.timeSpan.ToString());

			// LoadFromXml passes every ReportItem element to ReportingItem.LoadFromXml, so the
			// element each series writes must carry that name.
			foreach (ReportingItem item in this.reports)
				item.SaveToXml(xmlWriter);

			xmlWriter.WriteEndElement(); // ReportChart
		}

		/// <summary>
		/// Loads a <see cref="ReportingChart"/> object from xml using the given <see cref="XmlReader"/>
		/// </summary>
		/// <param name="xmlReader"></param>
		/// <returns></returns>
		public static ReportingChart LoadFromXml(XmlReader xmlReader)
		{
			// The reader must be on the ReportChart start element. It reads forward until the
			// first ReportChart end element, matched without regard to case.
			ReportingChart chart = new ReportingChart();
			string elementName = "";

			while (xmlReader.Read())
			{
				if (xmlReader.NodeType == XmlNodeType.EndElement && xmlReader.Name.ToLowerInvariant() == "reportchart")
					break;

				if (xmlReader.NodeType == XmlNodeType.Element)
				{
					// The last opened element name decides which field the next Text node fills.
					// An empty element produces no Text node, so its field keeps its default: null
					// for name, 0 for offsetTime and the zero value for the enums.
					elementName = xmlReader.Name.ToLowerInvariant();

					// ReportingItem.LoadFromXml reads the series from the same reader, so nothing
					// it consumes is seen by this loop.
					if (elementName == "reportitem")
						chart.reports.Add(ReportingItem.LoadFromXml(xmlReader));
				}
				else if (xmlReader.NodeType == XmlNodeType.Text)
				{
					switch (elementName.ToLowerInvariant())
					{
						case "name":
							chart.name = xmlReader.Value.Trim();
							break;
						case "offsettime":
							// int.Parse throws FormatException on non-numeric text. Nothing here
							// catches it, so one bad value fails the whole load.
							chart.offsetTime = int.Parse(xmlReader.Value.Trim());
							break;
						case "offsettype":
							// This Enum.Parse overload is case-sensitive and throws
							// ArgumentException for an unknown name. A numeric string is also
							// accepted and cast, even when no member has that value.
							chart.offsetType = (ReportingOffsetType)Enum.Parse(typeof(ReportingOffsetType), xmlReader.Value.Trim());
							break;
						case "timespan":
							chart.timeSpan = (ReportingTimeSpan)Enum.Parse(typeof(ReportingTimeSpan), xmlReader.Value.Trim());
							break;
					}
				}
			}
			return chart;
		}
	}

	/// <summary>
	/// This is used to represent a report of RalveLia data.  This can contain multiple charts or graphs.
	/// </summary>
	public class ReportingReport
	{
		/// <summary>
		/// Lowercased on load. Every lookup in ReportingReportCollection trims and lowercases the
		/// stored guid before comparing. Built-in reports use guids starting with "--".
		/// </summary>
		public string guid;
		public string name;
		public List<ReportingChart> charts = new List<ReportingChart>();

		/// <summary>
		/// Saves this object to xml using the given <see cref="XmlWriter"/>.
		/// </summary>
		/// <param name="xmlWriter">Writer to save to.</param>
		public void SaveToXml(XmlWriter xmlWriter)
		{
			xmlWriter.WriteStartElement("Report");
			xmlWriter.WriteElementString("guid", this.guid);
			xmlWriter.WriteElementString("name", this.name);

			foreach (ReportingChart childChart in this.charts)
				childChart.SaveToXml(xmlWriter);

			xmlWriter.WriteEndElement(); // Report
		}

		/// <summary>
		/// Loads a <see cref="ReportingReport"/> object from xml using the given <see cref="XmlReader"/>
		/// </summary>
		/// <param name="xmlReader"></param>
		/// <returns></returns>
		public static ReportingReport LoadFromXml(XmlReader xmlReader)
		{
			// The reader must be on the Report start element. It reads until the first Report end
			// element.
			ReportingReport report = new ReportingReport();
			string elementName = "";

			while (xmlReader.Read())
			{
				if (xmlReader.NodeType == XmlNodeType.EndElement && xmlReader.Name.ToLowerInvariant() == "report")
					break;

				if (xmlReader.NodeType == XmlNodeType.Element)
				{
					elementName = xmlReader.Name.ToLowerInvariant();

					// ReportingChart.LoadFromXml reads on through the chart's end element, so the
					// chart's own name text is never taken as the report name.
					if (elementName == "reportchart")
						report.charts.Add(ReportingChart.LoadFromXml(xmlReader));
				}
				else if (xmlReader.NodeType == XmlNodeType.Text)
				{
					switch (elementName.ToLowerInvariant())
					{
						case "guid":
							// Lowercased to match the lowercase guids AddReport generates and the
							// lowercased comparisons in the collection.
							report.guid = xmlReader.Value.Trim().ToLowerInvariant();
							break;
						case "name":
							report.name = xmlReader.Value.Trim();
							break;
					}
				}
			}
			return report;
		}
	}

	/// <summary>
	/// This is used to store a collection of all the ReportingReport objects in the entire
	/// <see cref="MailStore"/>.  The ReportingReport objects represent reports of RalveLia data.
	/// </summary>
	public class ReportingReportCollection
	{
		/// <summary>
		/// Filled only by the constructor, and no shown member changes it afterwards, so Reports
		/// and GetStaticReport read it without the lock. WriteToXml never writes these; every
		/// construction builds them again.
		/// </summary>
		private List<ReportingReport> defaultReportList = new List<ReportingReport>(); // List of default reports that are hard coded (in memory)
		private List<ReportingReport> reportList = new List<ReportingReport>(); // List of reports
		private object reportListLockObj = new object();

		/// <summary>
		/// Colors are stored as the decimal string of the signed ARGB value. For example, Color.Red
		/// is 0xFFFF0000 and is stored as "-65536".
		/// </summary>
		private string redStr = System.Drawing.Color.Red.ToArgb().ToString();
		private string blueStr = System.Drawing.Color.Blue.ToArgb().ToString();
		private string greenStr = System.Drawing.Color.Green.ToArgb().ToString();
		private string yellowStr = System.Drawing.Color.Yellow.ToArgb().ToString();

		public ReportingReportCollection()
		{
			// Built-in reports exist before any saved report is added, and that includes
			// LoadFromXml, which calls this constructor.
			this.CreateDefaultReportItems();
		}

		/// <summary>
		/// Returns an array of <see cref="ReportingReport"/> objects
		/// </summary>
		public ReportingReport[] Reports
		{
			// Built-in reports come first, then user reports. The user list is copied under the
			// lock, so callers can enumerate the array while other threads edit the list. The
			// report objects are shared, not copied.
			get
			{
				ReportingReport[] retArr = new ReportingReport[0];
				ReportingReport[] tmpReportArr = new ReportingReport[0];
				lock (reportListLockObj)
				{
					tmpReportArr = reportList.ToArray();
				}
				ReportingReport[] tmpDefaultArr = this.defaultReportList.ToArray();

				// Example: with all 7 built-in reports and 2 user reports, the array has 9
				// entries, and the user reports sit at indexes 7 and 8.
				retArr = new ReportingReport[tmpReportArr.Length + tmpDefaultArr.Length];

				for (int i = 0; i < tmpDefaultArr.Length; i++)
					retArr[i] = tmpDefaultArr[i];

				for (int i = tmpDefaultArr.Length; i < retArr.Length; i++)
					retArr[i] = tmpReportArr[i - tmpDefaultArr.Length];

				return retArr;
			}
		}

		/// <summary>
		/// Returns the number of non-default reports
		/// </summary>
		public int Count
		{
			get
			{
				return reportList.Count;
			}
		}

		private void CreateDefaultReportItems()
		{
			// Each builder runs in its own try, so one that throws leaves the others in place. A
			// failed built-in report is simply absent, and GetReport returns null for its guid.
			// The call order sets the order of built-in reports in Reports.
			try
			{
				this.CreateResourceUsageDefaultReport();
			}
			catch { }

			try
			{ 
				this.CreateThreadCountDefaultReport();
			}
			catch { }

			try
			{
				this.CreateDeliveryCountDefaultReport();
			}
			catch { }

			try
			{
				this.CreateSpoolCountDefaultReport();
			}
			catch { }

			try
			{
				this.CreateBlockedConnectionsDefaultReport();
			}
			catch { }

			try
			{
				this.CreateBlockedIPsDefaultReport();
			}
			catch { }

			try
			{
				this.CreateSpamMessagesDefaultReport();
			}
			catch { }
		}

		/// <summary>
		/// Builds "--ResourceUsage": day, week and month charts, each with offsetTime 0, over CPU
		/// and memory series.
		/// </summary>
		private void CreateResourceUsageDefaultReport()
		{
			//---- create and setup our cpu report item to be used in each chart
			ReportingItem reportItemCPU = new ReportingItem();
			reportItemCPU.color = redStr;
			reportItemCPU.type = ReportingItems.CPU;
			//----

			//---- create and setup our memory report item to be used in each chart
			ReportingItem reportItemMemory = new ReportingItem();
			reportItemMemory.color = blueStr;
			reportItemMemory.type = ReportingItems.Memory;
			//----

			//----	create a list of our data series and add the two created report items to that list
			List<ReportingItem> reportItemList = new List<ReportingItem>();
			reportItemList.Add(reportItemCPU);
			reportItemList.Add(reportItemMemory);
			//----

			//---- Create and setup our default resource usage report (which has multiple charts for different time spans)
			ReportingReport defaultReport = new ReportingReport();
			List<ReportingChart> defaultChartList = new List<ReportingChart>();

			//---- Create and setup our chart for resource usage in the last day
			ReportingChart chart = new ReportingChart();
			chart.name = "Resource Usage Today";
			chart.offsetTime = 0;
			chart.offsetType = ReportingOffsetType.Days;
			chart.timeSpan = ReportingTimeSpan.OneDay;
			// All three charts get this same list and the same ReportingItem objects, so a change
			// to one chart's series shows in all three.
			chart.reports = reportItemList;
			defaultChartList.Add(chart);
			//----

			//---- Create and setup our chart for resource usage in the last week
			ReportingChart chart2 = new ReportingChart();
			chart2.name = "Resource Usage This Week";
			chart2.offsetTime = 0;
			chart2.offsetType = ReportingOffsetType.Weeks;
			chart2.timeSpan = ReportingTimeSpan.OneWeek;
			chart2.reports = reportItemList;
			defaultChartList.Add(chart2);
			//----

			//---- Create and setup our chart for resource usage in the last month
			ReportingChart chart3 = new ReportingChart();
			chart3.name = "Resource Usage This Month";
			chart3.offsetTime = 0;
			chart3.offsetType = ReportingOffsetType.Months;
			chart3.timeSpan = ReportingTimeSpan.OneMonth;
			chart3.reports = reportItemList;
			defaultChartList.Add(chart3);
			//----

			//---- Add all our reporting charts to our report
			defaultReport.charts = defaultChartList;
			//----

			//---- Setup our guid and name then add it to our list of default reports
			defaultReport.guid = "--ResourceUsage";
			defaultReport.name = "Resource Usage";
			// The "--" guid prefix is what sends GetReport to this list. Generated guids are hex
			// digits only and never start with it.
			defaultReportList.Add(defaultReport);
			//----
		}

		/// <summary>
		/// The lookup key is "--ThreadCounts" while the display name is "Connection Counts". Email
		/// reports refer to reports by guid, so changing the guid would leave those references
		/// unmatched.
		/// </summary>
		private void CreateThreadCountDefaultReport()
		{
			//---- create and setup our smtp report item to be used in each chart
			ReportingItem reportItemSMTP = new ReportingItem();
			reportItemSMTP.color = redStr;
			reportItemSMTP.type = ReportingItems.SMTPThreads;
			//----

			//---- create and setup our pop report item to be used in each chart
			ReportingItem reportItemPOP = new ReportingItem();
			reportItemPOP.color = blueStr;
			reportItemPOP.type = ReportingItems.POPThreads;
			//----

			//---- create and setup our imap report item to be used in each chart
			ReportingItem reportItemIMAP = new ReportingItem();
			reportItemIMAP.color = greenStr;
			reportItemIMAP.type = ReportingItems.IMAPThreads;
			//----

			//---- create and setup our deliveries report item to be used in each chart
			ReportingItem reportItemDeliveries = new ReportingItem();
			reportItemDeliveries.color = yellowStr;
			reportItemDeliveries.type = ReportingItems.DeliveryThreads;
			//----

			//----	create a list of our data series and add the created report items to that list
			List<ReportingItem> reportItemList = new List<ReportingItem>();
			reportItemList.Add(reportItemSMTP);
			reportItemList.Add(reportItemPOP);
			reportItemList.Add(reportItemIMAP);
			reportItemList.Add(reportItemDeliveries);
			//----

			//---- Create and setup our default thread counts report (which has multiple charts for different time spans)
			ReportingReport defaultReport = new ReportingReport();
			List<ReportingChart> defaultChartList = new List<ReportingChart>();

			//---- Create and setup our chart for thread counts in the last day
			ReportingChart chart = new ReportingChart();
			chart.name = "Thread Counts Today";
			chart.offsetTime = 0;
			chart.offsetType = ReportingOffsetType.Days;
			chart.timeSpan = ReportingTimeSpan.OneDay;
			chart.reports = reportItemList;
			defaultChartList.Add(chart);
			//----

			//---- Create and setup our chart for thread counts in the last week
			ReportingChart chart2 = new ReportingChart();
			chart2.name = "Thread Counts This Week";
			chart2.offsetTime = 0;
			chart2.offsetType = ReportingOffsetType.Weeks;
			chart2.timeSpan = ReportingTimeSpan.OneWeek;
			chart2.reports = reportItemList;
			defaultChartList.Add(chart2);
			//----

			//---- Create and setup our chart for thread counts in the last month
			ReportingChart chart3 = new ReportingChart();
			chart3.name = "Thread Counts This Month";
			chart3.offsetTime = 0;
			chart3.offsetType = ReportingOffsetType.Months;
			chart3.timeSpan = ReportingTimeSpan.OneMonth;
			chart3.reports = reportItemList;
			defaultChartList.Add(chart3);
			//----

			//---- Add all our reporting charts to our report
			defaultReport.charts = defaultChartList;
			//----

			//---- Setup our guid and name then add it to our list of default reports
			defaultReport.guid = "--ThreadCounts";
			defaultReport.name = "Connection Counts";
			defaultReportList.Add(defaultReport);
			//----
		}

		/// <summary>
		/// Builds "--MessagesDelivered" with total, local and remote series, all three shared by
		/// the day, week and month charts.
		/// </summary>
		private void CreateDeliveryCountDefaultReport()
		{
			//---- create and setup our total report item to be used in each chart
			ReportingItem reportItemTotal = new ReportingItem();
			reportItemTotal.color = redStr;
			reportItemTotal.type = ReportingItems.TotalMessagesDelivered;
			//----

			//---- create and setup our local report item to be used in each chart
			ReportingItem reportItemLocal = new ReportingItem();
			reportItemLocal.color = blueStr;
			reportItemLocal.type = ReportingItems.LocalMessagesDelivered;
			//----

			//---- create and setup our remote report item to be used in each chart
			ReportingItem reportItemRemote = new ReportingItem();
			reportItemRemote.color = greenStr;
			reportItemRemote.type = ReportingItems.RemoteMessagesDelivered;
			//----

			//----	create a list of our data series and add the created report items to that list
			List<ReportingItem> reportItemList = new List<ReportingItem>();
			reportItemList.Add(reportItemTotal);
			reportItemList.Add(reportItemLocal);
			reportItemList.Add(reportItemRemote);
			//----

			//---- Create and setup our default messages delivered report (which has multiple charts for different time spans)
			ReportingReport defaultReport = new ReportingReport();
			List<ReportingChart> defaultChartList = new List<ReportingChart>();

			//---- Create and setup our chart for messages delivered in the last day
			ReportingChart chart = new ReportingChart();
			chart.name = "Messages Delivered Today";
			chart.offsetTime = 0;
			chart.offsetType = ReportingOffsetType.Days;
			chart.timeSpan = ReportingTimeSpan.OneDay;
			chart.reports = reportItemList;
			defaultChartList.Add(chart);
			//----

			//---- Create and setup our chart for messages delivered in the last week
			ReportingChart chart2 = new ReportingChart();
			chart2.name = "Messages Delivered This Week";
			chart2.offsetTime = 0;
			chart2.offsetType = ReportingOffsetType.Weeks;
			chart2.timeSpan = ReportingTimeSpan.OneWeek;
			chart2.reports = reportItemList;
			defaultChartList.Add(chart2);
			//----

			//---- Create and setup our chart for messages delivered in the last month
			ReportingChart chart3 = new ReportingChart();
			chart3.name = "Messages Delivered This Month";
			chart3.offsetTime = 0;
			chart3.offsetType = ReportingOffsetType.Months;
			chart3.timeSpan = ReportingTimeSpan.OneMonth;
			chart3.reports = reportItemList;
			defaultChartList.Add(chart3);
			//----

			//---- Add all our reporting charts to our report
			defaultReport.charts = defaultChartList;
			//----

			//---- Setup our guid and name then add it to our list of default reports
			defaultReport.guid = "--MessagesDelivered";
			defaultReport.name = "Messages Delivered";
			defaultReportList.Add(defaultReport);
			//----
		}

		/// <summary>
		/// Builds "--SpoolCount" with a single series shared by all three charts.
		/// </summary>
		private void CreateSpoolCountDefaultReport()
		{
			//---- create and setup our spool count report item to be used in each chart
			ReportingItem reportItem = new ReportingItem();
			reportItem.color = redStr;
			reportItem.type = ReportingItems.SpoolCount;
			//----

			//----	create a list of our data series and add the report item to that list
			List<ReportingItem> reportItemList = new List<ReportingItem>();
			reportItemList.Add(reportItem);
			//----

			//---- Create and setup our default spool count report (which has multiple charts for different time spans)
			ReportingReport defaultReport = new ReportingReport();
			List<ReportingChart> defaultChartList = new List<ReportingChart>();

			//---- Create and setup our chart for spool count in the last day
			ReportingChart chart = new ReportingChart();
			chart.name = "Spool Count Today";
			chart.offsetTime = 0;
			chart.offsetType = ReportingOffsetType.Days;
			chart.timeSpan = ReportingTimeSpan.OneDay;
			chart.reports = reportItemList;
			defaultChartList.Add(chart);
			//----

			//---- Create and setup our chart for spool count in the last week
			ReportingChart chart2 = new ReportingChart();
			chart2.name = "Spool Count This Week";
			chart2.offsetTime = 0;
			chart2.offsetType = ReportingOffsetType.Weeks;
			chart2.timeSpan = ReportingTimeSpan.OneWeek;
			chart2.reports = reportItemList;
			defaultChartList.Add(chart2);
			//----

			//---- Create and setup our chart for spool count in the last month
			ReportingChart chart3 = new ReportingChart();
			chart3.name = "Spool Count This Month";
			chart3.offsetTime = 0;
			chart3.offsetType = ReportingOffsetType.Months;
			chart3.timeSpan = ReportingTimeSpan.OneMonth;
			chart3.reports = reportItemList;
			defaultChartList.Add(chart3);
			//----

			//---- Add all our reporting charts to our report
			defaultReport.charts = defaultChartList;
			//----

			//---- Setup our guid and name then add it to our list of default reports
			defaultReport.guid = "--SpoolCount";
			defaultReport.name = "Spool Count";
			defaultReportList.Add(defaultReport);
			//----
		}

		/// <summary>
		/// Builds "--ConnectionsBlocked" with SMTP, POP and IMAP series shared by all three charts.
		/// </summary>
		private void CreateBlockedConnectionsDefaultReport()
		{
			//---- create and setup our smtp report item to be used in each chart
			ReportingItem reportItemSMTP = new ReportingItem();
			reportItemSMTP.color = redStr;
			reportItemSMTP.type = ReportingItems.BlockedSMTPConnections;
			//----

			//---- create and setup our pop report item to be used in each chart
			ReportingItem reportItemPOP = new ReportingItem();
			reportItemPOP.color = blueStr;
			reportItemPOP.type = ReportingItems.BlockedPOPConnections;
			//----

			//---- create and setup our imap report item to be used in each chart
			ReportingItem reportItemIMAP = new ReportingItem();
			reportItemIMAP.color = greenStr;
			reportItemIMAP.type = ReportingItems.BlockedIMAPConnections;
			//----

			//----	create a list of our data series and add the created report items to that list
			List<ReportingItem> reportItemList = new List<ReportingItem>();
			reportItemList.Add(reportItemSMTP);
			reportItemList.Add(reportItemPOP);
			reportItemList.Add(reportItemIMAP);
			//----

			//---- Create and setup our default connections blocked report (which has multiple charts for different time spans)
			ReportingReport defaultReport = new ReportingReport();
			List<ReportingChart> defaultChartList = new List<ReportingChart>();

			//---- Create and setup our chart for connections blocked in the last day
			ReportingChart chart = new ReportingChart();
			chart.name = "Connections Blocked Today";
			chart.offsetTime = 0;
			chart.offsetType = ReportingOffsetType.Days;
			chart.timeSpan = ReportingTimeSpan.OneDay;
			chart.reports = reportItemList;
			defaultChartList.Add(chart);
			//----

			//---- Create and setup our chart for connections blocked in the last week
			ReportingChart chart2 = new ReportingChart();
			chart2.name = "Connections Blocked This Week";
			chart2.offsetTime = 0;
			chart2.offsetType = ReportingOffsetType.Weeks;
			chart2.timeSpan = ReportingTimeSpan.OneWeek;
			chart2.reports = reportItemList;
			defaultChartList.Add(chart2);
			//----

			//---- Create and setup our chart for connections blocked in the last month
			ReportingChart chart3 = new ReportingChart();
			chart3.name = "Connections Blocked This Month";
			chart3.offsetTime = 0;
			chart3.offsetType = ReportingOffsetType.Months;
			chart3.timeSpan = ReportingTimeSpan.OneMonth;
			chart3.reports = reportItemList;
			defaultChartList.Add(chart3);
			//----

			//---- Add all our reporting charts to our report
			defaultReport.charts = defaultChartList;
			//----

			//---- Setup our guid and name then add it to our list of default reports
			defaultReport.guid = "--ConnectionsBlocked";
			defaultReport.name = "Connections Blocked";
			defaultReportList.Add(defaultReport);
			//----
		}

		/// <summary>
		/// Builds "--IPsBlocked". It has the same layout as the blocked connections report but uses
		/// the per-IP item types.
		/// </summary>
		private void CreateBlockedIPsDefaultReport()
		{
			//---- create and setup our smtp report item to be used in each chart
			ReportingItem reportItemSMTP = new ReportingItem();
			reportItemSMTP.color = redStr;
			reportItemSMTP.type = ReportingItems.BlockedSMTPIP;
			//----

			//---- create and setup our pop report item to be used in each chart
			ReportingItem reportItemPOP = new ReportingItem();
			reportItemPOP.color = blueStr;
			reportItemPOP.type = ReportingItems.BlockedPOPIP;
			//----

			//---- create and setup our imap report item to be used in each chart
			ReportingItem reportItemIMAP = new ReportingItem();
			reportItemIMAP.color = greenStr;
			reportItemIMAP.type = ReportingItems.BlockedIMAPIP;
			//----

			//----	create a list of our data series and add the created report items to that list
			List<ReportingItem> reportItemList = new List<ReportingItem>();
			reportItemList.Add(reportItemSMTP);
			reportItemList.Add(reportItemPOP);
			reportItemList.Add(reportItemIMAP);
			//----

			//---- Create and setup our default IP's blocked report (which has multiple charts for different time spans)
			ReportingReport defaultReport = new ReportingReport();
			List<ReportingChart> defaultChartList = new List<ReportingChart>();

			//---- Create and setup our chart for IP's blocked in the last day
			ReportingChart chart = new ReportingChart();
			chart.name = "IP's Blocked Today";
			chart.offsetTime = 0;
			chart.offsetType = ReportingOffsetType.Days;
			chart.timeSpan = ReportingTimeSpan.OneDay;
			chart.reports = reportItemList;
			defaultChartList.Add(chart);
			//----

			//---- Create and setup our chart for IP's blocked in the last week
			ReportingChart chart2 = new ReportingChart();
			chart2.name = "IP's Blocked This Week";
			chart2.offsetTime = 0;
			chart2.offsetType = ReportingOffsetType.Weeks;
			chart2.timeSpan = ReportingTimeSpan.OneWeek;
			chart2.reports = reportItemList;
			defaultChartList.Add(chart2);
			//----

			//---- Create and setup our chart for IP's blocked in the last month
			ReportingChart chart3 = new ReportingChart();
			chart3.name = "IP's Blocked This Month";
			chart3.offsetTime = 0;
			chart3.offsetType = ReportingOffsetType.Months;
			chart3.timeSpan = ReportingTimeSpan.OneMonth;
			chart3.reports = reportItemList;
			defaultChartList.Add(chart3);
			//----

			//---- Add all our reporting charts to our report
			defaultReport.charts = defaultChartList;
			//----

			//---- Setup our guid and name then add it to our list of default reports
			defaultReport.guid = "--IPsBlocked";
			defaultReport.name = "IP's Blocked";
			defaultReportList.Add(defaultReport);
			//----
		}

		/// <summary>
		/// Builds "--SpamMessages" with four series, the total first and then low, medium and high,
		/// shared by all three charts.
		/// </summary>
		private void CreateSpamMessagesDefaultReport()
		{
			//---- create and setup our spam report item to be used in each chart
			ReportingItem reportItemSpam = new ReportingItem();
			reportItemSpam.color = redStr;
			reportItemSpam.type = ReportingItems.SpamCount;
			//----

			//---- create and setup our low report item to be used in each chart
			ReportingItem reportItemLow = new ReportingItem();
			reportItemLow.color = blueStr;
			reportItemLow.type = ReportingItems.SpamLow;
			//----

			//---- create and setup our medium report item to be used in each chart
			ReportingItem reportItemMed = new ReportingItem();
			reportItemMed.color = greenStr;
			reportItemMed.type = ReportingItems.SpamMed;
			//----

			//---- create and setup our high report item to be used in each chart
			ReportingItem reportItemHigh = new ReportingItem();
			reportItemHigh.color = yellowStr;
			reportItemHigh.type = ReportingItems.SpamHigh;
			//----

			//----	create a list of our data series and add the created report items to that list
			List<ReportingItem> reportItemList = new List<ReportingItem>();
			reportItemList.Add(reportItemSpam);
			reportItemList.Add(reportItemLow);
			reportItemList.Add(reportItemMed);
			reportItemList.Add(reportItemHigh);
			//----

			//---- Create and setup our default spam messages report (which has multiple charts for different time spans)
			ReportingReport defaultReport = new ReportingReport();
			List<ReportingChart> defaultChartList = new List<ReportingChart>();

			//---- Create and setup our chart for spam messages in the last day
			ReportingChart chart = new ReportingChart();
			chart.name = "Spam Messages Today";
			chart.offsetTime = 0;
			chart.offsetType = ReportingOffsetType.Days;
			chart.timeSpan = ReportingTimeSpan.OneDay;
			chart.reports = reportItemList;
			defaultChartList.Add(chart);
			//----

			//---- Create and setup our chart for spam messages in the last week
			ReportingChart chart2 = new ReportingChart();
			chart2.name = "Spam Messages This Week";
			chart2.offsetTime = 0;
			chart2.offsetType = ReportingOffsetType.Weeks;
			chart2.timeSpan = ReportingTimeSpan.OneWeek;
			chart2.reports = reportItemList;
			defaultChartList.Add(chart2);
			//----

			//---- Create and setup our chart for spam messages in the last month
			ReportingChart chart3 = new ReportingChart();
			chart3.name = "Spam Messages This Month";
			chart3.offsetTime = 0;
			chart3.offsetType = ReportingOffsetType.Months;
			chart3.timeSpan = ReportingTimeSpan.OneMonth;
			chart3.reports = reportItemList;
			defaultChartList.Add(chart3);
			//----

			//---- Add all our reporting charts to our report
			defaultReport.charts = defaultChartList;
			//----

			//---- Setup our guid and name then add it to our list of default reports
			defaultReport.guid = "--SpamMessages";
			defaultReport.name = "Spam Messages";
			defaultReportList.Add(defaultReport);
			//----
		}

		/// <summary>
		/// Adds the given <see cref="ReportingReport"/> to the report list
		/// </summary>
		/// <param name="reportToAdd">The <see cref="ReportingReport"/> to add.</param>
		public void AddReport(ReportingReport reportToAdd)
		{
			// The guid check and the add happen under one lock. An empty guid is replaced by 32
			// lowercase hex digits, which is the 36-character Guid string with its four dashes
			// removed. A null guid throws. Duplicate guids are not rejected, so a second report
			// with an existing guid is added alongside the first.
			lock (reportListLockObj)
			{
				if (reportToAdd.guid.Length == 0)
					reportToAdd.guid = System.Guid.NewGuid().ToString().Replace("-", "").ToLowerInvariant();

				reportList.Add(reportToAdd);
			}
		}

		/// <summary>
		/// Removes the given <see cref="ReportingReport"/> from the report list
		/// </summary>
		/// <param name="guid">The unique identifier of the <see cref="ReportingReport"/> to remove</param>
		public void RemoveReport(string guid)
		{
			// Every match is removed. The loop walks backwards so RemoveAt does not shift items
			// that have not been visited yet. Stored guids are trimmed but the argument is not, so
			// surrounding spaces in guid prevent a match. Built-in reports are not in this list
			// and cannot be removed.
			string guidLower = guid.ToLowerInvariant();
			lock (reportListLockObj)
			{
				for (int i = reportList.Count - 1; i >= 0; i--)
				{
					if (reportList[i].guid.Trim().ToLowerInvariant() == guidLower)
					{
						reportList.RemoveAt(i);
					}
				}
			}
		}

		/// <summary>
		/// Updates the given <see cref="ReportingReport"/>
		/// </summary>
		/// <param name="report">The <see cref="ReportingReport"/> to update</param>
		public void UpdateReport(ReportingReport report)
		{
			// Scans from the end and replaces the whole object at the first match found. If no
			// user report matches, nothing is added. Built-in reports cannot be replaced this way.
			lock (reportListLockObj)
			{
				string guidLower = report.guid.Trim().ToLowerInvariant();
				for (int i = reportList.Count - 1; i >= 0; i--)
				{
					if (guidLower == reportList[i].guid.Trim().ToLowerInvariant())
					{
						reportList[i] = report;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Returns the <see cref="ReportingReport"/> with the given guid
		/// </summary>
		/// <param name="guid">Unique identifier of the <see cref="ReportingReport"/></param>
		/// <returns><see cref="ReportingReport"/> object with a guid matching that which was passed in, or null if not found</returns>
		public ReportingReport GetReport(string guid) 
		{
			// Guids starting with "--" are looked up only among built-in reports, so a user report
			// whose guid starts with "--" is never returned here.
			string guidLower = guid.ToLowerInvariant();
			if (guidLower.StartsWith("--"))
				return GetStaticReport(guid);

			lock (reportListLockObj)
			{
				foreach (ReportingReport tmpReport in reportList)
				{
					if (tmpReport.guid.Trim().ToLowerInvariant() == guidLower)
						return tmpReport;
				}
			}

			return null;
		}

		private ReportingReport GetStaticReport(string guid)
		{
			// The match ignores case but is otherwise exact. For example, "--resourceusage"
			// matches "--ResourceUsage", but the same guid with surrounding spaces does not.
			string guidLower = guid.ToLowerInvariant();
			foreach (ReportingReport tmpReport in defaultReportList)
			{
				if (tmpReport.guid.ToLowerInvariant() == guidLower)
				{
					return tmpReport;
				}
			}
			return null;
		}

		/// <summary>
		/// Writes this object to xml using the given <see cref="XmlWriter"/>
		/// </summary>
		/// <param name="xmlWriter"><see cref="XmlWriter"/> to use</param>
		public void WriteToXml(XmlWriter xmlWriter)
		{
			// Only user reports are written. The constructor recreates the built-in reports on
			// load.
			xmlWriter.WriteStartElement("ReportList");

			lock (reportListLockObj)
			{
				foreach (ReportingReport report in reportList)
					report.SaveToXml(xmlWriter);
			}

			xmlWriter.WriteEndElement(); // ReportList
		}

		/// <summary>
		/// Loads a <see cref="ReportingReportCollection"/> from the given <see cref="XmlReader"/>
		/// </summary>
		/// <param name="xmlReader"><see cref="XmlReader"/> to load from</param>
		/// <returns><see cref="ReportingReportCollection"/> object</returns>
		public static ReportingReportCollection LoadFromXml(XmlReader xmlReader)
		{
			// The new collection already holds the built-in reports. Each loaded Report goes
			// through AddReport, so the same guid rules apply.
			ReportingReportCollection tmpReportList = new ReportingReportCollection();
			while (xmlReader.Read())
			{
				if (xmlReader.NodeType == XmlNodeType.EndElement && xmlReader.Name.ToLowerInvariant() == "reportlist")
					break;

				if (xmlReader.NodeType == XmlNodeType.Element)
				{
					string elementName = xmlReader.Name.ToLowerInvariant();
					if (elementName == "report")
						tmpReportList.AddReport(ReportingReport.LoadFromXml(xmlReader));
				}
			}
			return tmpReportList;
		}
	}
}
