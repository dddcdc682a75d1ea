/*
 * Builds the DataTables behind the dashboard charts and tables from server statistics that
 * RemoteWrapper fetches for Global.CurrentUser, plus an online-users list and a random sample
 * table. Each dashboard method clears the caller's e.DataTbl, fills rows through column names that
 * table must already define, and returns that same table instance. Counts in the table methods are
 * formatted with "N0", and row labels are resource strings looked up through GlobalString.
 * GetOnlineUsers(column, criteria) instead builds its own table and runs web sessions and then
 * IMAP logins through one filter, handing each match to AddUserRow or AddIMAPRow. The
 * ReportConsoleEventArgs overload of GetOnlineUsers appends unfiltered rows to e.DataTbl without
 * clearing it.
 */
using System;
using System.Data;
using EvbeDex.ZallaLio.Remoting;
using System.Collections.Generic;
using EvbeDex.Common;

using QualeLio.HelperClasses;

namespace QualeLio.Reports.DataQueries
{
    /// <summary>
    /// Predefined data queries for reports
    /// </summary>
    public class _Predefined
    {
        #region Dashboard Queries
        /// <summary>
        /// Gets a datatable of data for the dashboard traffic chart
        /// </summary>
        /// <param name="e"></param>
        public static DataTable GetDashboardTrafficChart(ReportConsoleEventArgs e)
        {
            // Statistics are fetched anew on each call; DataEvery10Minutes holds the 10-minute
            // samples, with the newest at the highest index as the loop below reads it.
            ServerStatInfoGroup grp = RemoteWrapper.GetStats(Global.CurrentUser);

            // Clearing removes rows but keeps the columns, so a table reused across refreshes does
            // not pile up old points.
            e.DataTbl.Rows.Clear();
            // The newest sample is labelled with e.DTStart and each older one 10 minutes earlier;
            // with DTStart at 12:00 and seven samples the labels run 12:00, 11:50 … 11:00.
            DateTime lastStat = e.DTStart;

            DataRow dr;
            // Index of the newest sample; an empty array gives -1, the loop never runs and the
            // table is returned with no rows.
            int statLength = grp.DataEvery10Minutes.Length - 1;

            // Walks back from the newest 10-minute sample to seven samples in all. With fewer
            // entries in DataEvery10Minutes it stops at the oldest one.
            for (int i = statLength; i >= statLength - 6 && i >= 0; i--)
            {
                dr = e.DataTbl.NewRow();
                dr["Hour"] = lastStat.ToShortTimeString();
                dr["IMAPCon10Min"] = grp.DataEvery10Minutes[i].ImapThreadCount;
                dr["POPCon10Min"] = grp.DataEvery10Minutes[i].PopThreadCount;
                dr["SMTPCon10Min"] = grp.DataEvery10Minutes[i].SmtpThreadCount;
                dr["DeliveryThreads10Min"] = grp.DataEvery10Minutes[i].DeliveryCount;
                dr["LDAPCon10Min"] = grp.DataEvery10Minutes[i].LDAP_ThreadCount;
                // Inserting each older sample at position 0 pushes newer rows down, so the table
                // ends oldest first: three samples are inserted as 12:00, then 11:50, then 11:40,
                // and read 11:40, 11:50, 12:00.
                e.DataTbl.Rows.InsertAt(dr, 0);
                lastStat = lastStat.AddMinutes(-10);
            }

            // The caller's own table is returned, so the cleared and refilled rows are visible
            // through e.DataTbl as well.
            return e.DataTbl;
        }

