using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;

using EvbeDex.ZallaLio.Remoting;

namespace EvbeDex.ZallaLio.Remoting.EmailReports.DataQueries
{
	/// <summary>
	/// Data query class for getting domain administrator trending information.
	/// </summary>
	public class QueryDATrend : QueryBase
	{
		/// <summary>
		/// Gets a data table with inbound, outbound, and local messages over a specified time frame.
		/// </summary>
		/// <param name="e">The console event arguments.</param>
		/// <returns>DataTable containing inbound, outbound, and local domain traffic.</returns>
		public static DataTable GetMessageTraffic(ReportConsoleEventArgs e)
		{
			DomainStatType[] types = new DomainStatType[] { DomainStatType.InboundMessages, DomainStatType.OutboundMessages, DomainStatType.LocalMessages, DomainStatType.OutboundIPBlockedMessages };
			return GetDataTableForDomain(e, types);
		}

		/// <summary>
		/// Gets a data table with message data for a specified time frame.
		/// </summary>
		/// <param name="e">The console event arguments</param>
		/// <returns>DataTable containing message data.</returns>
		public static DataTable GetMessageData(ReportConsoleEventArgs e)
		{
			DomainStatType[] types = new DomainStatType[] { DomainStatType.BytesIn, DomainStatType.BytesOut };
			return GetDataTableForDomain(e, types);
		}

		/// <summary>
		/// Gets a data table with message throttling data for a specified time frame.
		/// </summary>
		/// <param name="e">The console event arguments</param>
		/// <returns>DataTable containing message throttling data.</returns>
		public static DataTable GetThrottledMsgCon(ReportConsoleEventArgs e)
		{
			DomainStatType[] types = new DomainStatType[] { DomainStatType.InboundMessageConnectionsThrottled, DomainStatType.OutboundMessageConnectionsThrottled, DomainStatType.MessageConnectionsThrottled };
			return GetDataTableForDomain(e, types);
		}

		/// <summary>
		/// Gets a data table with message throttling violation data for a specified time frame.
		/// </summary>
		/// <param name="e">The console event arguments</param>
		/// <returns>DataTable containing message throttling violation data.</returns>
		public static DataTable GetThrottleViolations(ReportConsoleEventArgs e)
		{
			DomainStatType[] types = new DomainStatType[] { DomainStatType.TotalThrottleBlocks, DomainStatType.TotalInboundMessageThrottleViolations, DomainStatType.TotalOutboundMessageThrottleViolations };
			return GetDataTableForDomain(e, types);
		}

		/// <summary>
		/// Gets a data table with SMTP-in usage for a specified time frame.
		/// </summary>
		/// <param name="e">The console event arguments</param>
		/// <returns>DataTable containing SMTP-in usage.</returns>
		public static DataTable GetSMTPInUsage(ReportConsoleEventArgs e)
		{
			DomainStatType[] types = new DomainStatType[] { DomainStatType.SMTPInRejectedMsg, DomainStatType.SMTPInBytes };
			return GetDataTableForDomain(e, types);
		}

		/// <summary>
		/// Gets a data table with SMTP-out usage for a specified time frame.
		/// </summary>
		/// <param name="e">The console event arguments</param>
		/// <returns>DataTable containing SMTP-out usage.</returns>
		public static DataTable GetSMTPOutUsage(ReportConsoleEventArgs e)
		{
			DomainStatType[] types = new DomainStatType[] { DomainStatType.SMTPOutCon, DomainStatType.SMTPOutBytes };
			return GetDataTableForDomain(e, types);
		}

		/// <summary>
		/// Gets a data table with POP3-in access for a specified time frame.
		/// </summary>
		/// <param name="e">The console event arguments</param>
		/// <returns>DataTable containing POP3-in access.</returns>
		public static DataTable GetPOPUsage(ReportConsoleEventArgs e)
		{
			DomainStatType[] types = new DomainStatType[] { DomainStatType.POPCon, DomainStatType.POPBytes };
			return GetDataTableForDomain(e, types);
		}
		
