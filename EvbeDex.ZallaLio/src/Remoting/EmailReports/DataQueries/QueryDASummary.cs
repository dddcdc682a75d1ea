/*
 * Builds the data tables for per-user mail summary reports. Each public Get method picks a fixed
 * list of UserStatType values and passes it to GetDataTableByUser. That method asks
 * GetStatisticsByUser for the figures over the report's date range and writes one row per returned
 * user into e.DataTbl. GetDiskUsage instead fills the table from the per-user disk usage call. All
 * remote calls go through RemoteWrapper's static mail object and pass string, and the table
 * carried by e is filled in place and returned, so the caller must define its columns beforehand.
 */
using System;
using System.Data;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ReportEngine;
using EvbeDex.Common;
using EvbeDex.Common.TimeZone;

namespace EvbeDex.ZallaLio.Remoting.EmailReports.DataQueries
{
    public class QueryDASummary
    {
        #region Disk space and message counts

        public static DataTable GetDiskUsage(ReportConsoleEventArgs e)
        {
            // Empties the table first, so only this query's rows are returned; the per-statistic
            // queries below append to whatever rows the table already holds.
            e.DataTbl.Rows.Clear();
            DataRow row;

            string emailAddress = Parser.StripDomain(e.UserAddress);
            // One row is added per entry returned, and an empty array leaves the table with no
            // rows.
            DiskSpaceUsage[] diskSpaceUsages = RemoteWrapper.remMail.DiskUsageByUser(RemoteWrapper.passStr, emailAddress);

            foreach (DiskSpaceUsage diskSpaceUsage in diskSpaceUsages)
            {
                row = e.DataTbl.NewRow();
                row["User"] = diskSpaceUsage.name;
                // Divides by 2^20 as a double, so a diskSpace of 3,145,728 is stored as 3.0 and
                // 1,572,864 as 1.5, with no truncation.
                double totalMb = diskSpaceUsage.diskSpace / (1048576.0);
                row["TotalDisk"] = totalMb;

                e.DataTbl.Rows.Add(row);
            }

            return e.DataTbl;
        }
        public static DataTable GetMessageData(ReportConsoleEventArgs e)
        {
            // The types are requested in this order, and GetDataTableByUser writes the returned
            // values by position, so the table's stat columns must come in the same order as the
            // results.
            UserStatType[] types = new UserStatType[] { UserStatType.MessagesInIMAPStored, UserStatType.MessagesInPOPStored }; 

            return GetDataTableByUser(e, types);
        }
        public static DataTable GetMessageTraffic(ReportConsoleEventArgs e)
        {
            // Four types means the report table needs exactly four stat columns after the leading
            // ones; with any other count every user's stat cells are left unfilled.
            UserStatType[] types = new UserStatType[] { UserStatType.MsgReceivedCountSMTP, UserStatType.MsgSendCountSMTP, UserStatType.SpamReceivedCount, UserStatType.OutboundSpamCount };

            return GetDataTableByUser(e, types);
        }

        #endregion

        #region SMTP IP Throttling
        public static DataTable GetThrottledMsgCon(ReportConsoleEventArgs e)
        {
            UserStatType[] types = new UserStatType[] { UserStatType.OutboundThrottledConnections, UserStatType.OutboundThrottledMessages, UserStatType.OutboundThrottledRecipients };

            return GetDataTableByUser(e, types);
        }
        public static DataTable GetThrottleViolations(ReportConsoleEventArgs e)
        {
            UserStatType[] types = new UserStatType[] { UserStatType.DomainThresholdViolations, UserStatType.IPThresholdViolations, UserStatType.InternetServiceThresholdViolations };

            return GetDataTableByUser(e, types);
        }
        #endregion

        #region SMTP