        /// <summary>
        /// Gets a datatable of data for the dashboard traffic tables
        /// </summary>
        /// <param name="e"></param>
        /// <returns>Datatable of data for the traffic tables</returns>
        public static DataTable GetDashboardTrafficTables(ReportConsoleEventArgs e)
        {
            // Two remote calls feed this table: message counts per time window from one,
            // connection and spool counts from the other.
            MessageTrafficStatistics msgStats = RemoteWrapper.GetMessageTrafficStatistics(Global.CurrentUser);
            ServerStatInfoGroup grp = RemoteWrapper.GetStats(Global.CurrentUser);

            e.DataTbl.Rows.Clear();
            // Each row pairs two separate series side by side: the Msg columns hold delivery
            // counts for a time window and the Gen columns hold connection counts, and the two
            // halves of a row are filled from different sources.
            DataRow dr = e.DataTbl.NewRow();
            dr["MsgActivityDesc"] = GlobalString("@ReportData_Last5Min");
            // "N0" prints the number with group separators and no decimals in the current culture,
            // e.g. 12345 becomes "12,345" under en-US.
            dr["MessagesDelivered"] = msgStats.deliveryCount_Last5Minutes.ToString("N0");
            dr["LocalDeliveries"] = msgStats.localDeliveryCount_Last5Minutes.ToString("N0");
            dr["RemoteDeliveries"] = msgStats.remoteDeliveryCount_Last5Minutes.ToString("N0");
            dr["GenActivityDesc"] = GlobalString("@ReportData_Current");
            // The first row's connection side uses CurrentStats, the live values, rather than an
            // average.
            dr["IMAPConnections"] = grp.CurrentStats.ImapThreadCount.ToString("N0");
            dr["POPConnections"] = grp.CurrentStats.PopThreadCount.ToString("N0");
            dr["SMTPConnections"] = grp.CurrentStats.SmtpThreadCount.ToString("N0");
            dr["DeliveryThreads"] = grp.CurrentStats.DeliveryCount.ToString("N0");
            dr["LDAPConnections"] = grp.CurrentStats.LDAP_ThreadCount.ToString("N0");
            dr["MessagesInSpool"] = grp.CurrentStats.SpoolMessageCount.ToString("N0");
            e.DataTbl.Rows.Add(dr);

            dr = e.DataTbl.NewRow();
            dr["MsgActivityDesc"] = GlobalString("@ReportData_LastHour");
            dr["MessagesDelivered"] = msgStats.deliveryCount_LastHour.ToString("N0");
            dr["LocalDeliveries"] = msgStats.localDeliveryCount_LastHour.ToString("N0");
            dr["RemoteDeliveries"] = msgStats.remoteDeliveryCount_LastHour.ToString("N0");
            dr["GenActivityDesc"] = GlobalString("@ReportData_Last5MinAvg");
            // When no average exists yet the cell shows the text "0" instead of formatting a
            // number, so every cell in the row still holds a string.
            dr["IMAPConnections"] = grp.StatAvgLast5Min == null ? "0" : grp.StatAvgLast5Min.ImapThreadCount.ToString("N0");
            dr["POPConnections"] = grp.StatAvgLast5Min == null ? "0" : grp.StatAvgLast5Min.PopThreadCount.ToString("N0");
            dr["SMTPConnections"] = grp.StatAvgLast5Min == null ? "0" : grp.StatAvgLast5Min.SmtpThreadCount.ToString("N0");
            dr["DeliveryThreads"] = grp.StatAvgLast5Min == null ? "0" : grp.StatAvgLast5Min.DeliveryCount.ToString("N0");
            dr["LDAPConnections"] = grp.StatAvgLast5Min == null ? "0" : grp.StatAvgLast5Min.LDAP_ThreadCount.ToString("N0");
            dr["MessagesInSpool"] = grp.StatAvgLast5Min == null ? "0" : grp.StatAvgLast5Min.SpoolMessageCount.ToString("N0");
            e.DataTbl.Rows.Add(dr);

            dr = e.DataTbl.NewRow();
            dr["MsgActivityDesc"] = GlobalString("@ReportData_Last24Hours");
            dr["MessagesDelivered"] = msgStats.deliveryCount_Last24Hours.ToString("N0");
            dr["LocalDeliveries"] = msgStats.localDeliveryCount_Last24Hours.ToString("N0");
            dr["RemoteDeliveries"] = msgStats.remoteDeliveryCount_Last24Hours.ToString("N0");
            dr["GenActivityDesc"] = GlobalString("@ReportData_LastHourAvg");
            // Same null fallback to "0" as the row above, applied to StatAvgLastHour.
            dr["IMAPConnections"] = grp.StatAvgLastHour == null ? "0" : grp.StatAvgLastHour.ImapThreadCount.ToString("N0");
            dr["POPConnections"] = grp.StatAvgLastHour == null ? "0" : grp.StatAvgLastHour.PopThreadCount.ToString("N0");
            dr["SMTPConnections"] = grp.StatAvgLastHour == null ? "0" : grp.StatAvgLastHour.SmtpThreadCount.ToString("N0");
            dr["DeliveryThreads"] = grp.StatAvgLastHour == null ? "0" : grp.StatAvgLastHour.DeliveryCount.ToString("N0");
            dr["LDAPConnections"] = grp.StatAvgLastHour == null ? "0" : grp.StatAvgLastHour.LDAP_ThreadCount.ToString("N0");
            dr["MessagesInSpool"] = grp.StatAvgLastHour == null ? "0" : grp.StatAvgLastHour.SpoolMessageCount.ToString("N0");
            e.DataTbl.Rows.Add(dr);

            dr = e.DataTbl.NewRow();
            dr["MsgActivityDesc"] = GlobalString("@ReportData_SinceStart");
            dr["MessagesDelivered"] = msgStats.deliveryCount_SinceLastStart.ToString("N0");
            dr["LocalDeliveries"] = msgStats.localDeliveryCount_SinceLastStart.ToString("N0");
            dr["RemoteDeliveries"] = msgStats.remoteDeliveryCount_SinceLastStart.ToString("N0");
            dr["GenActivityDesc"] = GlobalString("@ReportData_Last24HoursAvg");
            // Same null fallback to "0", applied to StatAvgSinceUp.
            dr["IMAPConnections"] = grp.StatAvgSinceUp == null ? "0" : grp.StatAvgSinceUp.ImapThreadCount.ToString("N0");
            dr["POPConnections"] = grp.StatAvgSinceUp == null ? "0" : grp.StatAvgSinceUp.PopThreadCount.ToString("N0");
            dr["SMTPConnections"] = grp.StatAvgSinceUp == null ? "0" : grp.StatAvgSinceUp.SmtpThreadCount.ToString("N0");
            dr["DeliveryThreads"] = grp.StatAvgSinceUp == null ? "0" : grp.StatAvgSinceUp.DeliveryCount.ToString("N0");
            dr["LDAPConnections"] = grp.StatAvgSinceUp == null ? "0" : grp.StatAvgSinceUp.LDAP_ThreadCount.ToString("N0");
            dr["MessagesInSpool"] = grp.StatAvgSinceUp == null ? "0" : grp.StatAvgSinceUp.SpoolMessageCount.ToString("N0");
            e.DataTbl.Rows.Add(dr);

            return e.DataTbl;
        }

