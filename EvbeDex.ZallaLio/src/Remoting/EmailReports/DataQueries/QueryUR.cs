/*
 * Builds per-user report tables for the e-mail reporting console from data fetched through
 * RemoteWrapper.remMail. Folder disk usage is read directly as one row per folder. Every other
 * report names a list of UserStatType counters, asks the server for them over the user's date
 * range in that user's time zone, and writes the returned series into e.DataTbl. Histogram
 * groupings (hour of day, day of week, month of year) sum values into fixed buckets of 24, 7 or 12
 * rows; other groupings match each result date against the date label already in column 0 of the
 * same row. Nothing is written unless the table's columns line up with the number of counters
 * requested.
 */
using EvbeDex.DNS;
using EvbeDex.ReportEngine;
using EvbeDex.ZallaLio.Remoting;

using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;

namespace EvbeDex.ZallaLio.Remoting.EmailReports.DataQueries
{
	#region QueryUserReports
	/// <summary>
	/// Every public method is static and works only on the table and settings carried in the
	/// ReportConsoleEventArgs it is given, so the same args object serves as both input and output.
	/// </summary>
	public class QueryUR : QueryBase
	{
		/// <summary>
		/// Replaces any existing rows with one row per mail folder of e.UserAddress, ignoring
		/// GroupBy and the date range; the table must already have Folder and DiskUsage columns.
		/// </summary>
		public static DataTable GetDiskUsage(ReportConsoleEventArgs e)
		{
			e.DataTbl.Rows.Clear();
			DataRow row;

			Folder[] mailFolders = RemoteWrapper.remMail.ListFolders(RemoteWrapper.passStr, e.UserAddress, false);
			foreach (Folder fldr in mailFolders)
			{
				row = e.DataTbl.NewRow();

				// Folder names are compared case-insensitively, so the two special folders get a
				// translated label while every other folder keeps its own name.
				if (fldr.Name.ToLowerInvariant() == "junk e-mail")
					row["Folder"] = ReportingEngine.Translate("@JunkEmail");
				else if (fldr.Name.ToLowerInvariant() == "deleted items")
					row["Folder"] = ReportingEngine.Translate("@DeletedItems");
				else
					row["Folder"] = fldr.Name;

				// Size is divided by 1048576 (1024 × 1024) as a double; a size of 5242880 gives
				// 5.0.
				row["DiskUsage"] = ((fldr.Size / 1048576.0));
				e.DataTbl.Rows.Add(row);
			}

			return e.DataTbl;
		}
		/// <summary>
		/// Each Get method below only picks which counters to request; the array order fixes the
		/// column each counter lands in, with result i going to column i + 1 when rows already
		/// exist.
		/// </summary>
		public static DataTable GetMessageData(ReportConsoleEventArgs e)
		{
			//Messages:d, Size:d
			UserStatType[] types = new UserStatType[] { UserStatType.MessageSize, UserStatType.AccountDiskSpaceUsed };
            return GetDataTableForUser(e, types);
		}
		/// <summary>
		/// Requests four counters, so the table needs four value columns besides the date column
		/// before anything is filled.
		/// </summary>
		public static DataTable GetMessageTraffic(ReportConsoleEventArgs e)
		{
			//IN:d #OUT:d #SPAM:d
			UserStatType[] types = new UserStatType[] { UserStatType.IncomingMessages, UserStatType.OutgoingMessages, UserStatType.NumberOfSpamMessages, UserStatType.NumberOfOutgoingSpamMessages };
			return GetDataTableForUser(e, types);
		}
		public static DataTable GetThrottledMsgCon(ReportConsoleEventArgs e)
		{
            UserStatType[] types = new UserStatType[] { UserStatType.SmtpSenderQueueMessagesThrottled, UserStatType.SmtpSenderQueueConnectionsThrottled, UserStatType.SmtpSenderQueueThrottledDelayConnections };
			return GetDataTableForUser(e, types);
		}
		public static DataTable GetThrottleViolations(ReportConsoleEventArgs e)
		{
            UserStatType[] types = new UserStatType[] { UserStatType.DomainConnectionViolations, UserStatType.DomainMessageViolations, UserStatType.DomainThrottleExceededViolation };
			return GetDataTableForUser(e, types);
		}
		public static DataTable GetSMTPInUsage(ReportConsoleEventArgs e)
		{
			//Accepted:d Rejected:d
			UserStatType[] types = new UserStatType[] { UserStatType.IncomingSMTPConnectionsAccepted, UserStatType.IncomingSMTPConnectionsRejected };
			return GetDataTableForUser(e, types);
		}
		public static DataTable GetSMTPInErrors(ReportConsoleEventArgs e)
		{
			//Smtp:d WrongPassword:d Recip./Auth.:d
			UserStatType[] types = new UserStatType[] { UserStatType.IncomingSMTPErrors, UserStatType.IncomingSMTPWrongPassword, UserStatType.IncomingSMTPAuthenticationDenied };
			return GetDataTableForUser(e, types);
		}
		public static DataTable GetSMTPOutUsage(ReportConsoleEventArgs e)
		{
			//Accepted:d Rejected:d
			UserStatType[] types = new UserStatType[] { UserStatType.OutgoingSMTPConnectionsAccepted, UserStatType.OutgoingSMTPConnectionsRejected };
			return GetDataTableForUser(e, types);
		}
		public static DataTable GetSMTPOutErrors(ReportConsoleEventArgs e)
		{
			//Errors:d WrongPassword
			UserStatType[] types = new UserStatType[] { UserStatType.OutgoingSMTPErrors, UserStatType.OutgoingSMTPWrongPassword };
			return GetDataTableForUser(e, types);
		}
		public static DataTable GetPOPUsage(ReportConsoleEventArgs e)
		{
			//Accepted:d Rejected:d
			UserStatType[] types = new UserStatType[] { UserStatType.IncomingPOPConnectionsAccepted, UserStatType.IncomingPOPConnectionsRejected };
			return GetDataTableForUser(e, types);
		}
		public static DataTable GetPOPErrors(ReportConsoleEventArgs e)
		{
			//POP3:d WrongPassword:d USER/AUTH:d
			UserStatType[] types = new UserStatType[] { UserStatType.IncomingPOPErrors, UserStatType.IncomingPOPWrongPassword, UserStatType.IncomingPOPAuthenticationDenied };
			return GetDataTableForUser(e, types);
		}
		public static DataTable GetIMAPUsage(ReportConsoleEventArgs e)
		{
			//Accepted:d Rejected:d
			UserStatType[] types = new UserStatType[] { UserStatType.IncomingIMAPConnectionsAccepted, UserStatType.IncomingIMAPConnectionsRejected };
			return GetDataTableForUser(e, types);
		}
		public static DataTable GetIMAPErrors(ReportConsoleEventArgs e)
		{
			//IMAP4:d WrongPassword:d AUTH:d
			UserStatType[] types = new UserStatType[] { UserStatType.IncomingIMAPErrors, UserStatType.IncomingIMAPWrongPassword, UserStatType.IncomingIMAPAuthenticationDenied };
			return GetDataTableForUser(e, types);
		}
		public static DataTable GetTrustedSenders(ReportConsoleEventArgs e)
		{
			//Count:d
			UserStatType[] types = new UserStatType[] { UserStatType.MessagesReceivedFromTrustedSender };
			return GetDataTableForUser(e, types);
		}
		/// <summary>
		/// NumberOfSpamMessages is last, so the total lands in the column after the Low, Med and
		/// High counts.
		/// </summary>
		public static DataTable GetIncSpam(ReportConsoleEventArgs e)
		{
			//Low:d Med:d High:d, #Total:d
			UserStatType[] types = new UserStatType[] { UserStatType.IncomingSMTPSpamBlockedLow, UserStatType.IncomingSMTPSpamBlockedMed, UserStatType.IncomingSMTPSpamBlockedHigh, UserStatType.NumberOfSpamMessages };
			return GetDataTableForUser(e, types);
		}
		public static DataTable GetOutSpam(ReportConsoleEventArgs e)
		{
			//Total
			UserStatType[] types = new UserStatType[] { UserStatType.NumberOfOutgoingSpamMessages };
			return GetDataTableForUser(e, types);
		}
		/// <summary>
		/// Requests three counters, the last being TurnedOutgoingGreyListingOn, so three value
		/// columns are needed.
		/// </summary>
		public static DataTable GetGreyListing(ReportConsoleEventArgs e)
		{
			//Blocked/Allowed
			UserStatType[] types = new UserStatType[] { UserStatType.GreyListedBlocked, UserStatType.GreyListedAllowed, UserStatType.TurnedOutgoingGreyListingOn };
			return GetDataTableForUser(e, types);
		}
		public static DataTable GetVirusesCount(ReportConsoleEventArgs e)
		{
			//Found:d 
			UserStatType[] types = new UserStatType[] { UserStatType.VirusesDetected };
			return GetDataTableForUser(e, types);
		}