		/// <summary>
		/// Gets a data table with IMAP-in access for a specified time frame.
		/// </summary>
		/// <param name="e">The console event arguments</param>
		/// <returns>DataTable containing IMAP-in access.</returns>
		public static DataTable GetIMAPUsage(ReportConsoleEventArgs e)
		{
			DomainStatType[] types = new DomainStatType[] { DomainStatType.IMAPCon, DomainStatType.IMAPBytes };
			return GetDataTableForDomain(e, types);
		}

		/// <summary>
		/// Gets a data table with SMTP-out connections for a specified time frame.
		/// </summary>
		/// <param name="e">The console event arguments</param>
		/// <returns>DataTable containing SMTP-out connections</returns>
		public static DataTable GetSMTPOutCon(ReportConsoleEventArgs e)
		{
			DomainStatType[] types = new DomainStatType[] { DomainStatType.SMTPOutBytes, DomainStatType.SMTPOutRejectedCon };
			return GetDataTableForDomain(e, types);
		}

		/// <summary>
		/// Gets a data table with inbound spam message counts (low, medium, high) for a specified time frame.
		/// </summary>
		/// <param name="e">The console event arguments</param>
		/// <returns>DataTable containing inbound spam messages (low, medium, high).</returns>
		public static DataTable GetIncSpamCounts(ReportConsoleEventArgs e)
		{
			DomainStatType[] types = new DomainStatType[] { DomainStatType.SpamLowMessages, DomainStatType.SpamMediumMessages, DomainStatType.SpamHighMessages, DomainStatType.LocalMessages };
			return GetDataTableForDomain(e, types);
		}

		/// <summary>
		/// Gets a data table with outbound spam message counts for a specified time frame.
		/// </summary>
		/// <param name="e">The console event arguments</param>
		/// <returns>DataTable containing outbound spam messages.</returns>
		public static DataTable GetOutSpamCounts(ReportConsoleEventArgs e)
		{
			DomainStatType[] types = new DomainStatType[] { DomainStatType.OutboundIPBlockedMessages };
			return GetDataTableForDomain(e, types);
		}

		/// <summary>
		/// Gets a data table with inbound spam percentages (low, medium, high) for a specified time frame.
		/// </summary>
		/// <param name="e">the console event arguments</param>
		/// <returns>DataTable containing inbound spam percentages.</returns>
		public static DataTable GetIncSpamPerc(ReportConsoleEventArgs e)
		{
			DomainStatType[] types = new DomainStatType[] {DomainStatType.InboundMessages, DomainStatType.SpamLowMessages, DomainStatType.SpamMediumMessages, DomainStatType.SpamHighMessages };
			DomainStatDataResult stats = GetStatisticResultForDomain(e, types);
			List<double> LowSpamPerc, MedSpamPerc, HighSpamPerc, TotalSpamPerc;
			int totalIncCounts = 0;
			int incIndex = -1;
			LowSpamPerc = new List<double>();
			MedSpamPerc = new List<double>();
			HighSpamPerc = new List<double>();
			TotalSpamPerc = new List<double>();

			for (int x = 0; x < stats.results.Length; x++)
			{
				for (int i = 0; i < stats.results[x].values.Length; i++)
				{
					// Order matters: InboundMessages must come before the spam types in the
					// request. totalIncCounts holds the inbound value of the same bucket when a
					// spam series is reached; if the spam series came first, the divisor would
					// still be 0 and every rate would be 0.
					if (stats.results[x].type == DomainStatType.InboundMessages)
						incIndex = x;
					totalIncCounts = incIndex >= 0 && i < stats.results[incIndex].values.Length ? stats.results[incIndex].values[i] : 0;
					if (stats.results[x].type == DomainStatType.SpamLowMessages)
						LowSpamPerc.Add(totalIncCounts != 0 ? (double)stats.results[x].values[i] / totalIncCounts : 0);
					if (stats.results[x].type == DomainStatType.SpamMediumMessages)
						MedSpamPerc.Add(totalIncCounts != 0 ? (double)stats.results[x].values[i] / totalIncCounts : 0);
					if (stats.results[x].type == DomainStatType.SpamHighMessages)
						HighSpamPerc.Add(totalIncCounts != 0 ? (double)stats.results[x].values[i] / totalIncCounts : 0);
				}
			}
			// This indexes all three lists by the low list's count, so it relies on every series
			// returning the same number of buckets for one request.
			for (int z = 0; z < LowSpamPerc.Count; z++)
				TotalSpamPerc.Add(LowSpamPerc[z] + MedSpamPerc[z] + HighSpamPerc[z]);
			
			Dictionary<string, List<double>> calcResults = new Dictionary<string, List<double>>();
			calcResults.Add("LowSpamPerc", LowSpamPerc);
			calcResults.Add("MedSpamPerc", MedSpamPerc);
			calcResults.Add("HighSpamPerc", HighSpamPerc);
			calcResults.Add("TotalSpamPerc", TotalSpamPerc);

			return GetDataTableForDomain(e, stats, calcResults);
		}

