namespace QualeLio.Reports.DataQueries
{
    using System;
    using System.Data;
    using EvbeDex.ReportEngine;
    using EvbeDex.ZallaLio.Remoting;
    using QualeLio.HelperClasses;

    /// <summary>
    /// Static report queries that fill the report's DataTable with one row per user. The order in
    /// each types array must match the table's stat column order.
    /// </summary>
    public class QueryDASummary
    {
        /// <summary>
        /// Get totals of the disk usage by user
        /// </summary>
        /// <param name="e">Report event object</param>
        /// <returns>DataTable of data</returns>
        public static DataTable GetDiskUsage(ReportConsoleEventArgs e)
        {
            // Rows are cleared first so that a reused table holds only this query's users.
            e.DataTbl.Rows.Clear();

            DataRow dr;

            DiskSpaceUsage[] results = RemoteWrapper.GetDiskSpaceByUser(Global.CurrentUser, e.ImpDomainName);

            foreach (DiskSpaceUsage dsu in results)
            {
                dr = e.DataTbl.NewRow();
                dr["User"] = dsu.name;
                // diskSpace is turned into megabytes. For example, 5242880 becomes 5.0.
                double tmp = dsu.diskSpace / (1024.0 * 1024.0);
                dr["TotalDisk"] = tmp;

                e.DataTbl.Rows.Add(dr);
            }

            return e.DataTbl;
        }

        /// <summary>
        /// Get totals of the message data by user.
        /// </summary>
        /// <param name="e">Report event object</param>
        /// <returns>DataTable of data</returns>
        public static DataTable GetMessageData(ReportConsoleEventArgs e)
        {
            UserStatType[] arrTypes = { UserStatType.MessagesDataIn, UserStatType.MessagesDataOut };

            return GetDataTableByUser(e, arrTypes);
        }

        /// <summary>
        /// Gets th edata for messages traffic by user
        /// </summary>
        /// <param name="e">Report event object</param>
        /// <returns>DataTable of data</returns>
        public static DataTable GetMessageTraffic(ReportConsoleEventArgs e)
        {
            UserStatType[] arrTypes = {
                                          UserStatType.MessagesIn, UserStatType.MessagesOut, UserStatType.SpamsIn
                                          , UserStatType.SpamsOut
                                      };

            return GetDataTableByUser(e, arrTypes);
        }

        /// <summary>
        /// Gets the data for throttled messages and connection by user
        /// </summary>
        /// <param name="e">Report event object</param>
        /// <returns>DataTable of data</returns>
        public static DataTable GetThrottledMsgCon(ReportConsoleEventArgs e)
        {
            UserStatType[] arrTypes = { 
                UserStatType.ThrottledConnectionsIn, UserStatType.ThrottledMessagesIn, 
                UserStatType.ThrottledMessagesOut };

            return GetDataTableByUser(e, arrTypes);
        }

        /// <summary>
        /// Gets the data for the Throttle Violations data by the user
        /// </summary>
        /// <param name="e">Report event object</param>
        /// <returns>DataTable of data</returns>
        public static DataTable GetThrottleViolations(ReportConsoleEventArgs e)
        {
            UserStatType[] arrTypes = { 
                UserStatType.ThrottledViolationsConnectionsIn, UserStatType.ThrottledViolationsMessagesIn, 
                UserStatType.ThrottledViolationsMessagesOut};

            return GetDataTableByUser(e, arrTypes);
        }

        /// <summary>
        /// Gets the data for the SMTP traffic by the user
        /// </summary>
        /// <param name="e">Report event object</param>
        /// <returns>DataTable of data</returns>
        public static DataTable GetSMTPInUsage(ReportConsoleEventArgs e)
        {
            UserStatType[] arrTypes = { UserStatType.SMTPSessionsIn, UserStatType.SMTPSessionTime };

            return GetDataTableByUser(e, arrTypes);
        }

        /// <summary>
        /// Gets the data for the SMTP errors by the user
        /// </summary>
        /// <param name="e">Report event object</param>
        /// <returns>DataTable of data</returns>
        public static DataTable GetSMTPInErrors(ReportConsoleEventArgs e)
        {
            UserStatType[] arrTypes = {
                                          UserStatType.SMTPFailedLoginsIn, UserStatType.SMTPSessionGlacialIn
                                          , UserStatType.SMTPSessionErrorsIn
                                      };

            return GetDataTableByUser(e, arrTypes);
        }