        public static DataTable GetSMTPInUsage(ReportConsoleEventArgs e)
        {
            UserStatType[] types = new UserStatType[] { UserStatType.SMTPInPerCurrentPeriod, UserStatType.SMTPInPerTotal };

            return GetDataTableByUser(e, types);
        }
        public static DataTable GetSMTPInErrors(ReportConsoleEventArgs e)
        {
            UserStatType[] types = new UserStatType[] { UserStatType.SMTPInErrorsPerCurrentPeriod, UserStatType.SMTPInErrorsPerTotal, UserStatType.SMTPInProblemsPerCurrentPeriod };

            return GetDataTableByUser(e, types);
        }
        public static DataTable GetSMTPOutUsage(ReportConsoleEventArgs e)
        {
            UserStatType[] types = new UserStatType[] { UserStatType.SMTPOutPerCurrentPeriod, UserStatType.SMTPOutPerTotal };

            return GetDataTableByUser(e, types);
        }
        public static DataTable GetSMTPOutErrors(ReportConsoleEventArgs e)
        {
            UserStatType[] types = new UserStatType[] { UserStatType.SMTPOutErrorsPerCurrentPeriod, UserStatType.SMTPOutErrorsPerTotal };

            return GetDataTableByUser(e, types);
        }

        #endregion

        #region POP

        public static DataTable GetPOPUsage(ReportConsoleEventArgs e)
        {
            UserStatType[] types = new UserStatType[] { UserStatType.POPSessionsPerCurrentPeriod, UserStatType.POPSessionsPerTotal };

            return GetDataTableByUser(e, types);
        }
        public static DataTable GetPOPErrors(ReportConsoleEventArgs e)
        {
            UserStatType[] types = new UserStatType[] { UserStatType.POPConnectionErrorsPerCurrentPeriod, UserStatType.POPConnectionErrorsPerTotal, UserStatType.POPProblemsPerCurrentPeriod };

            return GetDataTableByUser(e, types);
        }

        #endregion

        #region IMAP

        public static DataTable GetIMAPUsage(ReportConsoleEventArgs e)
        {
            UserStatType[] types = new UserStatType[] { UserStatType.IMAPSessionsPerCurrentPeriod, UserStatType.IMAPSessionsPerTotal };

            return GetDataTableByUser(e, types);
        }
        public static DataTable GetIMAPErrors(ReportConsoleEventArgs e)
        {
            UserStatType[] types = new UserStatType[] { UserStatType.IMAPConnectionErrorsPerCurrentPeriod, UserStatType.IMAPConnectionErrorsPerTotal, UserStatType.IMAPProblemsPerCurrentPeriod };

            return GetDataTableByUser(e, types);
        }

        #endregion

        #region Spam

        public static DataTable GetTrustedSenders(ReportConsoleEventArgs e)
        {
            UserStatType[] types = new UserStatType[] { UserStatType.SpamAvoidedCount };

            return GetDataTableByUser(e, types);
        }
        public static DataTable GetIncSpam(ReportConsoleEventArgs e)
        {
            UserStatType[] types = new UserStatType[] { UserStatType.SpamSenderAddressAsSender, UserStatType.SpamRecipientAddressAsSender, UserStatType.SpamContentAsSender, UserStatType.SpamReceivedCount };

            return GetDataTableByUser(e, types);
        }
        public static DataTable GetOutSpam(ReportConsoleEventArgs e)
        {
            UserStatType[] types = new UserStatType[] { UserStatType.OutboundSpamCount };

            return GetDataTableByUser(e, types);
        }
        public static DataTable GetGreyList(ReportConsoleEventArgs e)
        {
            UserStatType[] types = new UserStatType[] { UserStatType.GreyListedMessages, UserStatType.GreyListDeliveredMessages, UserStatType.GreyListRetriedMessages };

            return GetDataTableByUser(e, types);
        }

        #endregion
        #region Viruses
        public static DataTable GetVirusesCount(ReportConsoleEventArgs e)
        {
            UserStatType[] types = new UserStatType[] { UserStatType.VirusesDetectedCount };

            return GetDataTableByUser(e, types);
        }
        #endregion