		/// <summary>
		/// Gets a data table with outbound spam percentages for a specified time frame.
		/// </summary>
		/// <param name="e">The console event arguments</param>
		/// <returns>DataTable containing outbound spam percentages.</returns>
		public static DataTable GetOutSpamPerc(ReportConsoleEventArgs e)
		{
			DomainStatType[] types = new DomainStatType[] { DomainStatType.OutboundMessages, DomainStatType.OutboundIPBlockedMessages}; 
			DomainStatDataResult stats = GetStatisticResultForDomain(e, types);
			List<double> BlockedMessagesPerc;
			int totalIncCounts = 0;
			int outIndex = -1;
			BlockedMessagesPerc = new List<double>();
			
			for (int x = 0; x < stats.results.Length; x++)
			{
				for (int i = 0; i < stats.results[x].values.Length; i++)
				{
					// Same ordering rule as the inbound rates: OutboundMessages must be listed
					// before OutboundIPBlockedMessages, or the divisor is still 0 and every rate
					// is 0.
					if (stats.results[x].type == DomainStatType.OutboundMessages)
						outIndex = x;
					totalIncCounts = outIndex >= 0 && i < stats.results[outIndex].values.Length ? stats.results[outIndex].values[i] : 0;
					if (stats.results[x].type == DomainStatType.OutboundIPBlockedMessages)
						BlockedMessagesPerc.Add(totalIncCounts != 0 ? (double)stats.results[x].values[i] / totalIncCounts : 0);
				}
			}

			Dictionary<string, List<double>> calcResults = new Dictionary<string, List<double>>();
			calcResults.Add("BlockedMessagesPerc", BlockedMessagesPerc);
			return GetDataTableForDomain(e, stats, calcResults);
		}

		/// <summary>
		/// Gets a data table with greylisting information for a specified time frame.
		/// </summary>
		/// <param name="e">The console event arguments</param>
		/// <returns>DataTable containing greylisting information.</returns>
		public static DataTable GetGreyListing(ReportConsoleEventArgs e)
		{
			DomainStatType[] types = new DomainStatType[] { DomainStatType.RBLGreyListedMessages, DomainStatType.SpamGreyListedMessages, DomainStatType.SpamGreyListedTotal };
			return GetDataTableForDomain(e, types);
		}

		/// <summary>
		/// Gets a data table with virus counts for a specified time frame.
		/// </summary>
		/// <param name="e">The console event arguments</param>
		/// <returns>DataTable containing virus counts.</returns>
		public static DataTable GetVirusesCount(ReportConsoleEventArgs e)
		{
			DomainStatType[] types = new DomainStatType[] { DomainStatType.Viruses };
			return GetDataTableForDomain(e, types);
		}

		private static DomainStatData[] GetStatisticsForDomain(ReportConsoleEventArgs e, DomainStatType[] types)
		{
			DomainStatDataResult result = GetStatisticResultForDomain(e, types);

			return result.results;
		}