        /// <summary>
        /// Gets a datatable of data for the dashboard viruses table
        /// </summary>
        /// <param name="e"></param>
        /// <returns>Datatable of data for the viruses table</returns>
        public static DataTable GetDashboardSystemViruses(ReportConsoleEventArgs e)
        {
            // One row of virus counts, one column per time window, from the message traffic
            // statistics.
            MessageTrafficStatistics msgStats = RemoteWrapper.GetMessageTrafficStatistics(Global.CurrentUser);

            e.DataTbl.Rows.Clear();
            DataRow dr = e.DataTbl.NewRow();
            dr["Description"] = GlobalString("@Deleted");
            dr["Last5min"] = msgStats.virusCount_Last5Minutes.ToString("N0");
            dr["LastHour"] = msgStats.virusCount_LastHour.ToString("N0");
            dr["Last24Hours"] = msgStats.virusCount_Last24Hours.ToString("N0");
            dr["SinceStart"] = msgStats.virusCount_SinceLastStart.ToString("N0");
            e.DataTbl.Rows.Add(dr);

            return e.DataTbl;
        }

        /// <summary>
        /// Gets a datatable of data for the dashboard incoming spam chart
        /// </summary>
        /// <param name="e"></param>
        /// <returns>Datatable of data for the incoming spam chart</returns>
        public static DataTable GetDashboardSystemIncSpamChart(ReportConsoleEventArgs e)
        {
            // Uses the same 10-minute samples as the traffic chart, but collects them first and
            // writes rows in a second pass.
            ServerStatInfoGroup grp = RemoteWrapper.GetStats(Global.CurrentUser);

            e.DataTbl.Rows.Clear();
            // As in the traffic chart, the newest point is labelled e.DTStart and each earlier
            // point 10 minutes before it.
            DateTime lastStat = e.DTStart;
            int runningLengthCount = 0;
            int loopRun = 0;
            DataRow dr;
            
            loopRun = e.DataTbl.Rows.Count;

            dr = e.DataTbl.NewRow();

            // Parallel lists: entry k of timePoint is the label for spam count k of spamPoint,
            // with index 0 the newest sample.
            List<string> timePoint = new List<string>();
            List<string> spamPoint = new List<string>();
            // Takes the last seven entries of DataEvery10Minutes, newest first, as the traffic
            // chart does. The loop stops at the oldest entry when there are fewer than seven.
            for (int i = grp.DataEvery10Minutes.Length - 1; i >= 0 && i >= grp.DataEvery10Minutes.Length - 7; i--)
            {
                timePoint.Add(lastStat.ToShortTimeString());
                // Unlike the table methods, the spam count is written with plain ToString, so no
                // group separators appear.
                spamPoint.Add(grp.DataEvery10Minutes[i].SpamCount.ToString());
                lastStat = lastStat.AddMinutes(-10);
            }
            // Walking the lists from the end writes the oldest point first, giving the same
            // oldest-to-newest order as the traffic chart.
            for (int i = timePoint.Count - 1; i >= 0; i--)
            {
                if (runningLengthCount < loopRun)
                {
                    e.DataTbl.Rows[runningLengthCount]["Hour"] = timePoint[i];
                    e.DataTbl.Rows[runningLengthCount]["Spam10Min"] = spamPoint[i];

                    runningLengthCount++;
                }
                else
                {
                    dr = e.DataTbl.NewRow();
                    dr["Hour"] = timePoint[i];
                    dr["Spam10Min"] = spamPoint[i];
                    e.DataTbl.Rows.Add(dr);
                }
            }
            return e.DataTbl;
        }

