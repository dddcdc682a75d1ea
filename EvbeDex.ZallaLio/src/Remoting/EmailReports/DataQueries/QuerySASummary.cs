/*
 * Fills a report's DataTable with per-domain figures fetched from the remote mail object.
 * GetDiskUsage builds its rows from disk usage. Each other public method only picks a list of
 * DomainStatType values and hands it to GetDataTableByDomain. That method asks
 * GetStatisticsByDomain for totals over the report's time range and writes one row per domain. The
 * table in the event args is both filled and returned, and its columns must already exist, with
 * "Domain" first.
 */
using System;
using System.Data;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.ZallaLio.Remoting.EmailReports;
using EvbeDex.ZallaLio.MailStore;

namespace EvbeDex.ZallaLio.Remoting.EmailReports.DataQueries
{
    public class QuerySASummary
    {
        /// <summary>
        /// Clears existing rows first and expects "Domain" and "TotalDisk" columns to be present.
        /// </summary>
        public static DataTable GetDiskUsage(ReportConsoleEventArgs e)
        {
            e.DataTbl.Rows.Clear();
            DataRow row;

            DiskSpaceUsage[] diskUsage = RemoteWrapper.remMail.DiskUsageByDomain(RemoteWrapper.passStr);

            foreach (DiskSpaceUsage usage in diskUsage)
            {
                row = e.DataTbl.NewRow();

                row["Domain"] = usage.name;
                // Converts bytes to megabytes by dividing by 1024 × 1024, so 5,242,880 bytes shows
                // as 5.0.
                double totalDisk = (double)usage.diskSpace / 1048576.0;
                row["TotalDisk"] = totalDisk;
                e.DataTbl.Rows.Add(row);
            }

            return e.DataTbl;
        }

        public static DataTable GetMessageData(ReportConsoleEventArgs e)
        {
            // Each Get method sends its type list as is. GetDataTableByDomain writes the returned
            // totals to column 1 onward in the order the results arrive, so the table's value
            // columns must line up with that order.
            return GetDataTableByDomain(e, new DomainStatType[] { DomainStatType.Messages, DomainStatType.Connections });
        }

        public static DataTable GetMessageTraffic(ReportConsoleEventArgs e)
        {
            return GetDataTableByDomain(e, new DomainStatType[] { DomainStatType.Deliveries, DomainStatType.SpoofCatch, DomainStatType.BlockedRecipientBounce, DomainStatType.OutboundRecipientSpamReject });
        }

        public static DataTable GetThrottledMsgCon(ReportConsoleEventArgs e)
        {
            return GetDataTableByDomain(e, new DomainStatType[] { DomainStatType.OverThrottleAttempt, DomainStatType.MaximumMsgsThrottleExceeded, DomainStatType.MaximumConThrottleExceeded });
        }

        public static DataTable GetThrottleViolations(ReportConsoleEventArgs e)
        {
            return GetDataTableByDomain(e, new DomainStatType[] { DomainStatType.OverPerRecipientMsgThrottleBounce, DomainStatType.OverMsgThrottleBounce, DomainStatType.OverConThrottleBounce });
        }

        public static DataTable GetSMTPInUsage(ReportConsoleEventArgs e)
        {
            return GetDataTableByDomain(e, new DomainStatType[] { DomainStatType.ActiveSmtpInThreads, DomainStatType.HistoricSmtpInThreads });
        }

        public static DataTable GetSMTPInErrors(ReportConsoleEventArgs e)
        {
            return GetDataTableByDomain(e, new DomainStatType[] { DomainStatType.UserAuthSMTPInErrors, DomainStatType.MessageSMTPInErrors, DomainStatType.MessageSMTPInMsgErrors });
        }

        public static DataTable GetSMTPOutUsage(ReportConsoleEventArgs e)
        {
            return GetDataTableByDomain(e, new DomainStatType[] { DomainStatType.ActiveSmtpOutThreads, DomainStatType.HistoricSmtpOutThreads });
        }

        public static DataTable GetSMTPOutErrors(ReportConsoleEventArgs e)
        {
            return GetDataTableByDomain(e, new DomainStatType[] { DomainStatType.MessageSMTPOutErrors, DomainStatType.MessageSMTPOutMsgErrors });
        }