		private static DomainStatDataResult GetStatisticResultForDomain(ReportConsoleEventArgs e, DomainStatType[] types)
		{
			int timezoneIndex = DateRangeHelper.GetUsersTimeZoneIndex(e.UserAddress);
			EvbeDex.Common.TimeZone.TimeZoneInfo timezone = EvbeDex.Common.TimeZone.TimeZoneImporter.GetValidTimeZone(timezoneIndex, true);
			DomainStatRequest request = new DomainStatRequest();
			// The report dates are in the user's local zone and are converted to UTC before the
			// request. The zone index is still sent so the server can place bucket boundaries in
			// that zone.
			request.startDate = timezone.ConvertToUtc(e.DTStart);
			request.endDate = timezone.ConvertToUtc(e.DTStop);
			request.step = GetGrouping(e.GroupBy);
			request.types = types;
			request.timeZoneIndex = timezoneIndex; 
			// Stats are always fetched for the domain part of the requesting user's address, so a
			// domain administrator sees only their own domain.
			string domain = EvbeDex.Common.Parser.StripDomain(e.UserAddress);
			return RemoteWrapper.remMail.GetStatsForDomain(RemoteWrapper.passStr, domain, request);
		}

		private static DataTable GetDataTableForDomain(ReportConsoleEventArgs e, DomainStatType[] types)
		{
			DomainStatDataResult stats = GetStatisticResultForDomain(e, types);

			// See if we're calculating histogram data or fixed interval data
			if (!CalcIfHistogramData(e, stats))
			{
				// Adjust the DataTable
				int cnt = e.DataTbl.Columns.Count;
				bool emptyTable = e.DataTbl.Rows.Count == 0;
                
				// A pre-filled table keeps the time label in column 0, so only the remaining
				// columns hold data. An empty table has no label column, so every column counts.
				if (e.DataTbl.Rows.Count > 0)
					cnt = e.DataTbl.Columns.Count - 1;

				// The table is filled only when the number of returned series equals the number of
				// data columns. On a mismatch the table is returned unchanged and shows no values.
				for (int resultIndex = 0; resultIndex < stats.results.Length && stats.results.Length == cnt; resultIndex++)
				{
					if (!emptyTable)
					{
						AdjustRows(e, stats, resultIndex);
					}
					else
					{
						// Add as many rows as needed and set just the current column value
						for (int i = 0; i < stats.results[resultIndex].values.Length; i++)
						{
							DataRow dr = e.DataTbl.NewRow();
							// With an empty table, series n goes into column n and each series
							// appends its own rows. Two series of three buckets give six rows,
							// each with one cell set.
							dr[resultIndex] = stats.results[resultIndex].values[i];

							e.DataTbl.Rows.Add(dr);
						}
					}
				}
			}

			return e.DataTbl;
		}