        /// <summary>
        /// Gets a datatable of data for the dashboard incoming spam table
        /// </summary>
        /// <param name="e"></param>
        /// <returns>Datatable of data for the incoming spam table</returns>
        public static DataTable GetDashboardSystemIncSpamTable(ReportConsoleEventArgs e)
        {
            // Four rows: low, medium and high spam counts, then a Blocked row filled from the
            // incoming_* counters.
            MessageTrafficStatistics msgStats = RemoteWrapper.GetMessageTrafficStatistics(Global.CurrentUser);

            e.DataTbl.Rows.Clear();
            DataRow dr = e.DataTbl.NewRow();
            dr["Description"] = GlobalString("@ReportData_SpamLow");
            dr["Last5min"] = msgStats.spamLowCount_Last5Minutes.ToString("N0");
            dr["LastHour"] = msgStats.spamLowCount_LastHour.ToString("N0");
            dr["Last24Hours"] = msgStats.spamLowCount_Last24Hours.ToString("N0");
            dr["SinceStart"] = msgStats.spamLowCount_SinceLastStart.ToString("N0");
            e.DataTbl.Rows.Add(dr);

            dr = e.DataTbl.NewRow();
            dr["Description"] = GlobalString("@ReportData_SpamMed");
            dr["Last5min"] = msgStats.spamMedCount_Last5Minutes.ToString("N0");
            dr["LastHour"] = msgStats.spamMedCount_LastHour.ToString("N0");
            dr["Last24Hours"] = msgStats.spamMedCount_Last24Hours.ToString("N0");
            dr["SinceStart"] = msgStats.spamMedCount_SinceLastStart.ToString("N0");
            e.DataTbl.Rows.Add(dr);

            dr = e.DataTbl.NewRow();
            dr["Description"] = GlobalString("@ReportData_SpamHigh");
            dr["Last5min"] = msgStats.spamHighCount_Last5Minutes.ToString("N0");
            dr["LastHour"] = msgStats.spamHighCount_LastHour.ToString("N0");
            dr["Last24Hours"] = msgStats.spamHighCount_Last24Hours.ToString("N0");
            dr["SinceStart"] = msgStats.spamHighCount_SinceLastStart.ToString("N0");
            e.DataTbl.Rows.Add(dr);

            dr = e.DataTbl.NewRow();
            dr["Description"] = GlobalString("@Blocked");
            dr["Last5min"] = msgStats.incoming_Last5Minutes.ToString("N0");
            dr["LastHour"] = msgStats.incoming_LastHour.ToString("N0");
            dr["Last24Hours"] = msgStats.incoming_Last24Hours.ToString("N0");
            dr["SinceStart"] = msgStats.incoming_SinceLastStart.ToString("N0");
            e.DataTbl.Rows.Add(dr);

            return e.DataTbl;
        }

