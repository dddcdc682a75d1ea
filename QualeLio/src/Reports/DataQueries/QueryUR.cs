/*
 * Builds report data tables for one mailbox user: folder disk usage, a summary row with the
 * maximum mailbox size, and time series of server statistics. Each Get… query method picks a set
 * of stat types and passes it to GetDataTableForUser. That method asks the remote server for
 * values over the report's date range and grouping, then writes them into the caller's
 * preconstructed e.DataTbl. The grouping decides the path. Hour-of-day, day-of-week and
 * month-of-year tables with the matching row count are filled as histograms by summing values into
 * fixed bucket rows, and other groupings are aligned row by row against the existing group labels.
 * The domain overloads do the same with precomputed series keyed by column name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Web;
using QualeLio.HelperClasses;
using EvbeDex.Standards;
using EvbeDex.ReportEngine;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.Common.Text;

namespace QualeLio.Reports.DataQueries
{
    /// <summary>
    /// class for user reporting queries
    /// </summary>
    public class QueryUR : DataQuery
    {
        /// <summary>
        /// Fills e.DataTbl with one row per folder of the user named by e.ImpUserEmail, with a
        /// Folder label and a DiskUsage value; the table must already hold both columns because
        /// rows are made with NewRow.
        /// </summary>
        public static DataTable GetDiskUsage(ReportConsoleEventArgs e)
        {
            //Since an optimized query needs a preconstructed datatable just clear it out
            e.DataTbl.Rows.Clear();

            DataRow row;
            // Folders are listed with the current user's credentials for the address in
            // e.ImpUserEmail, used as given here, whereas the stats path replaces a blank address
            // with the user's own.
            Folder[] folders = RemoteWrapper.ListFolders(Global.CurrentUser, e.ImpUserEmail);
            foreach (Folder fold in folders)
            {
                row = e.DataTbl.NewRow();

                // The two special folders are matched case-insensitively and shown with translated
                // resource labels; every other name goes through UnTranslate.
                if (fold.Name.ToLowerInvariant() == "junk e-mail") row["Folder"] = ReportingEngine.Translate("@JunkEmail");
                else if (fold.Name.ToLowerInvariant() == "deleted items") row["Folder"] = ReportingEngine.Translate("@DeletedItems");
                else row["Folder"] = EvbeDex.Common.Text.FolderNameTranslater.UnTranslate(fold.Name);
                // 1048576 is 1024 × 1024, so a folder of 5242880 bytes shows as 5.0 and one of
                // 524288 bytes as 0.5.
                row["DiskUsage"] = fold.Size / 1048576.00; //Convert bytes to megabytes
                e.DataTbl.Rows.Add(row);
            }
            return e.DataTbl;
        }

        /// <summary>
        /// Appends one row to the caller's summary table and returns that same table; it reads the
        /// settings of the signed-in user's own address, not an impersonated one.
        /// </summary>
        public static DataTable GetDiskUsageSummary(DataTable summaryDT)
        {
            UserMailSettingsData usData = RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);

            DataRow row = summaryDT.NewRow();
            row["SummaryName"] = ReportingEngine.Translate("@MaxDiskSpace");
            row["SummaryCssClass"] = "FooterOther";
            // maxSize is joined as text, so the cell holds the number, a space and the translated
            // MB label rather than a numeric value.
            row["SummaryDiskUsage"] = usData.maxSize + " " + ReportingEngine.Translate("@MB");
            summaryDT.Rows.Add(row);
            return summaryDT;
        }

        public static DataTable GetMessageData(ReportConsoleEventArgs e)
        {
            // The order of types fixes the column order: the k-th type's values go into data
            // column k, or k + 1 when a label column and rows already exist.
            UserStatType[] types = { UserStatType.MessagesRead, UserStatType.MessagesSent };
            return GetDataTableForUser(e, types);
        }

        public static DataTable GetMessageTraffic(ReportConsoleEventArgs e)
        {
            // Four types here, so on the alignment path the table needs exactly four data columns
            // besides the label for anything to be written.
            UserStatType[] types = { UserStatType.SmtpInMessagesAccepted, UserStatType.SmtpOutMessagesDelivered, UserStatType.MessagesReceived, UserStatType.MessagesOutgoingSpam };
            return GetDataTableForUser(e, types);
        }

        public static DataTable GetThrottledMsgCon(ReportConsoleEventArgs e)
        {
            UserStatType[] types = { UserStatType.ThrottledSendCount, UserStatType.ThrottledDeliverCount, UserStatType.ThrottledConnectionCount };
            return GetDataTableForUser(e, types);
        }

        public static DataTable GetThrottleViolations(ReportConsoleEventArgs e)
        {
            UserStatType[] types = { UserStatType.VoilationSendCount, UserStatType.VoilationDeliverCount, UserStatType.VoilationConnectionCount };
            return GetDataTableForUser(e, types);
        }

        public static DataTable GetSMTPInUsage(ReportConsoleEventArgs e)
        {
            UserStatType[] types = { UserStatType.SmtpInConnections, UserStatType.SmtpInConnectionsAccepted };
            return GetDataTableForUser(e, types);
        }

        public static DataTable GetSMTPInErrors(ReportConsoleEventArgs e)
        {
            UserStatType[] types = { UserStatType.SmtpInConnectionsAborted, UserStatType.SmtpInConnectionsBlocked, UserStatType.SmtpInConnectionsRejected };
            return GetDataTableForUser(e, types);
        }

        public static DataTable GetSMTPOutUsage(ReportConsoleEventArgs e)
        {
            UserStatType[] types = { UserStatType.SmtpOutConnections, UserStatType.SmtpOutConnectionsAccepted };
            return GetDataTableForUser(e, types);
        }

        public static DataTable GetSMTPOutErrors(ReportConsoleEventArgs e)
        {
            UserStatType[] types = { UserStatType.SmtpOutConnectionsAborted, UserStatType.SmtpOutConnectionsBlocked };
            return GetDataTableForUser(e, types);
        }

        public static DataTable GetPOPUsage(ReportConsoleEventArgs e)
        {
            UserStatType[] types = { UserStatType.PopConnections, UserStatType.PopConnectionsAccepted };
            return GetDataTableForUser(e, types);
        }

        public static DataTable GetPOPErrors(ReportConsoleEventArgs e)
        {
            UserStatType[] types = { UserStatType.PopConnectionsAborted, UserStatType.PopConnectionsBlocked, UserStatType.PopConnectionsRejected };
            return GetDataTableForUser(e, types);
        }

        public static DataTable GetIMAPUsage(ReportConsoleEventArgs e)
        {
            UserStatType[] types = { UserStatType.ImapConnections, UserStatType.ImapConnectionsAccepted };
            return GetDataTableForUser(e, types);
        }

        public static DataTable GetIMAPErrors(ReportConsoleEventArgs e)
        {
            UserStatType[] types = { UserStatType.ImapConnectionsAborted, UserStatType.ImapConnectionsBlocked, UserStatType.ImapConnectionsRejected };
            return GetDataTableForUser(e, types);
        }

        public static DataTable GetTrustedSenders(ReportConsoleEventArgs e)
        {
            UserStatType[] types = { UserStatType.ConnectionsAllowedWhitelist };
            return GetDataTableForUser(e, types);
        }

        public static DataTable GetIncSpam(ReportConsoleEventArgs e)
        {
            UserStatType[] types = { UserStatType.MessagesIncomingReceived, UserStatType.MessagesIncomingSpamLevel1, UserStatType.MessagesIncomingSpamLevel2, UserStatType.MessagesReceived };
            return GetDataTableForUser(e, types);
        }

        public static DataTable GetOutSpam(ReportConsoleEventArgs e)
        {
            UserStatType[] types = { UserStatType.MessagesOutgoingSpam };
            return GetDataTableForUser(e, types);
        }

        public static DataTable GetGreyListing(ReportConsoleEventArgs e)
        {
            UserStatType[] types = { UserStatType.SmtpInConnectionsGreyListed, UserStatType.SmtpInGreyListsCreated, UserStatType.MessagesIncomingSmtpUnknownRecipient };
            return GetDataTableForUser(e, types);
        }

        public static DataTable GetVirusesCount(ReportConsoleEventArgs e)
        {
            UserStatType[] types = { UserStatType.MessagesIncomingVirus };
            return GetDataTableForUser(e, types);
        }

        /// <summary>
        /// Queries the server for the given stat types and returns the result array.
        /// </summary>
        private static UserStatData[] GetStatisticsForUser(ReportConsoleEventArgs e, UserStatType[] types)
        {
            // Returns only the per-type value arrays and drops resultDates, so values from this
            // path carry no dates to align against.
            UserStatDataResult resultData = GetStatisticResultForUser(e, types);
            return resultData.results;
        }

        /// <summary>
        /// Generic function for defaulting impersonation and getting stats for a user from the remote server.
        /// </summary>
        private static UserStatDataResult GetStatisticResultForUser(ReportConsoleEventArgs e, UserStatType[] types)
        {
            // The request carries the report window and the step that GetGrouping derives from
            // e.GroupBy. The code below reads the answer as one values array per type, in request
            // order, with resultDates indexed in parallel to each array.
            UserStatRequest request = new UserStatRequest();
            request.startDate = e.DTStart;
            request.endDate = e.DTStop;
            request.step = GetGrouping(e.GroupBy);
            request.types = types;

            // A blank address is replaced with the signed-in user's own address and written back
            // into e, so later queries sharing these event args reuse it. The field can't be null,
            // since Trim is called on it.
            if (e.ImpUserEmail.Trim() == "") e.ImpUserEmail = Global.CurrentUser.EmailAddress;
            // While an admin is impersonating, the admin's credentials authorize the lookup;
            // otherwise the signed-in user's own are used.
            return RemoteWrapper.GetStatsForUser(Global.IsImpersonating ? Global.CurrentAdmin : (UserData)Global.CurrentUser, e.ImpUserEmail, request);
        }

        /// <summary>
        /// Fetches stats for the given types and places them in e.DataTbl. The row-alignment path
        /// runs only when CalcIfHistogramData declines the grouping.
        /// </summary>
        private static DataTable GetDataTableForUser(ReportConsoleEventArgs e, UserStatType[] types)
        {
            UserStatDataResult resultData = GetStatisticResultForUser(e, types);
            if (!CalcIfHistogramData(e, resultData))
            {
                // initialCount is the number of data columns expected; when rows already exist,
                // the first column holds group labels and is left out. Example: a label column
                // plus three data columns and 24 rows gives 3, so only a 3-type result is written
                // and any other count leaves the table as it was.
                int initialCount = e.DataTbl.Columns.Count;
                if (e.DataTbl.Rows.Count > 0) initialCount = e.DataTbl.Columns.Count - 1;
                for (int k = 0; k < resultData.results.Length && resultData.results.Length == initialCount; k++)
                {
                    // True exactly when rows existed, so each series is aligned into the existing
                    // labelled rows.
                    if (initialCount < e.DataTbl.Columns.Count)
                    {
                        // check dates to make sure we are still populating the correct row.
                        AdjustRows(e, resultData, k);
                    }
                    else
                    {
                        // With an empty table, each value is appended as a new row of its own
                        // carrying only column k.
                        for (int j = 0; j < resultData.results[k].values.Length; j++)
                        {
                            DataRow row = e.DataTbl.NewRow();
                            row[k] = resultData.results[k].values[j];
                            e.DataTbl.Rows.Add(row);
                        }
                    }
                }
            }
            return e.DataTbl;
        }

        /// <summary>
        /// Performs row adjustments based on the group by and the values return from the server
        /// </summary>
        /// <param name="resultIndex">Column of values in stats that will be put into the datatable.
        /// This is beacuse the datatable variable has the potential to already have columns in it, and using the column number from the 
        /// source stats for tyhe target column number could result in an overwrite.
        /// </param>
        static void AdjustRows(ReportConsoleEventArgs e, UserStatDataResult stats, int resultIndex)
        {
            // DataTable already has the first column which contains the hour (whatever group by is in use) and all columns are grouped by that value
            int colCounter = 1;
            // rowCounter is the series index and stays fixed, while secRowCounter walks the table
            // rows and stops at the shorter of the table and this series. Row i is compared with
            // resultDates[i], and a row whose label doesn't match the date at the same position
            // gets "0" instead of the value.
            for (int rowCounter = resultIndex, secRowCounter = 0; secRowCounter < e.DataTbl.Rows.Count && secRowCounter < stats.results[rowCounter].values.Length; secRowCounter++)
            {
                // Column 0 holds the group label. For every grouping but quarterly it is parsed
                // with DateTime.Parse under the current culture, so a label that doesn't parse
                // throws FormatException.
                string currGroupVal = e.DataTbl.Rows[secRowCounter][0].ToString();
                DateTime parseDt = new DateTime();
                switch (e.GroupBy.ToLowerInvariant())
                {
                    case ("hourly"):
                        parseDt = DateTime.Parse(currGroupVal);
                        // Only the hour is compared, not the date, so a 14:00 label matches a
                        // value dated 14:00 on any day.
                        if (parseDt.Hour != stats.resultDates[secRowCounter].Hour)
                        {
                            e.DataTbl.Rows[secRowCounter][rowCounter + colCounter] = "0";
                        }
                        else e.DataTbl.Rows[secRowCounter][rowCounter + colCounter] = stats.results[rowCounter].values[secRowCounter];
                        break;
                    case ("daily"):
                        parseDt = DateTime.Parse(currGroupVal);
                        // Comparing short date strings ignores the time of day on both sides.
                        if (parseDt.Date.ToShortDateString() != (stats.resultDates[secRowCounter].ToShortDateString()))
                        {
                            e.DataTbl.Rows[secRowCounter][rowCounter + colCounter] = "0";
                        }
                        else e.DataTbl.Rows[secRowCounter][rowCounter + colCounter] = stats.results[rowCounter].values[secRowCounter];
                        break;
                    case ("weekly"):
                        parseDt = DateTime.Parse(currGroupVal);
                        // The value's date is stepped back to its Sunday before the compare, so a
                        // Wednesday moves back three days and a Sunday stays put; the label has to
                        // show that Sunday to match.
                        DateTime weekDt = stats.resultDates[secRowCounter];
                        // get start date
                        while (weekDt.DayOfWeek != DayOfWeek.Sunday)
                        {
                            weekDt = weekDt.AddDays(-1);
                        }
                        if (parseDt.Date.ToShortDateString() != (weekDt.ToShortDateString()))
                        {
                            e.DataTbl.Rows[secRowCounter][rowCounter + colCounter] = "0";
                        }
                        else e.DataTbl.Rows[secRowCounter][rowCounter + colCounter] = stats.results[rowCounter].values[secRowCounter];
                        break;
                    case ("monthly"):
                        parseDt = DateTime.Parse(currGroupVal);
                        // A month label matches only when both month and year are equal.
                        if (parseDt.Month != stats.resultDates[secRowCounter].Month || parseDt.Year != stats.resultDates[secRowCounter].Year)
                        {
                            e.DataTbl.Rows[secRowCounter][rowCounter + colCounter] = "0";
                        }
                        else e.DataTbl.Rows[secRowCounter][rowCounter + colCounter] = stats.results[rowCounter].values[secRowCounter];
                        break;
                    case ("quarterly"):
                        // If the label names no quarter, both bounds keep DateTime's default
                        // value, so only a value dated on that very first day could pass and the
                        // cell otherwise gets "0".
                        DateTime qStartDt = new DateTime();
                        DateTime qEndDt = new DateTime();
                        // The year is the text from two characters after the uppercase 'Q' to the
                        // end of the label, so "Q3 2021" yields "2021". The quarter itself is then
                        // found case-insensitively.
                        string qYearVal = currGroupVal.Substring((currGroupVal.IndexOf('Q') + 2), (currGroupVal.Length - (currGroupVal.IndexOf('Q') + 2)));
                        if (currGroupVal.ToLowerInvariant().Contains("q1"))
                        {
                            // The bound strings are month/day/year and are parsed with the invariant culture,
                            // which reads that order.
                            qStartDt = DateTime.Parse("1/1/" + qYearVal.Trim(), CultureInfo.InvariantCulture);
                            qEndDt = DateTime.Parse("3/31/" + qYearVal.Trim(), CultureInfo.InvariantCulture);
                        }
                        else if (currGroupVal.ToLowerInvariant().Contains("q2"))
                        {
                            qStartDt = DateTime.Parse("4/1/" + qYearVal.Trim(), CultureInfo.InvariantCulture);
                            qEndDt = DateTime.Parse("6/30/" + qYearVal.Trim(), CultureInfo.InvariantCulture);
                        }
                        else if (currGroupVal.ToLowerInvariant().Contains("q3"))
                        {
                            qStartDt = DateTime.Parse("7/1/" + qYearVal.Trim(), CultureInfo.InvariantCulture);
                            qEndDt = DateTime.Parse("9/30/" + qYearVal.Trim(), CultureInfo.InvariantCulture);
                        }
                        else if (currGroupVal.ToLowerInvariant().Contains("q4"))
                        {
                            qStartDt = DateTime.Parse("10/1/" + qYearVal.Trim(), CultureInfo.InvariantCulture);
                            qEndDt = DateTime.Parse("12/31/" + qYearVal.Trim(), CultureInfo.InvariantCulture);
                        }
                        // The range runs from the start of the quarter's first day to the end of
                        // its last day, so values dated on either of those days are kept.
                        if (stats.resultDates[secRowCounter] >= qStartDt && stats.resultDates[secRowCounter] < qEndDt.AddDays(1))
                        {
                            e.DataTbl.Rows[secRowCounter][rowCounter + colCounter] = stats.results[rowCounter].values[secRowCounter];
                        }
                        else e.DataTbl.Rows[secRowCounter][rowCounter + colCounter] = "0";
                        break;
                    default:
                        // Any other grouping copies the value at the same position without
                        // checking its date.
                        e.DataTbl.Rows[secRowCounter][rowCounter + colCounter] = stats.results[rowCounter].values[secRowCounter];
                        break;
                }
            }
        }

        /// <summary>
        /// Handles the three histogram groupings by summing every value into a fixed bucket row,
        /// then returns true. Any other grouping, or a table without the exact bucket count,
        /// returns false with nothing written, so the caller falls back to row alignment.
        /// </summary>
        private static bool CalcIfHistogramData(ReportConsoleEventArgs e, UserStatDataResult result)
        {
            // Data columns start at index 1 because column 0 holds the bucket label.
            int colPad = 1;
            bool isHist = false;
            switch (e.GroupBy.ToLowerInvariant())
            {
                case ("hourday"):
                    if (e.DataTbl.Rows.Count != 24) return false; //get out, not 24 hours of data 
                    isHist = true;
                    for (int currDt = 0; currDt < result.resultDates.Length; currDt++)
                    {
                        for (int currResult = 0; currResult < result.results.Length; currResult++)
                        {
                            // The bucket row is the value's hour, 0–23. Existing cell text is
                            // parsed as an int, and an empty cell (DBNull renders as empty text)
                            // counts as 0. Values 3 and 4 dated 09:00 on different days both land
                            // in row 9, leaving 7.
                            object oDtVal = e.DataTbl.Rows[result.resultDates[currDt].Hour][currResult + colPad];
                            int times = ((oDtVal == null || oDtVal.ToString() == "") ? 0 : int.Parse(oDtVal.ToString()));
                            times += result.results[currResult].values[currDt];
                            e.DataTbl.Rows[result.resultDates[currDt].Hour][currResult + colPad] = times;
                        }
                    }
                    break;
                case ("dayweek"):
                    if (e.DataTbl.Rows.Count != 7) return false;  // get out, not 7 days of week
                    isHist = true;
                    for (int currDt = 0; currDt < result.resultDates.Length; currDt++)
                    {
                        for (int currResult = 0; currResult < result.results.Length; currResult++)
                        {
                            // DayOfWeek casts to 0 for Sunday through 6 for Saturday, so bucket
                            // rows are indexed Sunday first.
                            object oDtVal = e.DataTbl.Rows[(int)result.resultDates[currDt].DayOfWeek][currResult + colPad];
                            int times = ((oDtVal == null || oDtVal.ToString() == "") ? 0 : int.Parse(oDtVal.ToString()));
                            times += result.results[currResult].values[currDt];
                            e.DataTbl.Rows[(int)result.resultDates[currDt].DayOfWeek][currResult + colPad] = times;
                        }
                    }
                    break;
                case ("monthyear"):
                    if (e.DataTbl.Rows.Count != 12) return false;   // get out, not 12 months of year
                    isHist = true;
                    for (int currDt = 0; currDt < result.resultDates.Length; currDt++)
                    {
                        for (int currResult = 0; currResult < result.results.Length; currResult++)
                        {
                            // Month runs 1–12, so subtracting one gives rows 0–11, and a January
                            // value goes to row 0.
                            object oDtVal = e.DataTbl.Rows[result.resultDates[currDt].Month - 1][currResult + colPad];
                            int times = ((oDtVal == null || oDtVal.ToString() == "") ? 0 : int.Parse(oDtVal.ToString()));
                            times += result.results[currResult].values[currDt];
                            e.DataTbl.Rows[result.resultDates[currDt].Month - 1][currResult + colPad] = times;
                        }
                    }
                    break;
            }
            return isHist;
        }

        ////////////////////////////////    DOMAIN METHODS       ////////////////////////////////////////////////////////////////////////////////////////

        private static DataTable GetDataTableForDomain(ReportConsoleEventArgs e, UserStatDataResult stats, Dictionary<string, List<double>> calcResults)
        {
            // Values arrive already computed, one list per target column name, and are written by
            // name instead of by position. The histogram path again runs first, and alignment only
            // when it declines.
            if (!CalcIfHistogramData(e, stats, calcResults))
            {
                foreach (KeyValuePair<string, List<double>> results in calcResults)
                {
                    AdjustRows(e, stats, results.Value, results.Key);
                }
            }
            return e.DataTbl;
        }

        static void AdjustRows(ReportConsoleEventArgs e, UserStatDataResult stats, List<double> usedData, string colName)
        {
            // Every table row is visited, so usedData and stats.resultDates need at least as many
            // entries as the table has rows; a shorter list throws when indexed. The per-grouping
            // matching rules are the same as in the positional overload.
            for (int secRowCounter = 0; secRowCounter < e.DataTbl.Rows.Count; secRowCounter++)
            {
                string currGroupVal = e.DataTbl.Rows[secRowCounter][0].ToString();
                DateTime parseDt = new DateTime();
                switch (e.GroupBy.ToLowerInvariant())
                {
                    case ("hourly"):
                        parseDt = DateTime.Parse(currGroupVal);
                        if (parseDt.Hour != stats.resultDates[secRowCounter].Hour)
                        {
                            e.DataTbl.Rows[secRowCounter][colName] = "0";
                        }
                        else e.DataTbl.Rows[secRowCounter][colName] = usedData[secRowCounter];
                        break;
                    case ("daily"):
                        parseDt = DateTime.Parse(currGroupVal);
                        if (parseDt.Date.ToShortDateString() != (stats.resultDates[secRowCounter].ToShortDateString()))
                        {
                            e.DataTbl.Rows[secRowCounter][colName] = "0";
                        }
                        else e.DataTbl.Rows[secRowCounter][colName] = usedData[secRowCounter];
                        break;
                    case ("weekly"):
                        parseDt = DateTime.Parse(currGroupVal);
                        DateTime weekDt = stats.resultDates[secRowCounter];
                        // get start date
                        while (weekDt.DayOfWeek != DayOfWeek.Sunday)
                        {
                            weekDt = weekDt.AddDays(-1);
                        }
                        if (parseDt.Date.ToShortDateString() != (weekDt.ToShortDateString()))
                        {
                            e.DataTbl.Rows[secRowCounter][colName] = "0";
                        }
                        else e.DataTbl.Rows[secRowCounter][colName] = usedData[secRowCounter];
                        break;
                    case ("monthly"):
                        parseDt = DateTime.Parse(currGroupVal);
                        if (parseDt.Month != stats.resultDates[secRowCounter].Month || parseDt.Year != stats.resultDates[secRowCounter].Year)
                        {
                            e.DataTbl.Rows[secRowCounter][colName] = "0";
                        }
                        else e.DataTbl.Rows[secRowCounter][colName] = usedData[secRowCounter];
                        break;
                    case ("quarterly"):
                        DateTime qStartDt = new DateTime();
                        DateTime qEndDt = new DateTime();
                        string qYearVal = currGroupVal.Substring((currGroupVal.IndexOf('Q') + 2), (currGroupVal.Length - (currGroupVal.IndexOf('Q') + 2)));
                        if (currGroupVal.ToLowerInvariant().Contains("q1"))
                        {
                            qStartDt = DateTime.Parse("1/1/" + qYearVal.Trim(), CultureInfo.InvariantCulture);
                            qEndDt = DateTime.Parse("3/31/" + qYearVal.Trim(), CultureInfo.InvariantCulture);
                        }
                        else if (currGroupVal.ToLowerInvariant().Contains("q2"))
                        {
                            qStartDt = DateTime.Parse("4/1/" + qYearVal.Trim(), CultureInfo.InvariantCulture);
                            qEndDt = DateTime.Parse("6/30/" + qYearVal.Trim(), CultureInfo.InvariantCulture);
                        }
                        else if (currGroupVal.ToLowerInvariant().Contains("q3"))
                        {
                            qStartDt = DateTime.Parse("7/1/" + qYearVal.Trim(), CultureInfo.InvariantCulture);
                            qEndDt = DateTime.Parse("9/30/" + qYearVal.Trim(), CultureInfo.InvariantCulture);
                        }
                        else if (currGroupVal.ToLowerInvariant().Contains("q4"))
                        {
                            qStartDt = DateTime.Parse("10/1/" + qYearVal.Trim(), CultureInfo.InvariantCulture);
                            qEndDt = DateTime.Parse("12/31/" + qYearVal.Trim(), CultureInfo.InvariantCulture);
                        }
                        // Same quarter bounds as the user version: values on a quarter's first
                        // day or during its last day are kept.
                        if (stats.resultDates[secRowCounter] >= qStartDt && stats.resultDates[secRowCounter] < qEndDt.AddDays(1))
                        {
                            e.DataTbl.Rows[secRowCounter][colName] = usedData[secRowCounter];
                        }
                        else e.DataTbl.Rows[secRowCounter][colName] = "0";
                        break;
                    default:
                        e.DataTbl.Rows[secRowCounter][colName] = usedData[secRowCounter];
                        break;
                }
            }
        }

        /// <summary>
        /// Histogram way
        /// </summary>
        private static bool CalcIfHistogramData(ReportConsoleEventArgs e, UserStatDataResult result, Dictionary<string, List<double>> calcResults)
        {
            // Sums doubles rather than ints, so fractional computed values add up without
            // rounding, and cell text is parsed back with double.Parse under the current culture.
            bool isHist = false;
            switch (e.GroupBy.ToLowerInvariant())
            {
                case ("hourday"):
                    if (e.DataTbl.Rows.Count != 24) return false; //get out, not 24 hours of data 
                    isHist = true;
                    for (int currDt = 0; currDt < result.resultDates.Length; currDt++)
                    {
                        foreach (KeyValuePair<string, List<double>> currResult in calcResults)
                        {
                            List<double> results = currResult.Value;
                            // A series shorter than resultDates is skipped for every date, leaving
                            // its column as it was, because indexing it by date position would run
                            // past its end.
                            if (results.Count >= result.resultDates.Length)
                            {
                                object oDtVal = e.DataTbl.Rows[result.resultDates[currDt].Hour][currResult.Key];
                                double times = ((oDtVal == null || oDtVal.ToString() == "") ? 0 : double.Parse(oDtVal.ToString()));
                                times += results[currDt];
                                e.DataTbl.Rows[result.resultDates[currDt].Hour][currResult.Key] = times;
                            }
                        }
                    }
                    break;
                case ("dayweek"):
                    if (e.DataTbl.Rows.Count != 7) return false;  // get out, not 7 days of week
                    isHist = true;
                    for (int currDt = 0; currDt < result.resultDates.Length; currDt++)
                    {
                        foreach (KeyValuePair<string, List<double>> currResult in calcResults)
                        {
                            List<double> results = currResult.Value;
                            if (results.Count >= result.resultDates.Length)
                            {
                                object oDtVal = e.DataTbl.Rows[(int)result.resultDates[currDt].DayOfWeek][currResult.Key];
                                double times = ((oDtVal == null || oDtVal.ToString() == "") ? 0 : double.Parse(oDtVal.ToString()));
                                times += results[currDt];
                                e.DataTbl.Rows[(int)result.resultDates[currDt].DayOfWeek][currResult.Key] = times;
                            }
                        }
                    }
                    break;
                case ("monthyear"):
                    if (e.DataTbl.Rows.Count != 12) return false;   // get out, not 12 months of year
                    isHist = true;
                    for (int currDt = 0; currDt < result.resultDates.Length; currDt++)
                    {
                        foreach (KeyValuePair<string, List<double>> currResult in calcResults)
                        {
                            List<double> results = currResult.Value;
                            if (results.Count >= result.resultDates.Length)
                            {
                                object oDtVal = e.DataTbl.Rows[result.resultDates[currDt].Month - 1][currResult.Key];
                                double times = ((oDtVal == null || oDtVal.ToString() == "") ? 0 : double.Parse(oDtVal.ToString()));
                                times += results[currDt];
                                e.DataTbl.Rows[result.resultDates[currDt].Month - 1][currResult.Key] = times;
                            }
                        }
                    }
                    break;
            }
            return isHist;
        }
    }
}