		private static void AdjustRows(ReportConsoleEventArgs e, DomainStatDataResult stats, int resultIndex)
		{
			int dataTableColumnIndex = 1;
			int j = resultIndex;
			int i = 0; // dialog data adjustment index
            
			// Rows and result buckets are matched by position, not by searching dates. Row i is
			// compared only with resultDates[i], and the loop stops when the series runs out of
			// values.
			while (i < e.DataTbl.Rows.Count)
			{
				if (i >= stats.results[j].values.Length)
					break;

				string dialogTime = e.DataTbl.Rows[i][0].ToString();
				DateTime dialogDate = new DateTime();
				switch (e.GroupBy.ToLowerInvariant())
				{
					case "hourly":
						dialogDate = DateTime.Parse(dialogTime);
						if (dialogDate.Hour == stats.resultDates[i].Hour)
						{
							e.DataTbl.Rows[i][j + dataTableColumnIndex] = stats.results[j].values[i];
						}
						else
						{
							// When the row label and the bucket date disagree, the cell gets "0"
							// rather than a value from another period.
							e.DataTbl.Rows[i][j + dataTableColumnIndex] = "0";
						}
						break;
					case "daily":
						dialogDate = DateTime.Parse(dialogTime);
						if (dialogDate.Date.ToShortDateString() == stats.resultDates[i].ToShortDateString())
						{
							e.DataTbl.Rows[i][j + dataTableColumnIndex] = stats.results[j].values[i];
						}
						else
						{
							e.DataTbl.Rows[i][j + dataTableColumnIndex] = "0";
						}
						break;
					case "weekly":
						dialogDate = DateTime.Parse(dialogTime);
						DateTime start = stats.resultDates[i];
						// A weekly row label is the Sunday that starts the week, so the bucket
						// date is walked back to its Sunday before comparing. A Wednesday goes
						// back 3 days.
						while (start.DayOfWeek != DayOfWeek.Sunday)
						{
							start = start.AddDays(-1);
						}

						if (dialogDate.Date.ToShortDateString() == start.ToShortDateString())
						{
							e.DataTbl.Rows[i][j + dataTableColumnIndex] = stats.results[j].values[i];
						}
						else
						{
							e.DataTbl.Rows[i][j + dataTableColumnIndex] = "0";
						}
						break;
					case "monthly":
						dialogDate = DateTime.Parse(dialogTime);
						if (dialogDate.Month == stats.resultDates[i].Month &&
							dialogDate.Year == stats.resultDates[i].Year)
						{
							e.DataTbl.Rows[i][j + dataTableColumnIndex] = stats.results[j].values[i];
						}
						else
						{
							e.DataTbl.Rows[i][j + dataTableColumnIndex] = "0";
						}
						break;
					case "quarterly":
						DateTime start1 = new DateTime();
						DateTime end1 = new DateTime();
						// A quarter label is expected to look like "Q3 2024": the year is taken
						// from two characters after 'Q' to the end. A label without 'Q' makes
						// IndexOf return -1, so the year starts at index 1.
						string year = dialogTime.Substring(dialogTime.IndexOf('Q') + 2, dialogTime.Length - (dialogTime.IndexOf('Q') + 2));
						if (dialogTime.ToLowerInvariant().Contains("q1"))
						{
							// These literals are month/day/year, so DateTime.Parse reads them
							// with the invariant culture's date order.
							start1 = DateTime.Parse("1/1/" + year.Trim(), CultureInfo.InvariantCulture);
							end1 = DateTime.Parse("3/31/" + year.Trim(), CultureInfo.InvariantCulture);
						}
						else if (dialogTime.ToLowerInvariant().Contains("q2"))
						{
							start1 = DateTime.Parse("4/1/" + year.Trim(), CultureInfo.InvariantCulture);
							end1 = DateTime.Parse("6/30/" + year.Trim(), CultureInfo.InvariantCulture);
						}
						else if (dialogTime.ToLowerInvariant().Contains("q3"))
						{
							start1 = DateTime.Parse("7/1/" + year.Trim(), CultureInfo.InvariantCulture);
							end1 = DateTime.Parse("9/30/" + year.Trim(), CultureInfo.InvariantCulture);
						}
						else if (dialogTime.ToLowerInvariant().Contains("q4"))
						{
							start1 = DateTime.Parse("10/1/" + year.Trim(), CultureInfo.InvariantCulture);
							end1 = DateTime.Parse("12/31/" + year.Trim(), CultureInfo.InvariantCulture);
						}

						// Both bounds are inclusive, so a bucket dated exactly at start1 or end1
						// keeps its value.
						if (stats.resultDates[i] >= start1 &&
							stats.resultDates[i] <= end1)
						{
							e.DataTbl.Rows[i][j + dataTableColumnIndex] = stats.results[j].values[i];
						}
						else
						{
							e.DataTbl.Rows[i][j + dataTableColumnIndex] = "0";
						}
						break;
					default:
						// Groupings not listed above copy values by position with no date check.
						e.DataTbl.Rows[i][j + dataTableColumnIndex] = stats.results[j].values[i];
						break;
				}

				i++;
			}
		}

		/// <summary>
		/// The row slot depends on the grouping: DayOfWeek gives Sunday = 0 to Saturday = 6, month
		/// gives 0 to 11, and any other grouping uses the hour, 0 to 23.
		/// </summary>
		private static int GetHistogramRowIndex(string groupBy, DateTime date)
		{
			switch (groupBy)
			{
				case "dayweek":
					return (int)date.DayOfWeek;
				case "monthyear":
					return date.Month - 1;
				default:
					return date.Hour;
			}
		}