        /// <summary>
        /// Gets a datatable of data for the dashboard outgoing spam table
        /// </summary>
        /// <param name="e"></param>
        /// <returns>Datatable of data for the outgoing spam table</returns>
        public static DataTable GetDashboardSystemOutSpam(ReportConsoleEventArgs e)
        {
            // A single Blocked row taken from the outgoing_* counters for each time window.
            MessageTrafficStatistics msgStats = RemoteWrapper.GetMessageTrafficStatistics(Global.CurrentUser);

            e.DataTbl.Rows.Clear();
            DataRow dr = e.DataTbl.NewRow();
            dr["Description"] = GlobalString("@Blocked");
            dr["Last5min"] = msgStats.outgoing_Last5Minutes.ToString("N0");
            dr["LastHour"] = msgStats.outgoing_LastHour.ToString("N0");
            dr["Last24Hours"] = msgStats.outgoing_Last24Hours.ToString("N0");
            dr["SinceStart"] = msgStats.outgoing_SinceLastStart.ToString("N0");
            e.DataTbl.Rows.Add(dr);

            return e.DataTbl;
        }

        /// <summary>
        /// Gets a datatable of data for the dashboard greylist table
        /// </summary>
        /// <param name="e"></param>
        /// <returns>Datatable of data for the greylist table</returns>
        public static DataTable GetDashboardSystemGreylist(ReportConsoleEventArgs e)
        {
            // Two rows, blocked and allowed greylisting counts, over the same four time windows as
            // the other tables.
            MessageTrafficStatistics msgStats = RemoteWrapper.GetMessageTrafficStatistics(Global.CurrentUser);

            e.DataTbl.Rows.Clear();
            DataRow dr = e.DataTbl.NewRow();
            dr["Description"] = GlobalString("@Blocked");
            dr["Last5min"] = msgStats.greylistingBlocked_Last5Minutes.ToString("N0");
            dr["LastHour"] = msgStats.greylistingBlocked_LastHour.ToString("N0");
            dr["Last24Hours"] = msgStats.greylistingBlocked_Last24Hours.ToString("N0");
            dr["SinceStart"] = msgStats.greylistingBlocked_SinceLastStart.ToString("N0");
            e.DataTbl.Rows.Add(dr);

            dr = e.DataTbl.NewRow();
            dr["Description"] = GlobalString("@Allowed");
            dr["Last5min"] = msgStats.greylistingAllowed_Last5Minutes.ToString("N0");
            dr["LastHour"] = msgStats.greylistingAllowed_LastHour.ToString("N0");
            dr["Last24Hours"] = msgStats.greylistingAllowed_Last24Hours.ToString("N0");
            dr["SinceStart"] = msgStats.greylistingAllowed_SinceLastStart.ToString("N0");
            e.DataTbl.Rows.Add(dr);

            return e.DataTbl;
        }
        #endregion