		/// <summary>
		/// Sends the same request as GetStatisticResultForUser but hands back only the per-counter
		/// series, dropping resultDates.
		/// </summary>
		private static UserStatData[] GetStatisticsForUser(ReportConsoleEventArgs e, UserStatType[] types)
		{
			UserStatDataResult res = GetStatisticResultForUser(e, types);
			return res.results;
		}
		/// <summary>
		/// Builds and sends the stats request: start and stop are taken as local times of the user
		/// and converted to UTC with the time zone looked up from that user's own settings, and the
		/// zone index is passed along in the request as well.
		/// </summary>
		private static UserStatDataResult GetStatisticResultForUser(ReportConsoleEventArgs e, UserStatType[] types)
		{
			int userTimeZoneIndex = DateRangeHelper.GetUsersTimeZoneIndex(e.UserAddress);
			EvbeDex.Common.TimeZone.TimeZoneInfo tz = EvbeDex.Common.TimeZone.TimeZoneImporter.GetValidTimeZone(userTimeZoneIndex, true);

			UserStatRequest req = new UserStatRequest();
			req.startDate = tz.ConvertToUtc(e.DTStart);
			req.endDate = tz.ConvertToUtc(e.DTStop);
			// The inherited GetGrouping maps the GroupBy text to the request's step.
			req.step = GetGrouping(e.GroupBy);
			req.types = types;
            req.timeZoneIndex = userTimeZoneIndex;

			return RemoteWrapper.remMail.GetStatsForUser(RemoteWrapper.passStr, e.UserAddress, req);
		}