        /// <summary>
        /// Gets the data for the SMTP traffic by the user
        /// </summary>
        /// <param name="e">Report event object</param>
        /// <returns>DataTable of data</returns>
        public static DataTable GetSMTPOutUsage(ReportConsoleEventArgs e)
        {
            UserStatType[] arrTypes = { UserStatType.SMTPSessionsOut, UserStatType.SMTPSessionTimeOut };

            return GetDataTableByUser(e, arrTypes);
        }

        /// <summary>
        /// Gets the data for the SMTP errors by the user
        /// </summary>
        /// <param name="e">Report event object</param>
        /// <returns>DataTable of data</returns>
        public static DataTable GetSMTPOutErrors(ReportConsoleEventArgs e)
        {
            UserStatType[] arrTypes = { UserStatType.SMTPSessionGlacialOut, UserStatType.SMTPSessionErrorsOut };

            return GetDataTableByUser(e, arrTypes);
        }

        /// <summary>
        /// Gets the data for the POP server traffic by the user
        /// </summary>
        /// <param name="e">Report event object</param>
        /// <returns>DataTable of data</returns>
        public static DataTable GetPOPUsage(ReportConsoleEventArgs e)
        {
            UserStatType[] arrTypes = { UserStatType.POPSessions, UserStatType.POPSessionTime };

            return GetDataTableByUser(e, arrTypes);
        }

        /// <summary>
        /// Gets the data for the POP errors by the user
        /// </summary>
        /// <param name="e">Report event object</param>
        /// <returns>DataTable of data</returns>
        public static DataTable GetPOPErrors(ReportConsoleEventArgs e)
        {
            UserStatType[] arrTypes = { UserStatType.POPFailedLogins, UserStatType.POPSessionGlacial, UserStatType.POPSessionErrors };

            return GetDataTableByUser(e, arrTypes);
        }

        /// <summary>
        /// Gets the data for the IMAP traffic by the user
        /// </summary>
        /// <param name="e">Report event object</param>
        /// <returns>DataTable of data</returns>
        public static DataTable GetIMAPUsage(ReportConsoleEventArgs e)
        {
            UserStatType[] arrTypes = { UserStatType.IMAPSessions, UserStatType.IMAPSessionTime };

            return GetDataTableByUser(e, arrTypes);
        }

        /// <summary>
        /// Gets the data for the IMAP errors by the user
        /// </summary>
        /// <param name="e">Report event object</param>
        /// <returns>DataTable of data</returns>
        public static DataTable GetIMAPErrors(ReportConsoleEventArgs e)
        {
            UserStatType[] arrTypes = { UserStatType.IMAPFailedLogins, UserStatType.IMAPSessionsGlacial, UserStatType.IMAPSessionsErrors };

            return GetDataTableByUser(e, arrTypes);
        }

        /// <summary>
        /// Gets the data for the Trusted Senders by the user
        /// </summary>
        /// <param name="e">Report event object</param>
        /// <returns>DataTable of data</returns>
        public static DataTable GetTrustedSenders(ReportConsoleEventArgs e)
        {
            UserStatType[] arrTypes = { UserStatType.WhitelistSenders };

            return GetDataTableByUser(e, arrTypes);
        }

        /// <summary>
        /// Gets the data for Incoming/Inbound spam by the user
        /// </summary>
        /// <param name="e">Report event object</param>
        /// <returns>DataTable of data</returns>
        public static DataTable GetIncSpam(ReportConsoleEventArgs e)
        {
            UserStatType[] arrTypes = { UserStatType.RfcSpambotsDetected, UserStatType.RfcSpambotsTarpitTime, UserStatType.SpamsDetected, UserStatType.SpamsIn };

            return GetDataTableByUser(e, arrTypes);
        }

        /// <summary>
        /// Gets the data for outgoing spam by the user
        /// </summary>
        /// <param name="e">Report event object</param>
        /// <returns>DataTable of data</returns>
        public static DataTable GetOutSpam(ReportConsoleEventArgs e)
        {
            UserStatType[] arrTypes = { UserStatType.SpamsOut };

            return GetDataTableByUser(e, arrTypes);
        }