        #region Dashboard Support Methods
        /// <summary>
        /// Gets a datatable of current online users to display on the dashboard
        /// </summary>
        /// <param name="column">Column to be searched</param>
        /// <param name="criteria">Search Text</param>
        public static DataTable GetOnlineUsers(string column, string criteria)
        {
            // The table is built here rather than taken from the caller, so this overload does not
            // depend on a predefined schema.
            DataTable data = new DataTable();
            data.Columns.Add("Identifier", typeof(string));
            data.Columns.Add("Username", typeof(string));
            data.Columns.Add("Impersonate", typeof(string));
            data.Columns.Add("Type", typeof(string));
            data.Columns.Add("IP", typeof(string));
            data.Columns.Add("StartDate", typeof(string));
            data.Columns.Add("Duration", typeof(string));
            // StartDateTicks and DurationTicks hold numeric copies of the start time and duration
            // next to their formatted strings.
            data.Columns.Add("StartDateTicks", typeof(long));
            data.Columns.Add("DurationTicks", typeof(long));
            data.Columns.Add("rowNum", typeof(int));
            
            // Web sessions are listed first; IMAP logins from the server are appended after them.
            List<QualeLio.HelperClasses.LoggedInUserInfo> userList = Global.GetOnlineUsers();
            foreach (QualeLio.HelperClasses.LoggedInUserInfo item in userList)
            {
                // Empty or whitespace-only criteria add every user whatever the column; criteria
                // must not be null, as Trim is called on it.
                if (criteria.Trim() == "" || criteria == string.Empty)
                {
                    AddUserRow(data, item);
                    continue;
                }
                // The column name is compared in lower case; inside this switch, continue moves on
                // to the next user without adding a row.
                switch (column.ToLowerInvariant())
                {
                    case "all":
                        // "all" keeps a user whose email contains the trimmed criteria ignoring
                        // case, or whose IP contains it as typed after trimming, and keeps every
                        // web user when the criteria is "web"; e.g. " 10.0 " matches an IP of
                        // 10.0.0.5.
                        if (!item.emailAddress.ToLowerInvariant().Contains(criteria.ToLowerInvariant().Trim()) && criteria.ToLowerInvariant().Trim() != "web"
                            && !item.ipAddress.Contains(criteria.Trim()))
                            continue;

                        AddUserRow(data, item);
                        break;

                    case "username":
                        // Username matching is a case-insensitive substring test on the email
                        // address.
                        if (!item.emailAddress.ToLowerInvariant().Contains(criteria.ToLowerInvariant().Trim()))
                            continue;

                        AddUserRow(data, item);
                        break;

                    case "type":
                        // The type filter compares the criteria against the word "web" and not
                        // against any field of the user, so "web" keeps all web sessions and any
                        // other text keeps none.
                        if (criteria.ToLowerInvariant().Trim() != "web")
                            continue;

                        AddUserRow(data, item);
                        break;

                    case "ip":
                        // IP matching is a substring test with the criteria trimmed, so a partial
                        // address prefix matches.
                        if (!item.ipAddress.Contains(criteria.Trim()))
                            continue;

                        AddUserRow(data, item);
                        break;

                    // An empty column name with non-empty criteria applies no filter and adds the
                    // user.
                    case "":
                        AddUserRow(data, item);
                        break;

                    default:
                        // Any unrecognised column name skips the user.
                        continue;
                }
            }

            // IMAP sessions come from the server through RemoteWrapper and go through the same
            // filter, with "imap" as the type keyword instead of "web".
            EvbeDex.ZallaLio.Remoting.LoggedInUserInfo[] imapUsers = RemoteWrapper.GetImapLoggedInUsers(Global.CurrentUser);

            foreach (EvbeDex.ZallaLio.Remoting.LoggedInUserInfo item in imapUsers)
            {
                if (criteria.Trim() == "" || criteria == string.Empty)
                {
                    AddIMAPRow(data, item);
                    continue;
                }

                switch (column.ToLowerInvariant())
                {
                    case "all":
                        // With criteria "imap", "all" keeps every IMAP login, while web users pass
                        // only if their email or IP happens to contain that text.
                        if (!item.emailAddress.ToLowerInvariant().Contains(criteria.ToLowerInvariant().Trim()) && criteria.ToLowerInvariant().Trim() != "imap"
                            && !item.ipAddress.Contains(criteria.Trim()))
                            continue;

                        AddIMAPRow(data, item);
                        break;

                    case "username":
                        if (!item.emailAddress.ToLowerInvariant().Contains(criteria.ToLowerInvariant().Trim()))
                            continue;

                        AddIMAPRow(data, item);
                        break;

                    case "type":
                        // Only the criteria "imap" keeps IMAP rows under the type filter, so "web"
                        // and "imap" split the list between the two kinds of session.
                        if (criteria.ToLowerInvariant().Trim() != "imap")
                            continue;

                        AddIMAPRow(data, item);
                        break;

                    case "ip":
                        if (!item.ipAddress.Contains(criteria.Trim()))
                            continue;

                        AddIMAPRow(data, item);
                        break;

                    case "":
                        AddIMAPRow(data, item);
                        break;

                    default:
                        continue;
                }
            }

            // Row order is web sessions in the order Global returned them, then IMAP logins in the
            // server's order; no sorting is applied here.
            return data;
        }