        //Generic
        private static UserStatResult[] GetStatisticsByUser(ReportConsoleEventArgs e, UserStatType[] types)
        {
            // Looks up the user's time zone so that the report's start and stop, given in that
            // zone, can be turned into UTC; the same index travels with the request.
            int timeZoneIndex = DateRangeHelper.GetUsersTimeZoneIndex(e.UserAddress);
            EvbeDex.Common.TimeZone.TimeZoneInfo timeZone = TimeZoneImporter.GetValidTimeZone(timeZoneIndex, true);

            // The UTC values are sent to the statistics collector for later conversion to the user's timezone
            // This way it will be consistent, regardless the day light saving time 
            UserStatRequest request = new UserStatRequest();
            request.startDate = timeZone.ConvertToUtc(e.DTStart);
            request.endDate = timeZone.ConvertToUtc(e.DTStop);
            request.types = types;
            request.timeZoneIndex = timeZoneIndex;

            string emailAddress = Parser.StripDomain(e.UserAddress);
            // Yields one UserStatResult per user, each with a results array that
            // GetDataTableByUser lines up with the stat columns by position.
            return RemoteWrapper.remMail.GetStatsByUser(RemoteWrapper.passStr, emailAddress, request);
        }
        /// <summary>
        /// Appends one new row per user result after any rows already in e.DataTbl. The table must
        /// start with User, optionally followed by AcctType, and then have one column per
        /// statistic, because values are written by column index from there. For example, columns
        /// User, AcctType, A, B, C give a count of 5, a start of 2 and 3 stat columns, so
        /// results[0..2].total go into columns 2, 3 and 4.
        /// </summary>
        private static DataTable GetDataTableByUser(ReportConsoleEventArgs e, UserStatType[] types)
        {
            UserStatResult[] userStatResult = GetStatisticsByUser(e, types);
            int dataTableColumnCount = e.DataTbl.Columns.Count;

            for (int i = 0; i < userStatResult.Length; i++)
            {
                int countOfTypesColumn = 0;
                int countOfStartingColumn = 0;

                // There are two leading columns when AcctType exists and one otherwise; the
                // positional writes below treat these as the table's first columns.
                if (e.DataTbl.Columns.Contains("AcctType"))
                {
                    countOfStartingColumn = 2;
                    countOfTypesColumn = dataTableColumnCount - 2;
                }
                else
                {
                    countOfStartingColumn = 1;
                    countOfTypesColumn = dataTableColumnCount - 1;
                }

                DataRow row = e.DataTbl.NewRow();
                row["User"] = userStatResult[i].userName;

                // An account type whose name reads "unknown" in any letter case is shown as "-";
                // any other is translated from "@" plus its name.
                if (e.DataTbl.Columns.Contains("AcctType"))
                    row["AcctType"] = userStatResult[i].accountType.ToString().ToLowerInvariant() == "unknown" ? "-" : ReportingEngine.Translate("@" + userStatResult[i].accountType.ToString());

                if (userStatResult[i].results.Length != 0)
                {
                    // The second condition gates the whole loop, so values are copied only when
                    // the user has exactly as many results as there are stat columns. If the
                    // counts differ, those cells keep the new row's defaults, which is DBNull
                    // unless the column sets a default value.
                    for (int j = countOfStartingColumn; j - countOfStartingColumn < userStatResult[i].results.Length && countOfTypesColumn == userStatResult[i].results.Length; j++)
                    {
                        row[j] = userStatResult[i].results[j - countOfStartingColumn].total;
                    }
                }
                else
                {
                    // A user with an empty results array gets 0 in every stat column rather than
                    // empty cells.
                    for (int j = countOfStartingColumn; j < countOfStartingColumn + countOfTypesColumn; j++)
                    {
                        row[j] = 0;
                    }
                }

                e.DataTbl.Rows.Add(row);
            }

            return e.DataTbl;
        }
    }//Class
}//Namespace
