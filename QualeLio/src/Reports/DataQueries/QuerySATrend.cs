using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using EvbeDex.ZallaLio.Remoting;

namespace QualeLio.Reports.DataQueries
{
    /// <summary>
    /// Summary description for QuerySATrend
    /// </summary>
    public class QuerySATrend : DataQuery
    {
        /// <summary>
        /// This query retrieves the base server status data.  It includes the Active Users, Free Disk Space, Free Memory, CPU Usage, and Process Count.
        /// </summary>
        /// <param name="e">The event argument returned when the ReportOptionsForm calls ExecuteDataSource.</param>
        public static DataTable GetServerStatus(ReportConsoleEventArgs e)
        {
            StatisticData2Type[] types = { StatisticData2Type.ActiveUsers, StatisticData2Type.FreeDiskSpace, StatisticData2Type.FreeMemory, StatisticData2Type.CPUUsage, StatisticData2Type.NumberOfActiveProcesses };
            return GetDataTableForSystem(e, types);
        }

        /// <summary>
        /// This query retrieves the data related to the server messaging load.  It includes the Message Processes, Messages, Relayed Messages, and Outbound Messages Blocked As Spam.
        /// </summary>
        /// <param name="e">The event argument returned when the ReportOptionsForm calls ExecuteDataSource.</param>
        public static DataTable GetMessageTraffic(ReportConsoleEventArgs e)
        {
            StatisticData2Type[] types = { StatisticData2Type.MessageProcesses, StatisticData2Type.Messages, StatisticData2Type.RelayedMessages, StatisticData2Type.OutboundMessagesBlockedAsSuspectedSpam };
            return GetDataTableForSystem(e, types);
        }

        /// <summary>
        /// This query retrieves the data related to the server's messages inbound and outbound.
        /// </summary>
        /// <param name="e">The event argument returned when the ReportOptionsForm calls ExecuteDataSource.</param>
        public static DataTable GetMessageData(ReportConsoleEventArgs e)
        {
            StatisticData2Type[] types = { StatisticData2Type.InboundMessages, StatisticData2Type.OutboundMessages };
            return GetDataTableForSystem(e, types);
        }

        /// <summary>
        /// This query retrieves the data related to the server's message throttling concurrent connections.
        /// </summary>
        /// <param name="e">The event argument returned when the ReportOptionsForm calls ExecuteDataSource.</param>
        public static DataTable GetThrottledMsgCon(ReportConsoleEventArgs e)
        {
            StatisticData2Type[] types = { StatisticData2Type.MsgThrottleOngoingConnections, StatisticData2Type.MsgThrottlePerEmailAddress, StatisticData2Type.MsgThrottlePerIP };
            return GetDataTableForSystem(e, types);
        }

        /// <summary>
        /// This query returns the data related to the server's throttle violations.
        /// Email Address, IP, Maximum Per Threads
        /// </summary>
        /// <param name="e">The event argument returned when the ReportOptionsForm calls ExecuteDataSource</param>
        public static DataTable GetThrottleViolations(ReportConsoleEventArgs e)
        {
            StatisticData2Type[] types = { StatisticData2Type.MessageBlockedByThrottlePerIP, StatisticData2Type.MessageBlockedByThrottlePerEmailAddress, StatisticData2Type.MessageBlockedByThrottleMaxThreads};

            return GetDataTableForSystem(e, types);
        }

        public static DataTable GetPriorityBandwidth(ReportConsoleEventArgs e)
        {
            StatisticData2Type[] types = { StatisticData2Type.PriorityBandwidth0, StatisticData2Type.PriorityBandwidth1, StatisticData2Type.PriorityBandwidth2, 
                StatisticData2Type.PriorityBandwidth3, StatisticData2Type.PriorityBandwidth4, StatisticData2Type.PriorityBandwidth5, StatisticData2Type.PriorityBandwidth6,
                StatisticData2Type.PriorityBandwidth7, StatisticData2Type.PriorityBandwidth8, StatisticData2Type.PriorityBandwidth9};
            return GetDataTableForSystem(e, types);
        }

        public static DataTable GetPriorityTraffic(ReportConsoleEventArgs e)
        {
            StatisticData2Type[] types = { StatisticData2Type.PriorityTraffic0, StatisticData2Type.PriorityTraffic1, StatisticData2Type.PriorityTraffic2, 
                StatisticData2Type.PriorityTraffic3, StatisticData2Type.PriorityTraffic4, StatisticData2Type.PriorityTraffic5, StatisticData2Type.PriorityTraffic6,
                StatisticData2Type.PriorityTraffic7, StatisticData2Type.PriorityTraffic8, StatisticData2Type.PriorityTraffic9 };
            return GetDataTableForSystem(e, types);
        }