        /// <summary>
        /// Add new user data to the table being used to display online users
        /// </summary>
        /// <param name="dTable">Online users data table</param>
        /// <param name="item">LoggedInUserInfo of the user being added</param>
        private static void AddUserRow(DataTable dTable, QualeLio.HelperClasses.LoggedInUserInfo item)
        {
            // A session whose email equals UserData.Empty's email gets no row, so such entries are
            // dropped even when the filter matched them.
            if (item.emailAddress == UserData.Empty.EmailAddress)
                return;

            DataRow dr = dTable.NewRow();
            // An impersonating session is shown under the localized system administrator label
            // instead of its email, and that label also goes into Identifier.
            string username = item.isImpersonating ? GlobalString("@SystemAdministrator") : item.emailAddress;
            // Identifier joins IP, shown name, "Web" and the impersonation flag with '|', e.g.
            // "ip|name|Web|False", matching the four-part shape of IMAP identifiers.
            dr["Identifier"] = item.ipAddress + "|" + username + "|Web|" + item.isImpersonating.ToString();
            dr["Username"] = username;
            dr["Impersonate"] = item.isImpersonating ? GlobalString("@Yes") : GlobalString("@No");
            dr["Type"] = GlobalString("@Web");
            dr["IP"] = item.ipAddress;
            dr["StartDateTicks"] = item.sessionStartDate.Ticks;
            // Start date is short date plus short time, so seconds are dropped; IMAP rows use the
            // full ToString format instead, so the two kinds of row format dates differently.
            dr["StartDate"] = item.sessionStartDate.ToShortDateString() + " " + item.sessionStartDate.ToShortTimeString();
            // The display text comes from TimeSpanMinutesOnly wrapping item.Duration, while
            // DurationTicks keeps the exact span.
            TimeSpanMinutesOnly duration = new TimeSpanMinutesOnly(item.Duration);
            dr["DurationTicks"] = item.Duration.Ticks;
            dr["Duration"] = duration.ToString();
            dTable.Rows.Add(dr);
        }

        /// <summary>
        /// Add new IMAP user data to the table being used to display online users
        /// </summary>
        /// <param name="dTable">Table to be added to</param>
        /// <param name="item">LoggedInUserInfo of the user being added</param>
        private static void AddIMAPRow(DataTable dTable, EvbeDex.ZallaLio.Remoting.LoggedInUserInfo item)
        {
            // Same skip of entries carrying UserData.Empty's email as for web users.
            if (item.emailAddress == UserData.Empty.EmailAddress)
                return;

            DataRow dr = dTable.NewRow();
            // The fourth part is "-" since IMAP logins carry no impersonation flag; the fixed four
            // parts keep Identifier split the same way as for web rows.
            dr["Identifier"] = item.ipAddress + "|" + item.emailAddress + "|IMAP|-";
            dr["Username"] = item.emailAddress;
            dr["Type"] = GlobalString("@IMAP");
            // IMAP rows always show "-" under Impersonate rather than a yes/no value.
            dr["Impersonate"] = "-";
            dr["IP"] = item.ipAddress;
            dr["StartDate"] = item.loginDate.ToString();
            dr["StartDateTicks"] = item.loginDate.Ticks;
            TimeSpanMinutesOnly duration = new TimeSpanMinutesOnly(item.Duration);
            dr["Duration"] = duration.ToString();
            dr["DurationTicks"] = item.Duration.Ticks;
            dTable.Rows.Add(dr);
        }