		private static bool CalcIfHistogramData(ReportConsoleEventArgs e, DomainStatDataResult result)
		{
			int dataTableColumnIndex = 1;
			bool isHistogram = false;
			string groupBy = e.GroupBy.ToLowerInvariant();
			switch (groupBy)
			{
				case "hourday":
					// Histogram mode needs exactly one pre-built row per slot, 24 hours, 7
					// weekdays or 12 months. With any other row count the caller falls back to
					// fixed-interval filling.
					if (e.DataTbl.Rows.Count != 24)
						return false;
					break;
				case "dayweek":
					if (e.DataTbl.Rows.Count != 7)
						return false;
					break;
				case "monthyear":
					if (e.DataTbl.Rows.Count != 12)
						return false;
					break;
				default:
					return false;
			}

			isHistogram = true;
			for (int i = 0; i < result.resultDates.Length; i++)
			{
				int rowIndex = GetHistogramRowIndex(groupBy, result.resultDates[i]);
				for (int j = 0; j < result.results.Length; j++)
				{
					object origValue = e.DataTbl.Rows[rowIndex][j + dataTableColumnIndex];
					// Every bucket that falls in a slot is added to it, so two Mondays with 4 and
					// 6 give 10. An empty cell counts as 0; text that is not an integer makes
					// int.Parse throw.
					int dbVal = origValue == null || origValue.ToString() == "" ? 0 : int.Parse(origValue.ToString());
					dbVal += result.results[j].values[i];
					e.DataTbl.Rows[rowIndex][j + dataTableColumnIndex] = dbVal;
				}
			}
			return isHistogram;
		}

		private static DataTable GetDataTableForDomain(ReportConsoleEventArgs e, DomainStatDataResult stats, Dictionary<string, List<double>> calcResults)
		{
			if (!CalcIfHistogramData(e, stats, calcResults))
			{
				// Adjust the DataTable
				foreach (KeyValuePair<string, List<double>> res in calcResults) 
				{
					List<double> usedData = res.Value;
					// AdjustRows writes every row itself, so this loop repeats the same full write
					// once per row.
					for (int resultIndex = 0; resultIndex < e.DataTbl.Rows.Count && resultIndex < usedData.Count; resultIndex++)
					{
						AdjustRows(e, stats, res.Value, res.Key);
					}
				}
			}

			return e.DataTbl;
		}

