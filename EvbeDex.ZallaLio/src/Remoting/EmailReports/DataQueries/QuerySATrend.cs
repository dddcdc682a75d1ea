/*
 * Builds the data tables behind trend report charts by asking the remote server for time series of
 * chosen statistic types and writing them into the caller's e.DataTbl. Each public getter picks a
 * list of types and passes it to GetDataTableForSystem. That method fetches the series through
 * GetStatisticResultForSystem, then either sums them into a fixed-size histogram table (hour of
 * day, day of week, month of year) through CalcIfHistogramData or places them row by row through
 * AdjustRows. GetIncSpamPerc and GetOutSpamPerc instead derive ratio series and pass them, keyed
 * by column name, to the overloads that take a dictionary. The state these methods share is the
 * event argument: its table is both input (row labels, column count) and output, and its GroupBy
 * string selects the placement rule.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;

namespace EvbeDex.ZallaLio.Remoting.EmailReports.DataQueries
{
	/// <summary>
	/// Every public method is static and returns e.DataTbl itself after filling it in place. The
	/// table's columns must exist beforehand, because values are written by column index or by
	/// column name.
	/// </summary>
	public class QuerySATrend : QueryBase
	{
		public static DataTable GetServerStatus(ReportConsoleEventArgs e)
		{
			// The leading default(StatisticData2Type) entry makes this a five-type request.
			// GetDataTableForSystem fills the table only when the count of returned series equals
			// the count of data columns it expects, so adding or removing an entry changes which
			// tables this works with.
			StatisticData2Type[] ses = new StatisticData2Type[] {default(StatisticData2Type),
																	EvbeDex.ZallaLio.StatisticData2Type.CPU,
																	EvbeDex.ZallaLio.StatisticData2Type.AvailableMemory,
																	EvbeDex.ZallaLio.StatisticData2Type.OpenFiles,
																	EvbeDex.ZallaLio.StatisticData2Type.Processes};

			return GetDataTableForSystem(e, ses);
		}

		public static DataTable GetMessageTraffic(ReportConsoleEventArgs e)
		{
			StatisticData2Type[] ses = new StatisticData2Type[] {EvbeDex.ZallaLio.StatisticData2Type.MessagesReceived,
																	EvbeDex.ZallaLio.StatisticData2Type.MessagesSent,
																	EvbeDex.ZallaLio.StatisticData2Type.IncomingPercentageMessagesBlocked,
																	EvbeDex.ZallaLio.StatisticData2Type.OutMessagesBlocked};
																		
			return GetDataTableForSystem(e, ses);
		}

		public static DataTable GetMessageData(ReportConsoleEventArgs e)
		{
			StatisticData2Type[] ses = new StatisticData2Type[] {EvbeDex.ZallaLio.StatisticData2Type.MessageAttachmentDataReceived,
																	EvbeDex.ZallaLio.StatisticData2Type.MessageBodyDataReceived};
																		
			return GetDataTableForSystem(e, ses);
		}

		public static DataTable GetThrottledMsgCon(ReportConsoleEventArgs e)
		{
			StatisticData2Type[] ses = new StatisticData2Type[] {EvbeDex.ZallaLio.StatisticData2Type.MessagesThrottled,
																	EvbeDex.ZallaLio.StatisticData2Type.ThrottledConnections,
																	EvbeDex.ZallaLio.StatisticData2Type.QuarantinedConnections};
																		
			return GetDataTableForSystem(e, ses);
		}

		public static DataTable GetThrottleViolations(ReportConsoleEventArgs e)
		{
			StatisticData2Type[] ses = new StatisticData2Type[] {EvbeDex.ZallaLio.StatisticData2Type.ThrottleViolations,
																	EvbeDex.ZallaLio.StatisticData2Type.HourlyConnectionThrottleViolations,
																	EvbeDex.ZallaLio.StatisticData2Type.HourlyMessageThrottleViolations};
																		
			return GetDataTableForSystem(e, ses);
		}

		public static DataTable GetPriorityBandwidth(ReportConsoleEventArgs e)
		{
			// Ten types are requested. Outside the histogram groupings, the table needs ten
			// columns when it starts with no rows, or eleven (a date label plus ten data columns)
			// when its rows are already laid out.
			StatisticData2Type[] ses = new StatisticData2Type[] {EvbeDex.ZallaLio.StatisticData2Type.BandwidthAllocatedLow,                                                            
																	EvbeDex.ZallaLio.StatisticData2Type.BandwidthUsedLow,
																	EvbeDex.ZallaLio.StatisticData2Type.BandwidthAllocatedMed,
																	EvbeDex.ZallaLio.StatisticData2Type.BandwidthUsedMed,
																	EvbeDex.ZallaLio.StatisticData2Type.BandwidthAllocatedHigh,
																	EvbeDex.ZallaLio.StatisticData2Type.BandwidthUsedHigh,
																	EvbeDex.ZallaLio.StatisticData2Type.BandwidthAllocatedMax,
																	EvbeDex.ZallaLio.StatisticData2Type.BandwidthUsedMax,
																	EvbeDex.ZallaLio.StatisticData2Type.BandwidthAvailable,
																	EvbeDex.ZallaLio.StatisticData2Type.BandwidthAllocatedTotal};
																		
			return GetDataTableForSystem(e, ses);
		}

		public static DataTable GetPriorityTraffic(ReportConsoleEventArgs e)
		{
			StatisticData2Type[] ses = new StatisticData2Type[] {EvbeDex.ZallaLio.StatisticData2Type.SSLAllocatedLow,
																	EvbeDex.ZallaLio.StatisticData2Type.SSLTotalLow,
																	EvbeDex.ZallaLio.StatisticData2Type.SSLAllocatedMed,
																	EvbeDex.ZallaLio.StatisticData2Type.SSLTotalMed,
																	EvbeDex.ZallaLio.StatisticData2Type.SSLAllocatedHigh,
																	EvbeDex.ZallaLio.StatisticData2Type.SSLTotalHigh,
																	EvbeDex.ZallaLio.StatisticData2Type.SSLAllocatedMax,
																	EvbeDex.ZallaLio.StatisticData2Type.SSLTotalMax,
																	EvbeDex.ZallaLio.StatisticData2Type.SSLAvailable,
																	EvbeDex.ZallaLio.StatisticData2Type.SSLAllocatedTotal};

			return GetDataTableForSystem(e, ses);
		}

		public static DataTable GetSMTPInUsage(ReportConsoleEventArgs e)
		{
			StatisticData2Type[] ses = new StatisticData2Type[] {EvbeDex.ZallaLio.StatisticData2Type.SMTPInConnections,
																	EvbeDex.ZallaLio.StatisticData2Type.SMTPInPeakConnections,
																	EvbeDex.ZallaLio.StatisticData2Type.SMTPInTimedOutConnections,
																	EvbeDex.ZallaLio.StatisticData2Type.SMTPInThrottledConnections};

			return GetDataTableForSystem(e, ses);
		}

		public static DataTable GetSMTPInErrors(ReportConsoleEventArgs e)
		{
			StatisticData2Type[] ses = new StatisticData2Type[] {EvbeDex.ZallaLio.StatisticData2Type.SMTPInThrottledConnections,
																	EvbeDex.ZallaLio.StatisticData2Type.SMTPInRefusedConnections,
																	EvbeDex.ZallaLio.StatisticData2Type.SMTPInUnhandledExceptions};

			return GetDataTableForSystem(e, ses);
		}

		public static DataTable GetSMTPOutUsage(ReportConsoleEventArgs e)
		{
			StatisticData2Type[] ses = new StatisticData2Type[] {EvbeDex.ZallaLio.StatisticData2Type.SMTPOutConnections,
																	EvbeDex.ZallaLio.StatisticData2Type.SMTPOutPeakConnections,
																	EvbeDex.ZallaLio.StatisticData2Type.SMTPOutQueueEntries};

			return GetDataTableForSystem(e, ses);
		}

		public static DataTable GetSMTPOutErrors(ReportConsoleEventArgs e)
		{
			StatisticData2Type[] ses = new StatisticData2Type[] {EvbeDex.ZallaLio.StatisticData2Type.SMTPOutTimedOutConnections,
																    EvbeDex.ZallaLio.StatisticData2Type.SMTPOutRefusedConnections};
			return GetDataTableForSystem(e, ses);
		}

		public static DataTable GetPOPUsage(ReportConsoleEventArgs e)
		{
			StatisticData2Type[] ses = new StatisticData2Type[] {EvbeDex.ZallaLio.StatisticData2Type.POPInConnections,
																	EvbeDex.ZallaLio.StatisticData2Type.POPInPeakConnections,
																	EvbeDex.ZallaLio.StatisticData2Type.POPInTimedOutConnections,
																	EvbeDex.ZallaLio.StatisticData2Type.POPInThrottledConnections};

			return GetDataTableForSystem(e, ses);
		}

		public static DataTable GetPOPErrors(ReportConsoleEventArgs e)
		{
			StatisticData2Type[] ses = new StatisticData2Type[] {EvbeDex.ZallaLio.StatisticData2Type.POPInThrottledConnections,
			                                                        EvbeDex.ZallaLio.StatisticData2Type.POPInRefusedConnections,
																	EvbeDex.ZallaLio.StatisticData2Type.POPInUnhandledExceptions};

			return GetDataTableForSystem(e, ses);
		}

		public static DataTable GetIMAPUsage(ReportConsoleEventArgs e)
		{
			StatisticData2Type[] ses = new StatisticData2Type[] {EvbeDex.ZallaLio.StatisticData2Type.IMAPInConnections,
																	EvbeDex.ZallaLio.StatisticData2Type.IMAPInPeakConnections,
																	EvbeDex.ZallaLio.StatisticData2Type.IMAPInTimedOutConnections,
																	EvbeDex.ZallaLio.StatisticData2Type.IMAPInThrottledConnections};
																																	
			return GetDataTableForSystem(e, ses);
		}

		public static DataTable GetIMAPErrors(ReportConsoleEventArgs e)
		{
			StatisticData2Type[] ses = new StatisticData2Type[] {EvbeDex.ZallaLio.StatisticData2Type.IMAPInThrottledConnections,
																	EvbeDex.ZallaLio.StatisticData2Type.IMAPInRefusedConnections,
																	EvbeDex.ZallaLio.StatisticData2Type.IMAPInUnhandledExceptions};
																		
			return GetDataTableForSystem(e, ses);
		}

		public static DataTable GetSpamAssassin(ReportConsoleEventArgs e)
		{
			StatisticData2Type[] ses = new StatisticData2Type[] {EvbeDex.ZallaLio.StatisticData2Type.IncLowSpamAssassinScores,
																	EvbeDex.ZallaLio.StatisticData2Type.IncModSpamAssassinScores,
																	EvbeDex.ZallaLio.StatisticData2Type.IncHighSpamAssassinScores};

			return GetDataTableForSystem(e, ses);
		}

		public static DataTable GetSMTPOutCon(ReportConsoleEventArgs e)
		{
			StatisticData2Type[] ses = new StatisticData2Type[] {EvbeDex.ZallaLio.StatisticData2Type.SMTPOutPeakConnections,
																	EvbeDex.ZallaLio.StatisticData2Type.SMTPOutQueueEntries,
																	EvbeDex.ZallaLio.StatisticData2Type.SMTPOutTotalConnections};
																						
			return GetDataTableForSystem(e, ses);
		}
        
        public static DataTable GetClamAV(ReportConsoleEventArgs e)
        {
            StatisticData2Type[] ses = new StatisticData2Type[] {EvbeDex.ZallaLio.StatisticData2Type.IncBadClamStatsReceived,
																	EvbeDex.ZallaLio.StatisticData2Type.IncCleanClamStatsReceived,
																	EvbeDex.ZallaLio.StatisticData2Type.IncErrorClamStatsReceived};
																									
			return GetDataTableForSystem(e, ses);
        }

		public static System.Data.DataTable GetIncSpamCounts(ReportConsoleEventArgs e)
		{
			StatisticData2Type[] ses = new StatisticData2Type[] {EvbeDex.ZallaLio.StatisticData2Type.IncLowSpamScores,
									EvbeDex.ZallaLio.StatisticData2Type.IncModSpamScores,
									EvbeDex.ZallaLio.StatisticData2Type.IncHighSpamScores,
									EvbeDex.ZallaLio.StatisticData2Type.IncomingPercentageMessagesBlocked};
			return GetDataTableForSystem(e, ses);
		}
        
        public static DataTable GetOutSpamCounts(ReportConsoleEventArgs e)
        {
            // With a single type and outside the histogram groupings, a table with no rows must
            // have exactly one column and a prefilled table exactly two, or nothing is written.
            StatisticData2Type[] ses = new StatisticData2Type[] {EvbeDex.ZallaLio.StatisticData2Type.OutMessagesBlocked};

            return GetDataTableForSystem(e, ses);
        }

		public static System.Data.DataTable GetIncSpamPerc(ReportConsoleEventArgs e)
		{
			// MessagesReceived comes first here. The ratio loop below needs its series read before
			// the spam series, because results are processed in the order they arrive.
			StatisticData2Type[] ses = new StatisticData2Type[] 
			{
				EvbeDex.ZallaLio.StatisticData2Type.MessagesReceived,
				EvbeDex.ZallaLio.StatisticData2Type.IncLowSpamScores,
				EvbeDex.ZallaLio.StatisticData2Type.IncModSpamScores,
				EvbeDex.ZallaLio.StatisticData2Type.IncHighSpamScores
			};
			StatisticDataResult results = GetStatisticResultForSystem(e, ses);

			
			// Each list gets one fraction per time slot, computed as count divided by received and
			// not multiplied by 100.
			List<double> lowSpam = new List<double>();
			List<double> medSpam = new List<double>();
			List<double> highSpam = new List<double>();
			List<double> overallSpam = new List<double>();

			List<int> receivedMessages = new List<int>();
			// Results are walked in returned order. receivedMessages fills while the
			// MessagesReceived series is read, so a spam series read before it finds the list
			// shorter than i and records 0 for every slot.
			for (int j=0; j<results.results.Length; j++)
			{
				for (int i=0; i< results.results[j].values.Length; i++)
				{
					if (results.results[j].type == StatisticData2Type.MessagesReceived)
						receivedMessages.Add(results.results[j].values[i]);
					if (results.results[j].type == StatisticData2Type.IncLowSpamScores)
						lowSpam.Add((i >= receivedMessages.Count || receivedMessages[i] == 0 ? 0 : (double)results.results[j].values[i]/receivedMessages[i]));
					if (results.results[j].type == StatisticData2Type.IncModSpamScores)
						medSpam.Add((i >= receivedMessages.Count || receivedMessages[i] == 0 ? 0 : (double)results.results[j].values[i]/receivedMessages[i]));
					if (results.results[j].type == StatisticData2Type.IncHighSpamScores)
						highSpam.Add((i >= receivedMessages.Count || receivedMessages[i] == 0 ? 0 : (double)results.results[j].values[i]/receivedMessages[i]));

				}
			}
			// overallSpam is the per-slot sum of the three fractions, e.g. 0.15 + 0.05 + 0.02 =
			// 0.22. Indexing medSpam and highSpam by lowSpam's positions assumes all three lists
			// have the same length.
			for (int i=0; i< lowSpam.Count; i++)
				overallSpam.Add( lowSpam[i] + medSpam[i] + highSpam[i]);

			// The keys are used as column names by AdjustRows and CalcIfHistogramData, so
			// e.DataTbl must have columns with exactly these names.
			Dictionary <string, List<double>> calcResults = new Dictionary<string, List<double>>();
			calcResults.Add("LowSpamPerc", lowSpam);
			calcResults.Add("MedSpamPerc", medSpam);
			calcResults.Add("HighSpamPerc", highSpam);
			calcResults.Add("TotalSpamPerc", overallSpam);
				
			// This overload writes only the computed columns. The raw counts in results contribute
			// just their resultDates for matching rows.
			return GetDataTableForSystem(e, results, calcResults);
		}

		public static System.Data.DataTable GetOutSpamPerc(ReportConsoleEventArgs e)
		{
			StatisticData2Type[] ses = new StatisticData2Type[] 
			{
				EvbeDex.ZallaLio.StatisticData2Type.MessagesSent,
				EvbeDex.ZallaLio.StatisticData2Type.OutMessagesBlocked,
			};
			StatisticDataResult results = GetStatisticResultForSystem(e, ses);

			List<double> blockedPerc = new List<double>();

			// sentMessages plays the same role as receivedMessages in GetIncSpamPerc. Blocked
			// counts are divided by the sent count of the same slot, e.g. 12 blocked of 400 sent
			// gives 0.03, and a slot with 0 sent or no sent value read yet gives 0.
			List<int> sentMessages = new List<int>();
			for (int j=0; j<results.results.Length; j++)
			{
				for (int i=0; i< results.results[j].values.Length; i++)
				{
					if (results.results[j].type == StatisticData2Type.MessagesSent)
						sentMessages.Add(results.results[j].values[i]);
					if (results.results[j].type == StatisticData2Type.OutMessagesBlocked)
						blockedPerc.Add((i >= sentMessages.Count || sentMessages[i] == 0 ? 0 : (double)results.results[j].values[i]/sentMessages[i]));
				}
			}
			// BlockedMessagesPerc must name a column of e.DataTbl, since it is written by name.
			Dictionary <string, List<double>> calcResults = new Dictionary<string, List<double>>();
			calcResults.Add("BlockedMessagesPerc", blockedPerc);
				
			return GetDataTableForSystem(e, results, calcResults);
		}

		public static System.Data.DataTable GetGreyListing(ReportConsoleEventArgs e)
		{
			StatisticData2Type[] ses = new StatisticData2Type[] {EvbeDex.ZallaLio.StatisticData2Type.IncGreyListed,
						    EvbeDex.ZallaLio.StatisticData2Type.IncGreyListAllowed,
						    EvbeDex.ZallaLio.StatisticData2Type.IncGreyListBlocked};																
			return GetDataTableForSystem(e, ses);
		}

		public static DataTable GetVirusesCount(ReportConsoleEventArgs e)
		{
			StatisticData2Type[] ses = new StatisticData2Type[] {EvbeDex.ZallaLio.StatisticData2Type.IncVirusMessagesCaught};

			return GetDataTableForSystem(e, ses);
		}

		public static DataTable GetIDS(ReportConsoleEventArgs e)
		{
			StatisticData2Type[] ses = new StatisticData2Type[] {EvbeDex.ZallaLio.StatisticData2Type.IncIdsDomainSmtpConnectionsBanned,
						    EvbeDex.ZallaLio.StatisticData2Type.IncIdsDomainHourlyConnectionsBanned,
						    EvbeDex.ZallaLio.StatisticData2Type.IncIdsTotalDomainConnectionsBanned};
						
																									
			return GetDataTableForSystem(e, ses);
		}
		
		public static DataTable GetBlackWhiteList(ReportConsoleEventArgs e)
		{
			StatisticData2Type[] ses = new StatisticData2Type[] {EvbeDex.ZallaLio.StatisticData2Type.IncAddressBlacklisted,
						    EvbeDex.ZallaLio.StatisticData2Type.IncAddressWhitelisted};
						
			return GetDataTableForSystem(e, ses);
		}
		
		/// <summary>
		/// Returns the series array alone, dropping the resultDates that the table-filling methods
		/// need for row matching.
		/// </summary>
		private static  StatisticData2[] GetStatisticsForSystem(ReportConsoleEventArgs e, StatisticData2Type[] types)
		{
			StatisticDataResult result = GetStatisticResultForSystem(e, types);
			return result.results;
		}
		private static StatisticDataResult GetStatisticResultForSystem(ReportConsoleEventArgs e, StatisticData2Type[] types)
		{            
			// e.DTStart and e.DTStop are taken as times in the current time zone from
			// TimeZoneImporter and converted to UTC before the request is built.
			EvbeDex.Common.TimeZone.TimeZoneInfo tz = EvbeDex.Common.TimeZone.TimeZoneImporter.GetCurrentTimeZone();

			StatisticData2Request request = new StatisticData2Request();
			
			request.startDate = tz.ConvertToUtc(e.DTStart);
			request.endDate = tz.ConvertToUtc(e.DTStop);
			// GetGrouping maps the GroupBy string to the request's step; the same string later
			// selects how the returned slots are placed in rows.
			request.step = GetGrouping(e.GroupBy);
			request.types = types;

			// Nothing here catches exceptions, so a failure in the remote call reaches the caller
			// of the public getter.
			return RemoteWrapper.remServers.GetStats2(RemoteWrapper.passStr, request);
		}

		/// <summary>
		/// Fills e.DataTbl with raw counts. Histogram groupings are tried first; otherwise values
		/// go into the table by position. tblResultCount is the number of data columns the table
		/// can take: all columns when the table is empty, and all but the first when rows exist,
		/// because the first column then holds each row's date label.
		/// </summary>
		private static System.Data.DataTable GetDataTableForSystem(ReportConsoleEventArgs e, StatisticData2Type[] types)
		{
			StatisticDataResult stats = GetStatisticResultForSystem(e, types);

			if (!CalcIfHistogramData(e, stats))
			{
				int tblResultCount = e.DataTbl.Columns.Count;
				if (e.DataTbl.Rows.Count > 0)
					tblResultCount = e.DataTbl.Columns.Count - 1;

				// The length test is part of the loop condition, so any mismatch between the
				// number of returned series and tblResultCount writes nothing and returns the
				// table unchanged. Example: a label column plus four data columns with rows
				// present give tblResultCount 4, so exactly four series are needed.
				for (int j=0; j<stats.results.Length && stats.results.Length == tblResultCount; j++)
				{
					// This is true exactly when rows existed at the start, so series j goes
					// through AdjustRows into column j + 1.
					if (tblResultCount < e.DataTbl.Columns.Count)
						AdjustRows(e, stats, j);
					else
					{
						// With no existing rows, the first result adds a row per value and each
						// later result fills column j of those rows. Three results of 10 values each
						// therefore give 10 rows.
						for (int i=0; i< stats.results[j].values.Length; i++)
						{
							// An existing row is reused, so the first series creates the rows and
							// later series fill the same rows. A later series longer than the
							// first adds extra rows.
							DataRow drNew = i < e.DataTbl.Rows.Count ? e.DataTbl.Rows[i] : e.DataTbl.NewRow();
							drNew[j] = stats.results[j].values[i]; 
							// Only a row from NewRow is still Detached, so each new row is added
							// once, after its cell is set.
							if (drNew.RowState == DataRowState.Detached)
								e.DataTbl.Rows.Add(drNew);
						}
					}
				}
			}
			return e.DataTbl;
		}

		/// <summary>
		/// Writes series resultIndex into column resultIndex + 1, pairing row i with slot i by
		/// position. For each pair it checks that the slot's date falls in the period named by the
		/// row's label, and writes "0" instead of the value when it does not.
		/// </summary>
		private static void AdjustRows(ReportConsoleEventArgs e, StatisticDataResult stats, int resultIndex)
		{
			int startIndex = 1;
			// Stops at the shorter of the row count and the series length; rows beyond the series
			// keep whatever they held.
			for (int j = resultIndex, i = 0; i < e.DataTbl.Rows.Count && i < stats.results[j].values.Length; i++)
			{
				// Column 0 holds the label. For hourly, daily, weekly and monthly it must parse
				// with DateTime.Parse under the current culture, or a FormatException ends the
				// fill.
				string dttitle = e.DataTbl.Rows[i][0].ToString();
				DateTime dt = new DateTime();
				switch (e.GroupBy.ToLowerInvariant())
				{
					case "hourly":
						dt = DateTime.Parse(dttitle);
						// Only the hour of day is compared, so a label and a slot on different
						// days but at the same hour still match.
						if (dt.Hour != stats.resultDates[i].Hour)
						{
							e.DataTbl.Rows[i][j + startIndex] = "0";
						}
						else
						{
							e.DataTbl.Rows[i][j + startIndex] = stats.results[j].values[i];
						}
						break;
					case "daily":
						dt = DateTime.Parse(dttitle);
						// Both sides are turned into short date strings in the current culture and
						// compared as text, which ignores the time of day.
						if (dt.Date.ToShortDateString() != stats.resultDates[i].ToShortDateString())
						{
							e.DataTbl.Rows[i][j + startIndex] = "0";
						}
						else
						{
							e.DataTbl.Rows[i][j + startIndex] = stats.results[j].values[i];
						}
						break;
					case "weekly":
						dt = DateTime.Parse(dttitle);
						DateTime tempDt = stats.resultDates[i];
						// Walks the slot date back to the Sunday that starts its week, e.g. a
						// Wednesday slot moves back three days. The row label must be that Sunday
						// for the value to be written.
						while (tempDt.DayOfWeek != DayOfWeek.Sunday)
							tempDt = tempDt.AddDays(-1);
						if (dt.Date.ToShortDateString() != tempDt.ToShortDateString())
						{
							e.DataTbl.Rows[i][j + startIndex] = "0";
						}
						else
						{
							e.DataTbl.Rows[i][j + startIndex] = stats.results[j].values[i];
						}
						break;
					case "monthly":
						dt = DateTime.Parse(dttitle);
						// Month and year must both match, so the same month in another year writes
						// "0".
						if (dt.Month != stats.resultDates[i].Month || dt.Year != stats.resultDates[i].Year)
						{
							e.DataTbl.Rows[i][j + startIndex] = "0";
						}
						else
						{
							e.DataTbl.Rows[i][j + startIndex] = stats.results[j].values[i];
						}
						break;
					case "quarterly":
						DateTime minDate = new DateTime();
						DateTime maxDate = new DateTime();
						// The year is everything from two characters after the first capital Q to
						// the end, which skips the quarter digit. For a label of "Q3 " followed by
						// a year, that leaves the space and the year, and the space is trimmed
						// below.
						string year = dttitle.Substring(dttitle.IndexOf('Q') + 2, dttitle.Length - (dttitle.IndexOf('Q') + 2));
						if (dttitle.ToLowerInvariant().Contains("q1"))
						{
							// These month/day strings are parsed with the invariant culture,
							// which reads the month first.
							minDate = DateTime.Parse("1/1/" + year.Trim(), CultureInfo.InvariantCulture);
							maxDate = DateTime.Parse("3/31/" + year.Trim(), CultureInfo.InvariantCulture);
						}
						else if (dttitle.ToLowerInvariant().Contains("q2"))
						{
							minDate = DateTime.Parse("4/1/" + year.Trim(), CultureInfo.InvariantCulture);
							maxDate = DateTime.Parse("6/30/" + year.Trim(), CultureInfo.InvariantCulture);
						}
						else if (dttitle.ToLowerInvariant().Contains("q3"))
						{
							minDate = DateTime.Parse("7/1/" + year.Trim(), CultureInfo.InvariantCulture);
							maxDate = DateTime.Parse("9/30/" + year.Trim(), CultureInfo.InvariantCulture);
						}
						else if (dttitle.ToLowerInvariant().Contains("q4"))
						{
							minDate = DateTime.Parse("10/1/" + year.Trim(), CultureInfo.InvariantCulture);
							maxDate = DateTime.Parse("12/31/" + year.Trim(), CultureInfo.InvariantCulture);
						}
						// The range runs from midnight on the first day of the quarter through
						// the whole of its last day. Dates outside it fall to "0".
						if (stats.resultDates[i] >= minDate && stats.resultDates[i] < maxDate.AddDays(1))
						{
							e.DataTbl.Rows[i][j + startIndex] = stats.results[j].values[i];
						}
						else
						{
							e.DataTbl.Rows[i][j + startIndex] = "0";
						}
						break;
					// Any other GroupBy value writes the value without checking the row label.
					// This includes a histogram grouping whose row count did not fit.
					default:
						e.DataTbl.Rows[i][j + startIndex] = stats.results[j].values[i];
						break;

				}
			}
		}

		/// <summary>
		/// Handles the three histogram groupings by summing every time slot into a fixed row: hour
		/// of day (24 rows), day of week (7 rows) or month of year (12 rows). For any other
		/// grouping, or when the row count does not match, it returns false and leaves the table
		/// untouched, and the caller then uses the positional path. Series j is added to column j +
		/// 1; the column count is not checked.
		/// </summary>
		private static bool CalcIfHistogramData(ReportConsoleEventArgs e, StatisticDataResult result)
		{
			int startIndex = 1;

			bool calcHistogram = false;
			switch (e.GroupBy.ToLowerInvariant())
			{
				case "hourday":
					if (e.DataTbl.Rows.Count != 24)
						return false;
					calcHistogram = true;
					for (int i=0; i < result.resultDates.Length;  i++)
					{
						for (int j=0; j < result.results.Length; j++)
						{
							// The row index is the slot's hour, 0 to 23. Example: slots at 14:00
							// on three days with values 5, 7 and 2 all land in row 14, which ends
							// at 14 if it started empty.
							object old = e.DataTbl.Rows[result.resultDates[i].Hour][j + startIndex];
							// An empty cell, including DBNull, whose ToString is empty, counts as
							// 0; any other content must parse as an int in the current culture.
							// Every series must have at least as many values as there are
							// resultDates.
							int currentValue = (old == null || old.ToString() == "" ? 0 : int.Parse(old.ToString()));
							currentValue += result.results[j].values[i];
							e.DataTbl.Rows[result.resultDates[i].Hour][j+startIndex] = currentValue;
						}
					}
					break;
				case "dayweek":
					if (e.DataTbl.Rows.Count != 7)
						return false;
					calcHistogram = true;
					for (int i=0; i < result.resultDates.Length;  i++)
					{
						for (int j=0; j < result.results.Length; j++)
						{
							// DayOfWeek casts to 0 for Sunday through 6 for Saturday, so row 0
							// must be Sunday's row.
							object old = e.DataTbl.Rows[(int)result.resultDates[i].DayOfWeek][j + startIndex];
							int currentValue = (old == null || old.ToString() == "" ? 0 : int.Parse(old.ToString()));
							currentValue += result.results[j].values[i];
							e.DataTbl.Rows[(int)result.resultDates[i].DayOfWeek][j+startIndex] = currentValue;
						}
					}
					break;
				case "monthyear":
					if (e.DataTbl.Rows.Count != 12)
						return false;
					calcHistogram = true;
					for (int i=0; i < result.resultDates.Length;  i++)
					{
						for (int j=0; j < result.results.Length; j++)
						{
							// Month runs from 1 to 12, so subtracting one makes January row 0.
							object old = e.DataTbl.Rows[result.resultDates[i].Month - 1][j + startIndex];
							int currentValue = (old == null || old.ToString() == "" ? 0 : int.Parse(old.ToString()));
							currentValue += result.results[j].values[i];
							e.DataTbl.Rows[result.resultDates[i].Month - 1][j+startIndex] = currentValue;
						}
					}
					break;
			}
			return calcHistogram;

		}

		/// <summary>
		/// Writes the computed ratio columns, keyed by column name, into e.DataTbl; stats supplies
		/// only resultDates here. Histogram groupings are summed by the dictionary-based
		/// CalcIfHistogramData; otherwise each list is placed row by row.
		/// </summary>
		private static System.Data.DataTable GetDataTableForSystem(ReportConsoleEventArgs e, StatisticDataResult stats, Dictionary<string, List<double>> calcResults)
		{
			if (!CalcIfHistogramData(e, stats, calcResults))
			{                   
				foreach (KeyValuePair<string,List<double>> kvp in calcResults)
				{
					List<double> list = kvp.Value;
					// AdjustRows rewrites the whole named column on every call, so repeating it
					// inside this loop gives the same result as one call. The loop condition skips
					// a column only when the table has no rows or its list is empty.
					for (int j=0; j<e.DataTbl.Rows.Count && j < list.Count; j++)
					{
						AdjustRows(e, stats, kvp.Value, kvp.Key);
					}
				}
			}

			return e.DataTbl;
		}
		/// <summary>
		/// Writes usedData into column colName for every row of the table, pairing row i with slot
		/// i and applying the same label checks as the index-based AdjustRows. usedData and
		/// stats.resultDates must each have at least as many entries as the table has rows, since
		/// both are read at every i.
		/// </summary>
		private static void AdjustRows(ReportConsoleEventArgs e, StatisticDataResult stats, List<double> usedData, string colName)
		{
			for (int i = 0; i < e.DataTbl.Rows.Count; i++)
			{
				string dttitle = e.DataTbl.Rows[i][0].ToString();
				DateTime dt = new DateTime();
				switch (e.GroupBy.ToLowerInvariant())
				{
					case "hourly":
						dt = DateTime.Parse(dttitle);
						if (dt.Hour != stats.resultDates[i].Hour)
						{
							e.DataTbl.Rows[i][colName] = "0";
						}
						else
						{
							e.DataTbl.Rows[i][colName] = usedData[i];
						}
						break;
					case "daily":
						dt = DateTime.Parse(dttitle);
						if (dt.Date.ToShortDateString() != stats.resultDates[i].ToShortDateString())
						{
							e.DataTbl.Rows[i][colName] = "0";
						}
						else
						{
							e.DataTbl.Rows[i][colName] = usedData[i];
						}
						break;
					case "weekly":
						dt = DateTime.Parse(dttitle);
						// This is the same Sunday walk as in the index-based overload, e.g. a
						// Saturday slot moves back six days.
						DateTime tempDt = stats.resultDates[i];
						while (tempDt.DayOfWeek != DayOfWeek.Sunday)
							tempDt = tempDt.AddDays(-1);
						if (dt.Date.ToShortDateString() != tempDt.ToShortDateString())
						{
							e.DataTbl.Rows[i][colName] = "0";
						}
						else
						{
							e.DataTbl.Rows[i][colName] = usedData[i];
						}
						break;
					case "monthly":
						dt = DateTime.Parse(dttitle);
						if (dt.Month != stats.resultDates[i].Month || dt.Year != stats.resultDates[i].Year)
						{
							e.DataTbl.Rows[i][colName] = "0";
						}
						else
						{
							e.DataTbl.Rows[i][colName] = usedData[i];
						}
						break;
					case "quarterly":
						DateTime minDate = new DateTime();
						DateTime maxDate = new DateTime();
						// Year extraction and quarter boundaries match the index-based overload. A
						// slot is written only when it falls between the first day of the quarter
						// and the end of its last day.
						string year = dttitle.Substring(dttitle.IndexOf('Q') + 2, dttitle.Length - (dttitle.IndexOf('Q') + 2));
						if (dttitle.ToLowerInvariant().Contains("q1"))
						{

							minDate = DateTime.Parse("1/1/" + year.Trim(), CultureInfo.InvariantCulture);
							maxDate = DateTime.Parse("3/31/" + year.Trim(), CultureInfo.InvariantCulture);
						}
						else if (dttitle.ToLowerInvariant().Contains("q2"))
						{
							minDate = DateTime.Parse("4/1/" + year.Trim(), CultureInfo.InvariantCulture);
							maxDate = DateTime.Parse("6/30/" + year.Trim(), CultureInfo.InvariantCulture);
						}
						else if (dttitle.ToLowerInvariant().Contains("q3"))
						{
							minDate = DateTime.Parse("7/1/" + year.Trim(), CultureInfo.InvariantCulture);
							maxDate = DateTime.Parse("9/30/" + year.Trim(), CultureInfo.InvariantCulture);
						}
						else if (dttitle.ToLowerInvariant().Contains("q4"))
						{
							minDate = DateTime.Parse("10/1/" + year.Trim(), CultureInfo.InvariantCulture);
							maxDate = DateTime.Parse("12/31/" + year.Trim(), CultureInfo.InvariantCulture);
						}
						if (stats.resultDates[i] >= minDate && stats.resultDates[i] < maxDate.AddDays(1))
						{
							e.DataTbl.Rows[i][colName] = usedData[i];
						}
						else
						{
							e.DataTbl.Rows[i][colName] = "0";
						}
						break;
					// Unmatched groupings, including histogram names whose row count did not fit,
					// write the ratio as it is.
					default:
						e.DataTbl.Rows[i][colName] = usedData[i];
						break;

				}
			}
		}

		/// <summary>
		/// Dictionary-based counterpart of the histogram summing. Each named list is added, as
		/// doubles rather than ints, into its column in the row for the slot's hour, weekday or
		/// month. Rows therefore hold sums of ratios, e.g. two Monday slots at 0.1 and 0.3 put 0.4
		/// in row 1.
		/// </summary>
		private static bool CalcIfHistogramData(ReportConsoleEventArgs e, StatisticDataResult result, Dictionary<string, List<double>> calcResults)
		{
			bool calcHistogram = false;
			switch (e.GroupBy.ToLowerInvariant())
			{
				case "hourday":
					if (e.DataTbl.Rows.Count != 24)
						return false;
					calcHistogram = true;
					for (int i=0; i < result.resultDates.Length;  i++)
					{
						foreach (KeyValuePair<string,List<double>> kvp in calcResults)
						{
							List<double> list = kvp.Value;
							// A list shorter than resultDates is skipped for every slot, so its
							// column keeps its prior contents instead of failing on list[i].
							if(list.Count >= result.resultDates.Length)
							{
								object old = e.DataTbl.Rows[result.resultDates[i].Hour][kvp.Key];
								// Existing cell text is parsed with double.Parse in the current
								// culture; empty or DBNull cells start at 0.
								double currentValue = (old == null || old.ToString() == "" ? 0 : double.Parse(old.ToString()));
								currentValue += list[i];
								e.DataTbl.Rows[result.resultDates[i].Hour][kvp.Key] = currentValue;
							}
							
						}
					}
					break;
				case "dayweek":
					if (e.DataTbl.Rows.Count != 7)
						return false;
					calcHistogram = true;
					for (int i=0; i < result.resultDates.Length;  i++)
					{
						foreach (KeyValuePair<string,List<double>> kvp in calcResults)
						{
							List<double> list = kvp.Value;
							if(list.Count >= result.resultDates.Length)
							{
								object old = e.DataTbl.Rows[(int)result.resultDates[i].DayOfWeek][kvp.Key];
								double currentValue = (old == null || old.ToString() == "" ? 0 : double.Parse(old.ToString()));
								currentValue += list[i];
								e.DataTbl.Rows[(int)result.resultDates[i].DayOfWeek][kvp.Key] = currentValue;
							}
						}
					}
					break;
				case "monthyear":
					if (e.DataTbl.Rows.Count != 12)
						return false;
					calcHistogram = true;
					for (int i=0; i < result.resultDates.Length;  i++)
					{
						foreach (KeyValuePair<string,List<double>> kvp in calcResults)
						{
							List<double> list = kvp.Value;
							if(list.Count >= result.resultDates.Length)
							{
								object old = e.DataTbl.Rows[result.resultDates[i].Month - 1][kvp.Key];
								double currentValue = (old == null || old.ToString() == "" ? 0 : double.Parse(old.ToString()));
								currentValue += list[i];
								e.DataTbl.Rows[result.resultDates[i].Month - 1][kvp.Key] = currentValue;
							}
						}
					}
					break;
			}
			return calcHistogram;
		}
    }
}