        public static DataTable GetPOPUsage(ReportConsoleEventArgs e)
        {
            return GetDataTableByDomain(e, new DomainStatType[] { DomainStatType.UserPopThreads, DomainStatType.HistoricPopThreads });
        }

        public static DataTable GetPOPErrors(ReportConsoleEventArgs e)
        {
            return GetDataTableByDomain(e, new DomainStatType[] { DomainStatType.UserAuthPOPErrors, DomainStatType.UserMailInPOPErrors, DomainStatType.UserMailOutPOPErrors });
        }

        public static DataTable GetIMAPUsage(ReportConsoleEventArgs e)
        {
            return GetDataTableByDomain(e, new DomainStatType[] { DomainStatType.UserImapThreads, DomainStatType.HistoricImapThreads });
        }

        public static DataTable GetIMAPErrors(ReportConsoleEventArgs e)
        {
            return GetDataTableByDomain(e, new DomainStatType[] { DomainStatType.UserAuthIMAPErrors, DomainStatType.UserMailInIMAPErrors, DomainStatType.UserMailOutIMAPErrors });
        }

        public static DataTable GetIncSpam(ReportConsoleEventArgs e)
        {
            return GetDataTableByDomain(e, new DomainStatType[] { DomainStatType.WhiteListDeliver, DomainStatType.BlackListDeny, DomainStatType.ActivityMonitorDelete, DomainStatType.BlockedRecipientBounce });
        }

        public static DataTable GetOutSpam(ReportConsoleEventArgs e)
        {
            return GetDataTableByDomain(e, new DomainStatType[] { DomainStatType.OutboundRecipientSpamReject });
        }

        public static DataTable GetGreyListing(ReportConsoleEventArgs e)
        {
            return GetDataTableByDomain(e, new DomainStatType[] { DomainStatType.GreyListAttempt, DomainStatType.GreyListSuccess, DomainStatType.GreyListRetryOver });
        }

        public static DataTable GetVirusesCount(ReportConsoleEventArgs e)
        {
            return GetDataTableByDomain(e, new DomainStatType[] { DomainStatType.VirusCheckReject });
        }

        /// <summary>
        /// Converts the report's start and stop from the current time zone to UTC before sending,
        /// and always sends time zone index 0.
        /// </summary>
        protected static DomainStatResult[] GetStatisticsByDomain(ReportConsoleEventArgs e, DomainStatType[] types)
        {

	        EvbeDex.Common.TimeZone.TimeZoneInfo currTZ = EvbeDex.Common.TimeZone.TimeZoneImporter.GetCurrentTimeZone();

            DomainStatRequest request = new DomainStatRequest();
            request.startDate = currTZ.ConvertToUtc(e.DTStart);
            request.endDate = currTZ.ConvertToUtc(e.DTStop);
            request.types = types;
            request.timeZoneIndex = 0;

            return RemoteWrapper.remMail.GetStatsByDomain(RemoteWrapper.passStr, request);
        }

        /// <summary>
        /// Unlike GetDiskUsage, this appends rows without clearing the table first. Column 0 gets
        /// the domain name and column 1 onward gets the totals.
        /// </summary>
        protected static DataTable GetDataTableByDomain(ReportConsoleEventArgs e, DomainStatType[] types)
        {
            DomainStatResult[] stats = GetStatisticsByDomain(e, types);

            int cols = e.DataTbl.Columns.Count;

            for (int i = 0; i < stats.Length; i++)
            {
                DataRow row = e.DataTbl.NewRow();
                row["Domain"] = stats[i].domainName;

                if (stats[i].results.Length != 0)
                {
                    // Totals are copied only when the result count equals the number of value
                    // columns. For example, with three columns (Domain plus two) and two results,
                    // both cells are filled. With three results none is, and those cells keep
                    // their column defaults.
                    for (int r = 0; r < stats[i].results.Length && (cols - 1) == stats[i].results.Length; r++)
                    {
                        row[r + 1] = stats[i].results[r].total;
                    }
                }
                else
                {
                    // A domain with no results gets zero in every value column instead.
                    for (int r = 0; r < (cols - 1); r++)
                    {
                        row[r + 1] = 0;
                    }
                }
                e.DataTbl.Rows.Add(row);
            }
            return e.DataTbl;
        }
    }
}