		private static void AdjustRows(ReportConsoleEventArgs e, DomainStatDataResult stats, List<double> usedData, string colName)
		{
			for (int i = 0; i < e.DataTbl.Rows.Count && i < usedData.Count && i < stats.resultDates.Length; i++)
			{
				string dialogTime = e.DataTbl.Rows[i][0].ToString();
				DateTime dialogDate = new DateTime();
				switch (e.GroupBy.ToLowerInvariant())
				{
					case "hourly":
						dialogDate = DateTime.Parse(dialogTime);
						if (dialogDate.Hour == stats.resultDates[i].Hour)
						{
							// This overload writes by column name, so each key in calcResults must
							// match a column already in the table.
							e.DataTbl.Rows[i][colName] = usedData[i];
						}
						else
						{
							e.DataTbl.Rows[i][colName] = "0";
						}
						break;
					case "daily":
						dialogDate = DateTime.Parse(dialogTime);
						if (dialogDate.Date.ToShortDateString() == stats.resultDates[i].ToShortDateString())
						{
							e.DataTbl.Rows[i][colName] = usedData[i];
						}
						else
						{
							e.DataTbl.Rows[i][colName] = "0";
						}
						break;
					case "weekly":
						dialogDate = DateTime.Parse(dialogTime);
						DateTime start = stats.resultDates[i];
						while (start.DayOfWeek != DayOfWeek.Sunday)
						{
							start = start.AddDays(-1);
						}

						if (dialogDate.Date.ToShortDateString() == start.ToShortDateString())
						{
							e.DataTbl.Rows[i][colName] = usedData[i];
						}
						else
						{
							e.DataTbl.Rows[i][colName] = "0";
						}
						break;
					case "monthly":
						dialogDate = DateTime.Parse(dialogTime);
						if (dialogDate.Month == stats.resultDates[i].Month &&
							dialogDate.Year == stats.resultDates[i].Year)
						{
							e.DataTbl.Rows[i][colName] = usedData[i];
						}
						else
						{
							e.DataTbl.Rows[i][colName] = "0";
						}
						break;
					case "quarterly":
						DateTime start1 = new DateTime();
						DateTime end1 = new DateTime();
						string year = dialogTime.Substring(dialogTime.IndexOf('Q') + 2, dialogTime.Length - (dialogTime.IndexOf('Q') + 2));
						if (dialogTime.ToLowerInvariant().Contains("q1"))
						{
							start1 = DateTime.Parse("1/1/" + year.Trim(), CultureInfo.InvariantCulture);
							end1 = DateTime.Parse("3/31/" + year.Trim(), CultureInfo.InvariantCulture);
						}
						else if (dialogTime.ToLowerInvariant().Contains("q2"))
						{
							start1 = DateTime.Parse("4/1/" + year.Trim(), CultureInfo.InvariantCulture);
							end1 = DateTime.Parse("6/30/" + year.Trim(), CultureInfo.InvariantCulture);
						}
						else if (dialogTime.ToLowerInvariant().Contains("q3"))
						{
							start1 = DateTime.Parse("7/1/" + year.Trim(), CultureInfo.InvariantCulture);
							end1 = DateTime.Parse("9/30/" + year.Trim(), CultureInfo.InvariantCulture);
						}
						else if (dialogTime.ToLowerInvariant().Contains("q4"))
						{
							start1 = DateTime.Parse("10/1/" + year.Trim(), CultureInfo.InvariantCulture);
							end1 = DateTime.Parse("12/31/" + year.Trim(), CultureInfo.InvariantCulture);
						}

						if (stats.resultDates[i] >= start1 &&
							stats.resultDates[i] <= end1)
						{
							e.DataTbl.Rows[i][colName] = usedData[i];
						}
						else
						{
							e.DataTbl.Rows[i][colName] = "0";
						}
						break;
					default:
						e.DataTbl.Rows[i][colName] = usedData[i];
						break;
				}
			}
		}

		private static bool CalcIfHistogramData(ReportConsoleEventArgs e, DomainStatDataResult result, Dictionary<string, List<double>> calcResults)
		{
			bool isHistogram = false;
			string groupBy = e.GroupBy.ToLowerInvariant();
			switch (groupBy)
			{
				case "hourday":
					if (e.DataTbl.Rows.Count != 24)
						return false;
					break;
				case "dayweek":
					if (e.DataTbl.Rows.Count != 7)
						return false;
					break;
				case "monthyear":
					if (e.DataTbl.Rows.Count != 12)
						return false;
					break;
				default:
					return false;
			}

			isHistogram = true;
			for (int i = 0; i < result.resultDates.Length; i++)
			{
				int rowIndex = GetHistogramRowIndex(groupBy, result.resultDates[i]);
				foreach (KeyValuePair<string, List<double>> res in calcResults)
				{
					List<double> usedData = res.Value;
					// Calculated series shorter than the date list are skipped entirely, which
					// keeps usedData[i] inside its bounds.
					if (usedData.Count >= result.resultDates.Length)
					{
						object origValue = e.DataTbl.Rows[rowIndex][res.Key];
						// Rates are summed per slot like counts, so a slot covering several
						// buckets holds the sum of their fractions, not their average.
						double dbVal = origValue == null || origValue.ToString() == "" ? 0 : double.Parse(origValue.ToString());
						dbVal += usedData[i];
						e.DataTbl.Rows[rowIndex][res.Key] = dbVal;
					}
				}
			}
			return isHistogram;
		}
	}
}