        /// <summary>
        /// Gets a datatable of current online users to display on the dashboard
        /// </summary>
        /// <param name="e"></param>
        public static DataTable GetOnlineUsers(ReportConsoleEventArgs e)
        {
            // This overload neither clears e.DataTbl nor filters, so calling it twice lists every
            // user twice.
            List<QualeLio.HelperClasses.LoggedInUserInfo> userList = Global.GetOnlineUsers();
            foreach (QualeLio.HelperClasses.LoggedInUserInfo item in userList)
            {
                // Each row is created, filled and added to DataTbl.
                DataRow dr = e.DataTbl.NewRow();
                dr["Username"] = item.emailAddress;
                // Type is the literal "Web" rather than a localized string, and Impersonate is "-"
                // even for impersonating sessions.
                dr["Type"] = "Web";
                dr["Impersonate"] = "-";
                dr["IP"] = item.ipAddress;
                dr["StartDate"] = item.sessionStartDate.ToShortDateString() + " " + item.sessionStartDate.ToShortTimeString();
                TimeSpanMinutesOnly duration = new TimeSpanMinutesOnly(item.Duration);
                dr["Duration"] = duration.ToString();
                e.DataTbl.Rows.Add(dr);
            }

            // IMAP logins are appended after the web rows with the literal type "IMAP" and no
            // Identifier or tick columns filled.
            EvbeDex.ZallaLio.Remoting.LoggedInUserInfo[] imapUsers = RemoteWrapper.GetImapLoggedInUsers(Global.CurrentUser);

            foreach (EvbeDex.ZallaLio.Remoting.LoggedInUserInfo item in imapUsers)
            {
                DataRow dr = e.DataTbl.NewRow();
                dr["Username"] = item.emailAddress;
                dr["Type"] = "IMAP";
                dr["Impersonate"] = "-";
                dr["IP"] = item.ipAddress;
                // As in AddIMAPRow, the IMAP start date uses full ToString while web rows use
                // short date and time.
                dr["StartDate"] = item.loginDate.ToString();
                TimeSpanMinutesOnly duration = new TimeSpanMinutesOnly(item.Duration);
                dr["Duration"] = duration.ToString();
                e.DataTbl.Rows.Add(dr);
            }

            return e.DataTbl;
        }
        #endregion

        #region Sample Queries
        /// <summary>
        /// Gets a datatable of sample data for the development team to use
        /// </summary>
        /// <param name="e"></param>
        public static DataTable GetRandomData(ReportConsoleEventArgs e)
        {
            DateTime today = DateTime.Today;
            Random r = new Random();
            
            // Only an "hour" grouping, in any case, fills data; any other grouping returns
            // e.DataTbl unchanged.
            if (e.GroupBy.ToLowerInvariant() == "hour")
            {
                // One pass per hour of the day, writing into row i for i from 0 to 23.
                for (int i = 0; i < 24; i++)
                {
                    // Seed is (i + 1) times a draw from r; the product wraps in an unchecked
                    // context, and Random accepts a negative seed.
                    Random r1 = new Random((i + 1) * r.Next());
                    Random r2 = new Random((i + 1) * r.Next() + 50);

                    for (int j = 0; j < e.DataTbl.Columns.Count; j++)
                    {
                        // Only columns typed double or int are filled; all other columns of a row
                        // are left as they are.
                        if (e.DataTbl.Columns[j].DataType == typeof(double) || e.DataTbl.Columns[j].DataType == typeof(int))
                        {
                            // Next(0, 2) returns 0 or 1, choosing between values 0–149 and 0–399
                            // since the upper bound is exclusive.
                            if (r1.Next(0, 2) == 1)
                            {
                                try
                                {
                                    // When row i does not exist yet the indexer throws and the
                                    // catch below adds a row instead.
                                    e.DataTbl.Rows[i][j] = r1.Next(0, 150);
                                }
                                catch
                                {
                                    // The new row holds 11 in column j, and later numeric columns
                                    // for the same i then find it; on an empty table the first
                                    // numeric column of each row keeps 11.
                                    DataRow dr = e.DataTbl.NewRow();
                                    dr[j] = 11;
                                    e.DataTbl.Rows.Add(dr);
                                }
                            }
                            else
                            {
                                try
                                {
                                    e.DataTbl.Rows[i][j] = r1.Next(0, 400);
                                }
                                catch
                                {
                                    // Same fallback as above when row i is missing: a new row with
                                    // 11 in column j.
                                    DataRow dr = e.DataTbl.NewRow();
                                    dr[j] = 11;
                                    e.DataTbl.Rows.Add(dr);
                                }
                            }
                        }
                    }
                }
            }
            return e.DataTbl;
        }
        #endregion

        #region Support Functions
        /// <summary>
        /// Gets the specified global string from the resource manager
        /// </summary>
        /// <param name="text">The ID of the string to get</param>
        /// <returns>The global string</returns>
        private static string GlobalString(string text)
        {
            // Keys such as "@Blocked" are passed through unchanged to
            // ResourceManager.GetGlobalResourceString, which supplies the localized label text.
            return EvbeDex.Common.ResourceManager.GetGlobalResourceString(text);
        }
        #endregion
    }
}