        /// <summary>
        /// This query retrieves the data related to the server's inbound SMTP process usage.  It includes the SMTP In Processes, Messages Sent, Messages Received, and Messages Relayed.
        /// </summary>
        /// <param name="e">The event argument returned when the ReportOptionsForm calls ExecuteDataSource.</param>
        public static DataTable GetSMTPInUsage(ReportConsoleEventArgs e)
        {
            StatisticData2Type[] types = { StatisticData2Type.SMTPInProcesses, StatisticData2Type.SMTPInMessagesSent, StatisticData2Type.SMTPInMessagesReceived, StatisticData2Type.SMTPInMessagesRelayed };
            return GetDataTableForSystem(e, types);
        }

        /// <summary>
        /// This query retrieves the data related to the server's inbound SMTP errors.  It includes the SMTP In Messages Relayed, Messages Rejected, and Messages Moved To Bad Mail.
        /// </summary>
        /// <param name="e">The event argument returned when the ReportOptionsForm calls ExecuteDataSource.</param>
        public static DataTable GetSMTPInErrors(ReportConsoleEventArgs e)
        {
            StatisticData2Type[] types = { StatisticData2Type.SMTPInMessagesRelayed, StatisticData2Type.SMTPInMessagesRejected, StatisticData2Type.SMTPInMessagesMovedToBadMail };
            return GetDataTableForSystem(e, types);
        }

        /// <summary>
        /// This query retrieves the data related to the server's outbound SMTP process usage.  It includes the SMTP Out Processes, Messages Sent, and Messages Relays.
        /// </summary>
        /// <param name="e">The event argument returned when the ReportOptionsForm calls ExecuteDataSource.</param>
        public static DataTable GetSMTPOutUsage(ReportConsoleEventArgs e)
        {
            StatisticData2Type[] types = { StatisticData2Type.SMTPOutProcesses, StatisticData2Type.SMTPOutMessagesSent, StatisticData2Type.SMTPOutMessagesRelayed };
            return GetDataTableForSystem(e, types);
        }

        /// <summary>
        /// This query retrieves the data related to the server's outbound SMTP errors.  It includes the SMTP Out Messages Attempted and Errors.
        /// </summary>
        /// <param name="e">The event argument returned when the ReportOptionsForm calls ExecuteDataSource.</param>
        public static DataTable GetSMTPOutErrors(ReportConsoleEventArgs e)
        {
            StatisticData2Type[] types = { StatisticData2Type.SMTPOutMessagesAttempted, StatisticData2Type.SMTPOutMessageErrors };
            return GetDataTableForSystem(e, types);
        }

        /// <summary>
        /// This query retrieves the data related to the server's POP process usage.  It includes the POP Processes, Pickups, Deletes, and Logins.
        /// </summary>
        /// <param name="e">The event argument returned when the ReportOptionsForm calls ExecuteDataSource.</param>
        public static DataTable GetPOPUsage(ReportConsoleEventArgs e)
        {
            StatisticData2Type[] types = { StatisticData2Type.POPProcesses, StatisticData2Type.POPPickups, StatisticData2Type.POPDeletes, StatisticData2Type.POPLogins };
            return GetDataTableForSystem(e, types);
        }

        /// <summary>
        /// This query retrieves the data related to the server's POP errors.  It includes the POP Logins, Login Failures, and Server Errors.
        /// </summary>
        /// <param name="e">The event argument returned when the ReportOptionsForm calls ExecuteDataSource.</param>
        public static DataTable GetPOPErrors(ReportConsoleEventArgs e)
        {
            StatisticData2Type[] types = { StatisticData2Type.POPLogins, StatisticData2Type.POPLoginFailures, StatisticData2Type.POPServerErrors };
            return GetDataTableForSystem(e, types);
        }

        /// <summary>
        /// This query retrieves the data related to the server's IMAP process usage.  It includes the IMAP Processes, Logins, Bad Formats, and Completed Actions.
        /// </summary>
        /// <param name="e">The event argument returned when the ReportOptionsForm calls ExecuteDataSource.</param>
        public static DataTable GetIMAPUsage(ReportConsoleEventArgs e)
        {
            StatisticData2Type[] types = { StatisticData2Type.IMAPProcesses, StatisticData2Type.IMAPLogins, StatisticData2Type.IMAPBadFormatted, StatisticData2Type.IMAPCompletedActions };
            return GetDataTableForSystem(e, types);
        }

        /// <summary>
        /// This query retrieves the data related to the server's IMAP errors.  It includes the IMAP Completed Actions, Login Failures, and Server Errors.
        /// </summary>
        /// <param name="e">The event argument returned when the ReportOptionsForm calls ExecuteDataSource.</param>
        public static DataTable GetIMAPErrors(ReportConsoleEventArgs e)
        {
            StatisticData2Type[] types = { StatisticData2Type.IMAPCompletedActions, StatisticData2Type.IMAPLoginFailures, StatisticData2Type.IMAPServerErrors };
            return GetDataTableForSystem(e, types);
        }

        /// <summary>
        /// This query retrieves the data related to SpamAssassin.  It includes the SpamAssassin Processes, SpamAssassin Checks, and SpamAssassin Message Scores.
        /// </summary>
        /// <param name="e">The event argument returned when the ReportOptionsForm calls ExecuteDataSource.</param>
        public static DataTable GetSpamAssassin(ReportConsoleEventArgs e)
        {
            StatisticData2Type[] types = { StatisticData2Type.SpamAssassinProcesses, StatisticData2Type.SpamAssassinChecks, StatisticData2Type.SpamAssassinMessageScores };
            return GetDataTableForSystem(e, types);
        }