        /// <summary>
        /// Gets the datat for greylisting by the user
        /// </summary>
        /// <param name="e">Report event object</param>
        /// <returns>DataTable of data</returns>
        public static DataTable GetGreyList(ReportConsoleEventArgs e)
        {
            UserStatType[] arrTypes = { UserStatType.GreylistTempReject, UserStatType.GreylistExpired, UserStatType.GreylistDefer };

            return GetDataTableByUser(e, arrTypes);
        }

        /// <summary>
        /// Gets the data for Virus by the user
        /// </summary>
        /// <param name="e">Report event object</param>
        /// <returns>DataTable of data</returns>
        public static DataTable GetVirusesCount(ReportConsoleEventArgs e)
        {
            UserStatType[] arrTypes = { UserStatType.VirusesDetected};

            return GetDataTableByUser(e, arrTypes);
        }

        #region Helper methods
        /// <summary>
        /// Gets the results of the query.
        /// </summary>
        /// <param name="e">Report event arguments.</param>
        /// <param name="types">Stat types</param>
        /// <returns>User Stat results.</returns>
        private static UserStatResult[] GetStatisticsByUser(ReportConsoleEventArgs e, UserStatType[] types)
        {
            UserStatRequest request = new UserStatRequest();
            request.startDate = e.DTStart;
            request.endDate = e.DTStop;
            request.types = types;
            
            // A blank domain name falls back to the current user's domain and is written back into
            // e, so later queries on the same args use it too. A null ImpDomainName throws here.
            if (e.ImpDomainName.Trim() == "") e.ImpDomainName = Global.CurrentUser.domain;

            return RemoteWrapper.GetStatsByUser(Global.CurrentUser, e.ImpDomainName, request);
        }

        /// <summary>
        /// Applies the SmarterMail results to the DataTable supported by the report.
        /// </summary>
        /// <param name="e">Report event arguments.</param>
        /// <param name="types">Stat types</param>
        /// <returns>Populated DataTable.</returns>
        private static DataTable GetDataTableByUser(ReportConsoleEventArgs e, UserStatType[] types)
        {
            // get the stats
            UserStatResult[] results = GetStatisticsByUser(e, types);


            // apply the data to the data source 
            int colCount = e.DataTbl.Columns.Count;
            for (int cc = 0; cc < results.Length; cc++)
            {

                // The leading columns are "User" alone or "User" and "AcctType". With 5 columns
                // and AcctType present, stats go to columns 2..4 and lastcol is 3, so three
                // results are expected.
                int idx = 0;
                int lastcol = 0;
                if (e.DataTbl.Columns.Contains("AcctType"))
                {
                    idx = 2;
                    lastcol = colCount - 2;
                }
                else
                {
                    idx = 1;
                    lastcol = colCount - 1;
                }
                DataRow dr = e.DataTbl.NewRow();
                dr["User"] = results[cc].userName;
                if (e.DataTbl.Columns.Contains("AcctType"))
                {
                    // An account type of "unknown", in any case, shows as "-". Any other type is
                    // translated through the "@" + name resource key.
                    dr["AcctType"] = (results[cc].accountType.ToString().ToLowerInvariant() == "unknown" ? "-" : ReportingEngine.Translate("@" + results[cc].accountType.ToString()));
                }

                if (results[cc].results.Length != 0)
                {
                    // Stats are copied only when the number of results equals the number of value
                    // columns, otherwise the stat cells stay unset. Cell i takes result (i - idx),
                    // so the stat columns must sit in the same order as the types array, right
                    // after the leading columns.
                    for (int i = idx; (i - idx) < results[cc].results.Length && lastcol == results[cc].results.Length; i++)
                    {
                        dr[i] = results[cc].results[i - idx].total;
                    }
                }
                else
                {
                    // A user with no results gets zeros in the value columns from idx up to
                    // lastcol. With 4 columns and no AcctType that fills columns 1 and 2, and the
                    // last column keeps its default.
                    for (int i = idx; i < lastcol; i++)
                    {
                        dr[i] = 0;
                    }
                }

                e.DataTbl.Rows.Add(dr);
            }
            return e.DataTbl;
        }
        #endregion
    }
}