		/// <summary>
		/// Fills e.DataTbl from one stats request; histogram groupings are tried first, and only if
		/// CalcIfHistogramData returns false does the time-series path below run.
		/// </summary>
		private static DataTable GetDataTableForUser(ReportConsoleEventArgs e, UserStatType[] types)
		{
            UserStatDataResult res = GetStatisticResultForUser(e, types);
            if(CalcIfHistogramData(e, res) == false) {
            	// When rows already exist, column 0 holds their date labels, so one column fewer
            	// is left for values; a table of Date plus four counter columns gives colCount 4.
            	int colCount = e.DataTbl.Columns.Count;
            	if(e.DataTbl.Rows.Count > 0)
                	colCount = e.DataTbl.Columns.Count - 1;
                // The length check sits in the loop condition, so a count mismatch (say three
                // results for four value columns) writes nothing and the table is returned
                // unchanged.
                for(int i=0; i<res.results.Length && res.results.Length == colCount; i++) {
                    // True only when rows existed, and then values are merged into those rows by
                    // date. With an empty table each value instead becomes a new row with only
                    // column i set, so a result's values are stacked down the table rather than
                    // side by side.
                    if(colCount < e.DataTbl.Columns.Count) {
                        AdjustRows(e, res, i);
                    } else {
                        for(int j=0; j<res.results[i].values.Length; j++) {
                            DataRow row = e.DataTbl.NewRow();
                            row[i] = res.results[i].values[j];
                            e.DataTbl.Rows.Add(row);
                        }
                    }
                }
            }

			return e.DataTbl;
		}
		/// <summary>
		/// Writes result resultIndex into column resultIndex + 1, pairing table row j with result
		/// entry j purely by position, so rows must already be in the same order as resultDates. It
		/// stops at the shorter of the row count and the value count. A row whose date label does
		/// not match its paired result date gets the string "0" instead of the value.
		/// </summary>
		private static void AdjustRows(ReportConsoleEventArgs e, UserStatDataResult stats, int resultIndex)
		{
			int otherColIndex = 1;

			for(int i = resultIndex, j = 0; j < e.DataTbl.Rows.Count && j < stats.results[i].values.Length; j++)
			{
				string refDate = e.DataTbl.Rows[j][0].ToString();
				DateTime dateOfRow = new DateTime();
				// Hourly compares only the hour, so a row labelled 10:00 matches a result at 10:00
				// on any day.
				if (e.GroupBy.ToLowerInvariant() == "hourly")
				{
					dateOfRow = DateTime.Parse(refDate);
					if (dateOfRow.Hour == stats.resultDates[j].Hour)
						e.DataTbl.Rows[j][i + otherColIndex] = stats.results[i].values[j];
					else
						e.DataTbl.Rows[j][i + otherColIndex] = "0";
				}
				else if (e.GroupBy.ToLowerInvariant() == "daily")
				{
					dateOfRow = DateTime.Parse(refDate);
					// Daily compares the current culture's short date strings, so the time of day
					// is ignored.
					if (dateOfRow.Date.ToShortDateString() == stats.resultDates[j].ToShortDateString())
						e.DataTbl.Rows[j][i + otherColIndex] = stats.results[i].values[j];
					else
						e.DataTbl.Rows[j][i + otherColIndex] = "0";
				}
				else if (e.GroupBy.ToLowerInvariant() == "weekly")
				{
					dateOfRow = DateTime.Parse(refDate);
					// Weekly rows are labelled by the Sunday that starts the week: a result dated
					// on a Wednesday is stepped back one day at a time to the previous Sunday
					// before comparing.
					DateTime firstDayOfWeek = stats.resultDates[j];
					while (firstDayOfWeek.DayOfWeek != DayOfWeek.Sunday)
						firstDayOfWeek = firstDayOfWeek.AddDays(-1);
					if (dateOfRow.Date.ToShortDateString() == firstDayOfWeek.ToShortDateString())
						e.DataTbl.Rows[j][i + otherColIndex] = stats.results[i].values[j];
					else
						e.DataTbl.Rows[j][i + otherColIndex] = "0";
				}
				else if (e.GroupBy.ToLowerInvariant() == "monthly")
				{
					dateOfRow = DateTime.Parse(refDate);
					// Monthly needs both the month and the year to be equal.
					if (dateOfRow.Month == stats.resultDates[j].Month && dateOfRow.Year == stats.resultDates[j].Year)
						e.DataTbl.Rows[j][i + otherColIndex] = stats.results[i].values[j];
					else
						e.DataTbl.Rows[j][i + otherColIndex] = "0";
				}
				else if (e.GroupBy.ToLowerInvariant() == "quarterly")
				{
					DateTime startDate = new DateTime();
					DateTime endDate = new DateTime();
					// The year is the text from two characters after the first capital Q to the
					// end of the label, so a label of Q, digit, space, year yields just the year.
					string year = refDate.Substring(refDate.IndexOf('Q') + 2, refDate.Length - (refDate.IndexOf('Q') + 2));
					// The quarter is found case-insensitively, and the bounds are parsed as
					// month/day/year with the invariant culture so they don't depend on the
					// server's locale.
					if (refDate.ToLowerInvariant().Contains("q1")) {
						startDate = DateTime.Parse("1/1/" + year.Trim(), CultureInfo.InvariantCulture);
						endDate = DateTime.Parse("3/31/" + year.Trim(), CultureInfo.InvariantCulture);
					} else if (refDate.ToLowerInvariant().Contains("q2")) {
						startDate = DateTime.Parse("4/1/" + year.Trim(), CultureInfo.InvariantCulture);
						endDate = DateTime.Parse("6/30/" + year.Trim(), CultureInfo.InvariantCulture);
					} else if (refDate.ToLowerInvariant().Contains("q3")) {
						startDate = DateTime.Parse("7/1/" + year.Trim(), CultureInfo.InvariantCulture);
						endDate = DateTime.Parse("9/30/" + year.Trim(), CultureInfo.InvariantCulture);
					} else if (refDate.ToLowerInvariant().Contains("q4")) {
						startDate = DateTime.Parse("10/1/" + year.Trim(), CultureInfo.InvariantCulture);
						endDate = DateTime.Parse("12/31/" + year.Trim(), CultureInfo.InvariantCulture);
					}
					// The range runs from midnight on the quarter's first day through the end of
					// its last day.
					if (stats.resultDates[j] >= startDate && stats.resultDates[j] < endDate.AddDays(1))
						e.DataTbl.Rows[j][i + otherColIndex] = stats.results[i].values[j];
					else
						e.DataTbl.Rows[j][i + otherColIndex] = "0";
				}
				else
					e.DataTbl.Rows[j][i + otherColIndex] = stats.results[i].values[j];
			}
		}
        /// <summary>
        /// Handles the three histogram groupings. Each needs the table to hold exactly one row per
        /// bucket (24 hours, 7 days with Sunday as row 0, 12 months); otherwise it returns false
        /// and the caller falls back to AdjustRows. Values are added to what the cell already
        /// holds, so counts from many days fold into one bucket: results of 3 and 5, both at 09:00
        /// on different days, give row 9 a value of 8.
        /// </summary>
        private static bool CalcIfHistogramData(ReportConsoleEventArgs e, UserStatDataResult result)
        {
            // Column 0 holds the bucket label, so result i goes into column i + 1.
            int otherColIndex = 1;
            bool ranOnce = false;
            if(e.GroupBy.ToLowerInvariant() == "hourday") {
                if(e.DataTbl.Rows.Count != 24)
                    return false;
                ranOnce = true;
                for(int j=0; j<result.resultDates.Length; j++) {
                    for (int i = 0; i < result.results.Length; i++) {
                        object currentObj = e.DataTbl.Rows[result.resultDates[j].Hour][i + otherColIndex];
                        // A null or empty cell counts as 0; anything else must parse as an int.
                        int baseVal = (currentObj == null || currentObj.ToString() == "") ? 0 : int.Parse(currentObj.ToString());
                        baseVal += result.results[i].values[j];
                        e.DataTbl.Rows[result.resultDates[j].Hour][i + otherColIndex] = baseVal;
                    }
                }
            } else if(e.GroupBy.ToLowerInvariant() == "dayweek") {
                if(e.DataTbl.Rows.Count != 7)
                    return false;
                ranOnce = true;
                for(int j=0; j<result.resultDates.Length; j++) {
                    for(int i=0; i<result.results.Length; i++) {
                        // The numeric value of DayOfWeek (Sunday 0 to Saturday 6) picks the row.
                        object currentObj = e.DataTbl.Rows[(int)result.resultDates[j].DayOfWeek][i + otherColIndex];
                        int baseVal = (currentObj == null || currentObj.ToString() == "") ? 0 : int.Parse(currentObj.ToString());
                        baseVal += result.results[i].values[j];
                        e.DataTbl.Rows[(int)result.resultDates[j].DayOfWeek][i + otherColIndex] = baseVal;
                    }
                }
            } else if(e.GroupBy.ToLowerInvariant() == "monthyear") {
                if(e.DataTbl.Rows.Count != 12)
                    return false;
                ranOnce = true;
                for(int j=0; j<result.resultDates.Length; j++) {
                    for(int i=0; i<result.results.Length; i++) {
                        // Months run from 1 to 12, so January lands in row 0.
                        object currentObj = e.DataTbl.Rows[result.resultDates[j].Month - 1][i + otherColIndex];
                        int baseVal = (currentObj == null || currentObj.ToString() == "") ? 0 : int.Parse(currentObj.ToString());
                        baseVal += result.results[i].values[j];
                        e.DataTbl.Rows[result.resultDates[j].Month - 1][i + otherColIndex] = baseVal;
                    }
                }
            }
            // True only when one of the three histogram groupings matched and the row count was
            // right.
            return ranOnce;
        }
		/// <summary>
		/// In this variant calcResults maps a column name to an already computed series of doubles,
		/// one entry per result date, and each series is written under its own column name rather
		/// than by position.
		/// </summary>
		private static System.Data.DataTable GetDataTableForDomain(ReportConsoleEventArgs e, UserStatDataResult stats, Dictionary<string, List<double>> calcResults)
		{
			if(CalcIfHistogramData(e, stats, calcResults) == false)
			{
				foreach(KeyValuePair<string, List<double>> item in calcResults)
					AdjustRows(e, stats, item.Value, item.Key);
			}
			return e.DataTbl;
		}
		/// <summary>
		/// Uses the same date matching as the positional AdjustRows, but it visits every table row
		/// and writes usedData[j] into the named column, so resultDates and usedData must each have
		/// at least as many entries as the table has rows.
		/// </summary>
		private static void AdjustRows(ReportConsoleEventArgs e, UserStatDataResult stats, List<double> usedData, string colName)
		{
			for (int j = 0; j < e.DataTbl.Rows.Count; j++)
			{
				string refDate = e.DataTbl.Rows[j][0].ToString();
				DateTime dateOfRow = new DateTime();
				if (e.GroupBy.ToLowerInvariant() == "hourly")
				{
					dateOfRow = DateTime.Parse(refDate);
					if (dateOfRow.Hour == stats.resultDates[j].Hour)
						e.DataTbl.Rows[j][colName] = usedData[j];
					else
						e.DataTbl.Rows[j][colName] = "0";
				}
				else if (e.GroupBy.ToLowerInvariant() == "daily")
				{
					dateOfRow = DateTime.Parse(refDate);
					if (dateOfRow.Date.ToShortDateString() == stats.resultDates[j].ToShortDateString())
						e.DataTbl.Rows[j][colName] = usedData[j];
					else
						e.DataTbl.Rows[j][colName] = "0";
				}
				else if (e.GroupBy.ToLowerInvariant() == "weekly")
				{
					dateOfRow = DateTime.Parse(refDate);
					DateTime firstDayOfWeek = stats.resultDates[j];
					while (firstDayOfWeek.DayOfWeek != DayOfWeek.Sunday)
						firstDayOfWeek = firstDayOfWeek.AddDays(-1);
					if (dateOfRow.Date.ToShortDateString() == firstDayOfWeek.ToShortDateString())
						e.DataTbl.Rows[j][colName] = usedData[j];
					else
						e.DataTbl.Rows[j][colName] = "0";
				}
				else if (e.GroupBy.ToLowerInvariant() == "monthly")
				{
					dateOfRow = DateTime.Parse(refDate);
					if (dateOfRow.Month == stats.resultDates[j].Month && dateOfRow.Year == stats.resultDates[j].Year)
						e.DataTbl.Rows[j][colName] = usedData[j];
					else
						e.DataTbl.Rows[j][colName] = "0";
				}
				else if (e.GroupBy.ToLowerInvariant() == "quarterly")
				{
					DateTime startDate = new DateTime();
					DateTime endDate = new DateTime();
					string year = refDate.Substring(refDate.IndexOf('Q') + 2, refDate.Length - (refDate.IndexOf('Q') + 2));
					if (refDate.ToLowerInvariant().Contains("q1"))
					{
						startDate = DateTime.Parse("1/1/" + year.Trim(), CultureInfo.InvariantCulture);
						endDate = DateTime.Parse("3/31/" + year.Trim(), CultureInfo.InvariantCulture);
					}
					else if (refDate.ToLowerInvariant().Contains("q2"))
					{
						startDate = DateTime.Parse("4/1/" + year.Trim(), CultureInfo.InvariantCulture);
						endDate = DateTime.Parse("6/30/" + year.Trim(), CultureInfo.InvariantCulture);
					}
					else if (refDate.ToLowerInvariant().Contains("q3"))
					{
						startDate = DateTime.Parse("7/1/" + year.Trim(), CultureInfo.InvariantCulture);
						endDate = DateTime.Parse("9/30/" + year.Trim(), CultureInfo.InvariantCulture);
					}
					else if (refDate.ToLowerInvariant().Contains("q4"))
					{
						startDate = DateTime.Parse("10/1/" + year.Trim(), CultureInfo.InvariantCulture);
						endDate = DateTime.Parse("12/31/" + year.Trim(), CultureInfo.InvariantCulture);
					}
					if (stats.resultDates[j] >= startDate && stats.resultDates[j] < endDate.AddDays(1))
						e.DataTbl.Rows[j][colName] = usedData[j];
					else
						e.DataTbl.Rows[j][colName] = "0";
				}
				else
					e.DataTbl.Rows[j][colName] = usedData[j];
			}
		}
		/// <summary>
		/// Double-valued counterpart of the histogram pass above, keyed by column name; a series
		/// shorter than resultDates is skipped entirely, leaving its column untouched.
		/// </summary>
		private static bool CalcIfHistogramData(ReportConsoleEventArgs e, UserStatDataResult result, Dictionary<string, List<double>> calcResults)
		{
			bool ret = false;
			if (e.GroupBy.ToLowerInvariant() == "hourday")
			{
				if (e.DataTbl.Rows.Count != 24)
					return false;
				ret = true;
				for (int j = 0; j < result.resultDates.Length; j++)
				{
					foreach (KeyValuePair<string, List<double>> item in calcResults)
					{
						List<double> values = item.Value;

						if (values.Count >= result.resultDates.Length)
						{
							object currentObj = e.DataTbl.Rows[result.resultDates[j].Hour][item.Key];
							// Blank cells start at 0.0; existing values must parse as doubles.
							double baseVal = (currentObj == null || currentObj.ToString() == "") ? 0.0 : double.Parse(currentObj.ToString());
							baseVal += values[j];
							e.DataTbl.Rows[result.resultDates[j].Hour][item.Key] = baseVal;
						}
					}
				}
			}
			else if (e.GroupBy.ToLowerInvariant() == "dayweek")
			{
				if (e.DataTbl.Rows.Count != 7)
					return false;
				ret = true;
				for (int j = 0; j < result.resultDates.Length; j++)
				{
					foreach(KeyValuePair<string, List<double>> item in calcResults)
					{
						List<double> values = item.Value;

						if (values.Count >= result.resultDates.Length)
						{
							object currentObj = e.DataTbl.Rows[(int)result.resultDates[j].DayOfWeek][item.Key];
							double baseVal = (currentObj == null || currentObj.ToString() == "") ? 0.0 : double.Parse(currentObj.ToString());
							baseVal += values[j];
							e.DataTbl.Rows[(int)result.resultDates[j].DayOfWeek][item.Key] = baseVal;
						}
					}
				}
			}
			else if (e.GroupBy.ToLowerInvariant() == "monthyear")
			{
				if (e.DataTbl.Rows.Count != 12)
					return false;
				ret = true;
				for (int j = 0; j < result.resultDates.Length; j++)
				{
					foreach(KeyValuePair<string, List<double>> item in calcResults)
					{
						List<double> values = item.Value;
						if (values.Count >= result.resultDates.Length)
						{
							object currentObj = e.DataTbl.Rows[result.resultDates[j].Month - 1][item.Key];
							double baseVal = (currentObj == null || currentObj.ToString() == "") ? 0.0 : double.Parse(currentObj.ToString());
							baseVal += values[j];

							e.DataTbl.Rows[result.resultDates[j].Month - 1][item.Key] = baseVal;
						}
					}
				}
			}
			return ret;
		}
	}
	#endregion 
}