        /// <summary>
        /// This query retrieves the data related to the server's outbound SMTP concurrent connections.
        /// </summary>
        /// <param name="e">The event argument returned when the ReportOptionsForm calls ExecuteDataSource.</param>
        public static DataTable GetSMTPOutCon(ReportConsoleEventArgs e)
        {
            StatisticData2Type[] types = { StatisticData2Type.SMTPOutMessagesSent, StatisticData2Type.SMTPOutMessagesRelayed, StatisticData2Type.SMTPOutMessagesFailed };
            return GetDataTableForSystem(e, types);
        }

        /// <summary>
        /// This query retrieves the data related to ClamAV.  It includes the ClamAV Processes, ClamAV Checks, and ClamAV Infections.
        /// </summary>
        /// <param name="e">The event argument returned when the ReportOptionsForm calls ExecuteDataSource.</param>
        public static DataTable GetClamAV(ReportConsoleEventArgs e)
        {
            StatisticData2Type[] types = { StatisticData2Type.ClamAVProcesses, StatisticData2Type.ClamAVChecks, StatisticData2Type.ClamAVInfections };
            return GetDataTableForSystem(e, types);
        }

        /// <summary>
        /// This query retrieves the data related to the server's inbound spam counts.  It includes the Low, Medium, High Spams and Relayed Messages.
        /// </summary>
        /// <param name="e">The event argument returned when the ReportOptionsForm calls ExecuteDataSource.</param>
        public static DataTable GetIncSpamCounts(ReportConsoleEventArgs e)
        {
            StatisticData2Type[] types = { StatisticData2Type.MessagesIdentifiedAsLowLikelihoodSpam, StatisticData2Type.MessagesIdentifiedAsMediumLikelihoodSpam, StatisticData2Type.MessagesIdentifiedAsHighLikelihoodSpam, StatisticData2Type.RelayedMessages};
            return GetDataTableForSystem(e, types);
        }

        /// <summary>
        /// This query retrieves the data related to the server's outbound spam counts.  It includes the Outbound Messages Blocked As Suspected Spam.
        /// </summary>
        /// <param name="e">The event argument returned when the ReportOptionsForm calls ExecuteDataSource.</param>
        public static DataTable GetOutSpamCounts(ReportConsoleEventArgs e)
        {
            StatisticData2Type[] types = { StatisticData2Type.OutboundMessagesBlockedAsSuspectedSpam};
            return GetDataTableForSystem(e, types);
        }

        /// <summary>
        /// This query retrieves the data related to the server's inbound spam percentages.  It includes the Low, Medium, and High Spam Percentages.
        /// </summary>
        /// <param name="e">The event argument returned when the ReportOptionsForm calls ExecuteDataSource.</param>
        public static DataTable GetIncSpamPerc(ReportConsoleEventArgs e)
        {
            // MessageProcesses must stay in this array, because every spam percentage below is
            // worked out against it. Each entry is one period's spam count divided by that
            // period's processed count.
            StatisticData2Type[] types = { StatisticData2Type.MessageProcesses, StatisticData2Type.MessagesIdentifiedAsLowLikelihoodSpam, StatisticData2Type.MessagesIdentifiedAsMediumLikelihoodSpam, StatisticData2Type.MessagesIdentifiedAsHighLikelihoodSpam};
            StatisticDataResult stats = GetStatisticResultForSystem(e, types);
            List<double> lowPercs = new List<double>();
            List<double> medPercs = new List<double>();
            List<double> highPercs = new List<double>();
            List<double> totalPerc = new List<double>();

            List<double> inMsg = new List<double>();

            for (int j = 0; j < stats.results.Length; j++)
                for (int i = 0; i < stats.results[j].values.Length; i++)
                {
                    // inMsg is filled only while the MessageProcesses result is being visited. A
                    // spam series gets a real percentage only if MessageProcesses comes before it
                    // in stats.results; otherwise inMsg is still empty and every value is 0.
                    if (stats.results[j].type == StatisticData2Type.MessageProcesses)
                        inMsg.Add((double)stats.results[j].values[i]);
                    if (stats.results[j].type == StatisticData2Type.MessagesIdentifiedAsLowLikelihoodSpam)
                        lowPercs.Add(inMsg.Count > i && inMsg[i] > 0 ? (double)stats.results[j].values[i] / inMsg[i] * 100 : 0);
                    if (stats.results[j].type == StatisticData2Type.MessagesIdentifiedAsMediumLikelihoodSpam)
                        medPercs.Add(inMsg.Count > i && inMsg[i] > 0 ? (double)stats.results[j].values[i] / inMsg[i] * 100 : 0);
                    if (stats.results[j].type == StatisticData2Type.MessagesIdentifiedAsHighLikelihoodSpam)
                        highPercs.Add(inMsg.Count > i && inMsg[i] > 0 ? (double)stats.results[j].values[i] / inMsg[i] * 100 : 0);
                }

            // The total is the sum of the three percentages for each period, so 3 + 1.5 + 0.5
            // gives 5. medPercs and highPercs must have at least as many entries as lowPercs, or
            // the indexing throws.
            for (int x = 0; x < lowPercs.Count; x++)
                totalPerc.Add(lowPercs[x] + medPercs[x] + highPercs[x]);

            // The keys are used as DataTable column names when the values are written, so they
            // must match the report table's columns exactly.
            Dictionary<string, List<double>> calcResults = new Dictionary<string, List<double>>();
            calcResults.Add("LowSpamPerc", lowPercs);
            calcResults.Add("MedSpamPerc", medPercs);
            calcResults.Add("HighSpamPerc", highPercs);
            calcResults.Add("TotalSpamPerc", totalPerc);

            return GetDataTableForSystem(e, stats, calcResults);
        }

        /// <summary>
        /// This query retrieves the data related to the server's outbound spam percentages.  It includes the Blocked Messages Percentage.
        /// </summary>
        /// <param name="e">The event argument returned when the ReportOptionsForm calls ExecuteDataSource.</param>
        public static DataTable GetOutSpamPerc(ReportConsoleEventArgs e)
        {
            StatisticData2Type[] types = { StatisticData2Type.Messages, StatisticData2Type.OutboundMessagesBlockedAsSuspectedSpam };
            StatisticDataResult stats = GetStatisticResultForSystem(e, types);
            List<double> blockedPercs = new List<double>();

            List<double> outMsg = new List<double>();

            for (int j = 0; j < stats.results.Length; j++)
                for (int i = 0; i < stats.results[j].values.Length; i++)
                {
                    // The Messages series is the denominator here, so it has to come before the
                    // blocked series in stats.results for the percentages to be non-zero.
                    if (stats.results[j].type == StatisticData2Type.Messages)
                        outMsg.Add((double)stats.results[j].values[i]);
                    if (stats.results[j].type == StatisticData2Type.OutboundMessagesBlockedAsSuspectedSpam)
                        blockedPercs.Add(outMsg.Count > i && outMsg[i] > 0 ? (double)stats.results[j].values[i] / outMsg[i] * 100 : 0);
                }

            Dictionary<string, List<double>> calcResults = new Dictionary<string, List<double>>();
            calcResults.Add("BlockedMessagesPerc", blockedPercs);

            return GetDataTableForSystem(e, stats, calcResults);
        }

        /// <summary>
        /// This query retrieves the data related to the server's grey listing.  It includes the Allowed After Delay, Blocked, and Updated Sender Reputation.
        /// </summary>
        /// <param name="e">The event argument returned when the ReportOptionsForm calls ExecuteDataSource.</param>
        public static DataTable GetGreyListing(ReportConsoleEventArgs e)
        {
            StatisticData2Type[] types = { StatisticData2Type.MessagesAllowedAfterGreyListingDelay, StatisticData2Type.MessagesBlockedByGreyListing, StatisticData2Type.GreyListingUpdatedIPSenderReputation };
            return GetDataTableForSystem(e, types);
        }

        /// <summary>
        /// This query retrieves the data related to the server's viruses stopped.  It includes the AntiVirus Check.
        /// </summary>
        /// <param name="e">The event argument returned when the ReportOptionsForm calls ExecuteDataSource.</param>
        public static DataTable GetVirusesCount(ReportConsoleEventArgs e)
        {
            StatisticData2Type[] types = { StatisticData2Type.MessagesBlockedForInfectionByAntiVirus };
            return GetDataTableForSystem(e, types);
        }

        /// <summary>
        /// This query retrieves the data related to the server's IDS.  It includes the "Connections,"Suspicious Relays" and "IDS Bans."
        /// </summary>
        /// <param name="e">The event argument returned when the ReportOptionsForm calls ExecuteDataSource.</param>
        public static DataTable GetIDS(ReportConsoleEventArgs e)
        {
            StatisticData2Type[] types = { StatisticData2Type.IDSConnections, StatisticData2Type.IDSSuspiciousRelayAttempts, StatisticData2Type.IDSBansImposed };
            return GetDataTableForSystem(e, types);
        }

        /// <summary>
        /// This query retrieves the data related to the server's IP Screening Black and White List usage.  It includes the messages blocked by the Black List and the White List.
        /// </summary>
        /// <param name="e">The event argument returned when the ReportOptionsForm calls ExecuteDataSource.</param>
        public static DataTable GetBlackWhiteList(ReportConsoleEventArgs e)
        {
            StatisticData2Type[] types = { StatisticData2Type.MessagesBlockedByBlackList, StatisticData2Type.MessagesBlockedByWhiteList };
            return GetDataTableForSystem(e, types);
        }


        /// <summary>
        /// Gets the stats for the query
        /// </summary>
        static StatisticData2[] GetStatisticsForSystem(ReportConsoleEventArgs e, StatisticData2Type[] types)
        {
            StatisticDataResult result = GetStatisticResultForSystem(e, types);

            return result.results;
        }

        /// <summary>
        /// Gets the result for the query
        /// </summary>
        static StatisticDataResult GetStatisticResultForSystem(ReportConsoleEventArgs e, StatisticData2Type[] types)
        {
            //filter by date if provided
            StatisticData2Request request = new StatisticData2Request();
            request.startDate = e.DTStart;
            request.endDate = e.DTStop;

            // The grouping string picks the step of the time series, so one value arrives per
            // hour, day, week and so on across the period.
            request.step = GetGrouping(e.GroupBy);

            //Only show the enabled stats
            request.types = types;
            // While an admin is impersonating, the stats are requested with the admin's identity,
            // not with the identity of the user being viewed.
            return HelperClasses.RemoteWrapper.GetStats2(Global.IsImpersonating ? Global.CurrentAdmin : Global.CurrentUser, request);
        }

        /// <summary>
        /// This query takes the StatisticData2Request object and adds the data from the StatisticData response
        /// to the first column of the DataTable TblData
        /// </summary>
        private static DataTable GetDataTableForSystem(ReportConsoleEventArgs e, StatisticData2Type[] types)
        {
            // Histogram groupings are summed into fixed rows and returned at once. Any other
            // grouping falls through to the row-by-row fill below.
            StatisticDataResult stats = GetStatisticResultForSystem(e, types);
            //When the GroupBy is See Data By Hour of the Day, Day of the Week, Month of the Year.
            if (!CalcIfHistogramData(e, stats))
            {
                //Use the same loop to create Rows in the table as we use to add data.

                int numberOfColumns = e.DataTbl.Columns.Count;
                // Once rows exist, column 0 holds the period label, so only the remaining columns
                // count as data columns. On an empty table every column counts.
                if (e.DataTbl.Rows.Count > 0)
                    numberOfColumns = e.DataTbl.Columns.Count - 1;

                //Adding data to table.
                for (int j = 0; j < stats.results.Length && stats.results.Length == numberOfColumns; j++)
                {
                    if (numberOfColumns < e.DataTbl.Columns.Count)
                        AdjustRows(e, stats, j);
                    else
                        for (int i = 0; i < stats.results[j].values.Length; i++)
                        {
                            // On an empty table the first series adds the rows and writes into
                            // column j with no label offset. Each later series fills the same rows.
                            DataRow theRow = i < e.DataTbl.Rows.Count ? e.DataTbl.Rows[i] : e.DataTbl.NewRow();
                            theRow[j] = stats.results[j].values[i];
                            if (theRow.RowState == DataRowState.Detached)
                                e.DataTbl.Rows.Add(theRow);
                        }
                }
            }
            return e.DataTbl;
        }

        /// <summary>
        /// This fills column resultIndex + 1 of the existing rows. Row i is paired with
        /// resultDates[i] by position, so the rows must be in the same order as the returned dates.
        /// A row whose label doesn't fall in the same period as its date gets "0". Only as many
        /// rows are filled as there are both rows and values.
        /// </summary>
        private static void AdjustRows(ReportConsoleEventArgs e, StatisticDataResult stats, int resultIndex)
        {
            // Column 0 is the period label, so series j goes in column j + 1.
            int increment = 1;

            //Check groupBy to see if quarterly.  If so, just need to use the e.GroupBy.
            for (int j = resultIndex, i = 0; i < e.DataTbl.Rows.Count && i < stats.results[j].values.Length; i++)
            {
                // The label is parsed back into a date with DateTime.Parse, so it must be in a
                // format the current culture accepts. The quarterly case uses its own text format
                // instead.
                string rowDateString = e.DataTbl.Rows[i][0].ToString();
                DateTime theDate = new DateTime();
                switch (e.GroupBy.ToLowerInvariant())
                {
                    case "hourly":
                        theDate = DateTime.Parse(rowDateString);
                        // Only the hour is compared, so a row still matches a date on another day
                        // at the same hour.
                        if (theDate.Hour == stats.resultDates[i].Hour)
                            e.DataTbl.Rows[i][j + increment] = stats.results[j].values[i];
                        else
                            e.DataTbl.Rows[i][j + increment] = "0";
                        break;
                    case "daily":
                        theDate = DateTime.Parse(rowDateString);
                        // Both sides are turned into short date strings, which compares only the
                        // calendar day.
                        if (theDate.Date.ToShortDateString() == stats.resultDates[i].ToShortDateString())
                            e.DataTbl.Rows[i][j + increment] = stats.results[j].values[i];
                        else
                            e.DataTbl.Rows[i][j + increment] = "0";
                        break;
                    case "weekly":
                        theDate = DateTime.Parse(rowDateString);
                        // The returned date is walked back to the Sunday that starts its week,
                        // taking at most six steps. The row label is expected to be that Sunday.
                        DateTime dtSunday = stats.resultDates[i];
                        while (dtSunday.DayOfWeek != DayOfWeek.Sunday)
                            dtSunday = dtSunday.AddDays(-1);
                        if (theDate.Date.ToShortDateString() == dtSunday.ToShortDateString())
                            e.DataTbl.Rows[i][j + increment] = stats.results[j].values[i];
                        else
                            e.DataTbl.Rows[i][j + increment] = "0";
                        break;
                    case "monthly":
                        theDate = DateTime.Parse(rowDateString);
                        // Month and year must both match, so the same month in another year gets
                        // "0".
                        if (theDate.Month == stats.resultDates[i].Month && theDate.Year == stats.resultDates[i].Year)
                            e.DataTbl.Rows[i][j + increment] = stats.results[j].values[i];
                        else
                            e.DataTbl.Rows[i][j + increment] = "0";
                        break;
                    case "quarterly":
                        DateTime start = new DateTime();
                        DateTime end = new DateTime();
                        // The year is taken as everything from two characters after 'Q' to the
                        // end. For example, "Q3 2009" yields "2009", which is trimmed before use.
                        // A label with no 'Q' makes IndexOf return -1, so the substring starts at
                        // index 1.
                        string year = rowDateString.Substring(rowDateString.IndexOf('Q') + 2, rowDateString.Length - (rowDateString.IndexOf('Q') + 2));
                        if (rowDateString.ToLowerInvariant().Contains("q1"))
                        {
                            // The quarter bounds are built as month/day/year strings and parsed
                            // with the invariant culture. If the label has no q1 to q4, both bounds
                            // stay at DateTime's default value and the row gets "0".
                            start = DateTime.Parse("1/1/" + year.Trim(), CultureInfo.InvariantCulture);
                            end = DateTime.Parse("3/31/" + year.Trim(), CultureInfo.InvariantCulture);
                        }
                        else if (rowDateString.ToLowerInvariant().Contains("q2"))
                        {
                            start = DateTime.Parse("4/1/" + year.Trim(), CultureInfo.InvariantCulture);
                            end = DateTime.Parse("6/30/" + year.Trim(), CultureInfo.InvariantCulture);
                        }
                        else if (rowDateString.ToLowerInvariant().Contains("q3"))
                        {
                            start = DateTime.Parse("7/1/" + year.Trim(), CultureInfo.InvariantCulture);
                            end = DateTime.Parse("9/30/" + year.Trim(), CultureInfo.InvariantCulture);
                        }
                        else if (rowDateString.ToLowerInvariant().Contains("q4"))
                        {
                            start = DateTime.Parse("10/1/" + year.Trim(), CultureInfo.InvariantCulture);
                            end = DateTime.Parse("12/31/" + year.Trim(), CultureInfo.InvariantCulture);
                        }
                        // The start bound is inclusive and the whole of the last day is included,
                        // so any date within the quarter keeps its value.
                        if (stats.resultDates[i] >= start && stats.resultDates[i] < end.AddDays(1))
                            e.DataTbl.Rows[i][j + increment] = stats.results[j].values[i];
                        else
                            e.DataTbl.Rows[i][j + increment] = "0";
                        break;
                    // Any other grouping copies the value straight across by position, with no
                    // date check.
                    default:
                        //Other groupings take the value as it is.
                        e.DataTbl.Rows[i][j + increment] = stats.results[j].values[i];
                        break;
                }
            }
        }

        /// <summary>
        /// This handles the hour-of-day, day-of-week and month-of-year groupings. It returns true
        /// only when the table already has the matching fixed row count (24, 7 or 12). With any
        /// other count or grouping it returns false and writes nothing.
        /// </summary>
        private static bool CalcIfHistogramData(ReportConsoleEventArgs e, StatisticDataResult result)
        {
            int increment = 1;
            bool retVal = false;
            switch (e.GroupBy.ToLowerInvariant())
            {
                case "hourday":
                    // The rows must be pre-built for hours 0 to 23, because each date's Hour is
                    // used directly as the row index.
                    if (e.DataTbl.Rows.Count != 24)
                        return false;
                    else
                    {
                        retVal = true;
                        for (int i = 0; i < result.resultDates.Length; i++)
                            for (int j = 0; j < result.results.Length; j++)
                            {
                                // Values are added to whatever the cell already holds, so many
                                // days fall into the same hour row. Example: 5 at 09:00 on Monday
                                // plus 7 at 09:00 on Tuesday leaves 12 in row 9. An empty or null
                                // cell counts as 0. Any other cell text must parse as an int.
                                object cell = e.DataTbl.Rows[result.resultDates[i].Hour][j + increment];
                                int currentCell = cell == null || cell.ToString() == "" ? 0 : int.Parse(cell.ToString());
                                currentCell += result.results[j].values[i];
                                e.DataTbl.Rows[result.resultDates[i].Hour][j + increment] = currentCell;
                            }
                    }
                    break;
                case "dayweek":
                    if (e.DataTbl.Rows.Count != 7)
                        return false;
                    else
                    {
                        retVal = true;
                        for (int i = 0; i < result.resultDates.Length; i++)
                            for (int j = 0; j < result.results.Length; j++)
                            {
                                // DayOfWeek runs from Sunday = 0 to Saturday = 6, so row 0 must be
                                // Sunday.
                                object cell = e.DataTbl.Rows[(int)result.resultDates[i].DayOfWeek][j + increment];
                                int currentCell = cell == null || cell.ToString() == "" ? 0 : int.Parse(cell.ToString());
                                currentCell += result.results[j].values[i];
                                e.DataTbl.Rows[(int)result.resultDates[i].DayOfWeek][j + increment] = currentCell;
                            }
                    }
                    break;
                case "monthyear":
                    if (e.DataTbl.Rows.Count != 12)
                        return false;
                    else
                    {
                        retVal = true;
                        for (int i = 0; i < result.resultDates.Length; i++)
                            for (int j = 0; j < result.results.Length; j++)
                            {
                                // Month runs from 1 to 12, so one is subtracted to give the row
                                // index; January goes in row 0.
                                object cell = e.DataTbl.Rows[result.resultDates[i].Month - 1][j + increment];
                                int currentCell = cell == null || cell.ToString() == "" ? 0 : int.Parse(cell.ToString());
                                currentCell += result.results[j].values[i];
                                e.DataTbl.Rows[result.resultDates[i].Month - 1][j + increment] = currentCell;
                            }
                    }
                    break;
                default: break;
            }
            return retVal;
        }

        /// <summary>
        /// This is the same fill as the other overload, but for calculated percentage series. The
        /// series are written into columns named by their dictionary keys, not by position.
        /// </summary>
        private static DataTable GetDataTableForSystem(ReportConsoleEventArgs e, StatisticDataResult stats, Dictionary<string, List<double>> calcResults)
        {
            //When the GroupBy is See Data By Hour of the Day, Day of the Week, Month of the Year.
            if (!CalcIfHistogramData(e, stats, calcResults))
            {
                int numberOfColumns = e.DataTbl.Columns.Count;
                //Adding data to table.
                foreach (KeyValuePair<string, List<double>> results in calcResults)
                {
                    List<double> usedData = results.Value;
                    // For every row index that is both a row and a data point, AdjustRows rewrites
                    // the whole column again. Each pass writes the same values.
                    for (int i = 0; i < e.DataTbl.Rows.Count && i < usedData.Count; i++)
                        AdjustRows(e, stats, results.Value, results.Key);
                }
            }
            return e.DataTbl;
        }

        /// <summary>
        /// Row i is paired with resultDates[i] and usedData[i] by position. Every row in the table
        /// is visited, so both the dates and usedData must have at least as many entries as there
        /// are rows, or the indexing throws. A row that doesn't match its date's period gets "0".
        /// </summary>
        private static void AdjustRows(ReportConsoleEventArgs e, StatisticDataResult stats, List<double> usedData, string colName)
        {
            //Check groupBy to see if quarterly.  If so, just need to use the e.GroupBy.
            for (int i = 0; i < e.DataTbl.Rows.Count; i++)
            {
                string rowDateString = e.DataTbl.Rows[i][0].ToString();
                DateTime theDate = new DateTime();
                switch (e.GroupBy.ToLowerInvariant())
                {
                    case "hourly":
                        theDate = DateTime.Parse(rowDateString);
                        // Only the hour is compared, the same as in the other overload.
                        if (theDate.Hour == stats.resultDates[i].Hour)
                            e.DataTbl.Rows[i][colName] = usedData[i];
                        else
                            e.DataTbl.Rows[i][colName] = "0";
                        break;
                    case "daily":
                        theDate = DateTime.Parse(rowDateString);
                        if (theDate.Date.ToShortDateString() == stats.resultDates[i].ToShortDateString())
                            e.DataTbl.Rows[i][colName] = usedData[i];
                        else
                            e.DataTbl.Rows[i][colName] = "0";
                        break;
                    case "weekly":
                        theDate = DateTime.Parse(rowDateString);
                        // The returned date is walked back to the start of its Sunday-based week
                        // before being compared with the label.
                        DateTime dtSunday = stats.resultDates[i];
                        while (dtSunday.DayOfWeek != DayOfWeek.Sunday)
                            dtSunday = dtSunday.AddDays(-1);
                        if (theDate.Date.ToShortDateString() == dtSunday.ToShortDateString())
                            e.DataTbl.Rows[i][colName] = usedData[i];
                        else
                            e.DataTbl.Rows[i][colName] = "0";
                        break;
                    case "monthly":
                        theDate = DateTime.Parse(rowDateString);
                        if (theDate.Month == stats.resultDates[i].Month && theDate.Year == stats.resultDates[i].Year)
                            e.DataTbl.Rows[i][colName] = usedData[i];
                        else
                            e.DataTbl.Rows[i][colName] = "0";
                        break;
                    case "quarterly":
                        DateTime start = new DateTime();
                        DateTime end = new DateTime();
                        // The year is everything after "Q" plus one more character, so a label
                        // like "Q2 2010" gives "2010".
                        string year = rowDateString.Substring(rowDateString.IndexOf('Q') + 2, rowDateString.Length - (rowDateString.IndexOf('Q') + 2));
                        if (rowDateString.ToLowerInvariant().Contains("q1"))
                        {
                            start = DateTime.Parse("1/1/" + year.Trim(), CultureInfo.InvariantCulture);
                            end = DateTime.Parse("3/31/" + year.Trim(), CultureInfo.InvariantCulture);
                        }
                        else if (rowDateString.ToLowerInvariant().Contains("q2"))
                        {
                            start = DateTime.Parse("4/1/" + year.Trim(), CultureInfo.InvariantCulture);
                            end = DateTime.Parse("6/30/" + year.Trim(), CultureInfo.InvariantCulture);
                        }
                        else if (rowDateString.ToLowerInvariant().Contains("q3"))
                        {
                            start = DateTime.Parse("7/1/" + year.Trim(), CultureInfo.InvariantCulture);
                            end = DateTime.Parse("9/30/" + year.Trim(), CultureInfo.InvariantCulture);
                        }
                        else if (rowDateString.ToLowerInvariant().Contains("q4"))
                        {
                            start = DateTime.Parse("10/1/" + year.Trim(), CultureInfo.InvariantCulture);
                            end = DateTime.Parse("12/31/" + year.Trim(), CultureInfo.InvariantCulture);
                        }
                        // The bounds are the same as in the other overload.
                        if (stats.resultDates[i] >= start && stats.resultDates[i] < end.AddDays(1))
                            e.DataTbl.Rows[i][colName] = usedData[i];
                        else
                            e.DataTbl.Rows[i][colName] = "0";
                        break;
                    default:
                        //Other groupings take the value as it is.
                        e.DataTbl.Rows[i][colName] = usedData[i];
                        break;
                }
            }
        }

        /// <summary>
        /// This is the histogram summing for percentage series. The values are doubles, so cells
        /// are parsed and summed as double. Summed percentages are totals across periods, not
        /// averages. Example: 3% and 5% in two Monday periods leave 8 in the Sunday-based row 1.
        /// </summary>
        private static bool CalcIfHistogramData(ReportConsoleEventArgs e, StatisticDataResult result, Dictionary<string, List<double>> calcResults)
        {
            bool retVal = false;
            switch (e.GroupBy.ToLowerInvariant())
            {
                case "hourday":
                    if (e.DataTbl.Rows.Count != 24)
                        return false;
                    else
                    {
                        // Calculating Histogram Data
                        retVal = true;
                        for (int i = 0; i < result.resultDates.Length; i++)
                            foreach (KeyValuePair<string, List<double>> results in calcResults)
                            {
                                List<double> usedData = results.Value;
                                // A series shorter than the date list is skipped entirely, so a
                                // column whose counts never lined up stays as it was.
                                if (usedData.Count >= result.resultDates.Length)
                                {
                                    object cell = e.DataTbl.Rows[result.resultDates[i].Hour][results.Key];
                                    // An empty or null cell counts as 0. Any existing text must
                                    // parse as a double.
                                    double currentCell = cell == null || cell.ToString() == "" ? 0 : double.Parse(cell.ToString());
                                    currentCell += usedData[i];
                                    e.DataTbl.Rows[result.resultDates[i].Hour][results.Key] = currentCell;
                                }
                            }
                    }
                    break;
                case "dayweek":
                    if (e.DataTbl.Rows.Count != 7)
                        return false;
                    else
                    {
                        // Calculating Histogram Data
                        retVal = true;
                        for (int i = 0; i < result.resultDates.Length; i++)
                            foreach (KeyValuePair<string, List<double>> results in calcResults)
                            {
                                List<double> usedData = results.Value;
                                if (usedData.Count >= result.resultDates.Length)
                                {
                                    // Row 0 is Sunday, because the DayOfWeek value is used as the
                                    // index.
                                    object cell = e.DataTbl.Rows[(int)result.resultDates[i].DayOfWeek][results.Key];
                                    double currentCell = cell == null || cell.ToString() == "" ? 0 : double.Parse(cell.ToString());
                                    currentCell += usedData[i];
                                    e.DataTbl.Rows[(int)result.resultDates[i].DayOfWeek][results.Key] = currentCell;
                                }
                            }
                    }
                    break;
                case "monthyear":
                    if (e.DataTbl.Rows.Count != 12)
                        return false;
                    else
                    {
                        retVal = true;
                        for (int i = 0; i < result.resultDates.Length; i++)
                            foreach (KeyValuePair<string, List<double>> results in calcResults)
                            {
                                List<double> usedData = results.Value;
                                if (usedData.Count >= result.resultDates.Length)
                                {
                                    // January is row 0.
                                    object cell = e.DataTbl.Rows[result.resultDates[i].Month - 1][results.Key];
                                    double currentCell = cell == null || cell.ToString() == "" ? 0 : double.Parse(cell.ToString());
                                    currentCell += usedData[i];
                                    e.DataTbl.Rows[result.resultDates[i].Month - 1][results.Key] = currentCell;
                                }
                            }
                    }
                    break;
                default: break;
            }
            return retVal;
        }
    }
}
