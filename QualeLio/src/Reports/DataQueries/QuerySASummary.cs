using System.Data;
using EvbeDex.ZallaLio.Remoting;

namespace QualeLio.Reports.DataQueries
{
    public class QuerySASummary
    {
        #region Constructor

        public QuerySASummary() {}

        #endregion

        #region Disk Usage

        /// <summary>
        /// Disk space is converted from bytes to megabytes: 5,242,880 bytes becomes 5.0. Existing
        /// rows are cleared first so repeated calls do not pile up.
        /// </summary>
        public static DataTable GetDiskUsage(ReportConsoleEventArgs e)
        {
            //Clear Data Table
            e.DataTbl.Rows.Clear();
            DataRow r;

            DiskSpaceUsage[] dsu = HelperClasses.RemoteWrapper.GetDiskSpaceByDomain(QualeLio.Global.CurrentUser);

            foreach (DiskSpaceUsage usage in dsu)
            {
                r = e.DataTbl.NewRow();
                r["Domain"] = usage.name;
                double res = (double)usage.diskSpace / 1048576.0;
                r["TotalDisk"] = res;

                e.DataTbl.Rows.Add(r);
            }

            return e.DataTbl;
        }

        #endregion

        #region Message Data

        /// <summary>
        /// Each Get method below names the statistics for one report; the order of types must match
        /// the order of the report's data columns after Domain.
        /// </summary>
        public static DataTable GetMessageData(ReportConsoleEventArgs e)
        {
            DomainStatType[] types = { DomainStatType.DetectedMessagesHam, DomainStatType.DetectedMessagesSpam };
            return GetDataTableByDomain(e, types);
        }

        #endregion

        #region Message Traffic

        public static DataTable GetMessageTraffic(ReportConsoleEventArgs e)
        {
            DomainStatType[] types = { DomainStatType.IncomingMessages, DomainStatType.OutgoingMessages, DomainStatType.HamDetectedIncoming, DomainStatType.OutgoingSpam };
            return GetDataTableByDomain(e, types);
        }

        #endregion

        #region Throttled Messages and Connections

        public static DataTable GetThrottledMsgCon(ReportConsoleEventArgs e)
        {
            DomainStatType[] types = { DomainStatType.DomainThrottledMessages, DomainStatType.ConnectionsThrottled, DomainStatType.DomainDialupThrottled };
            return GetDataTableByDomain(e, types);
        }

        #endregion

        #region Throttled Violations

        public static DataTable GetThrottleViolations(ReportConsoleEventArgs e)
        {
            DomainStatType[] types = { DomainStatType.DomainDialupViolation, DomainStatType.DomainMessageDataViolation, DomainStatType.DomainThrottleViolation };
            return GetDataTableByDomain(e, types);
        }

        #endregion

        #region SMTP In Usage

        public static DataTable GetSMTPInUsage(ReportConsoleEventArgs e)
        {
            DomainStatType[] types = { DomainStatType.SMTPSessions, DomainStatType.SMTPIncomingMessages };
            return GetDataTableByDomain(e, types);
        }

        #endregion

        #region SMTP In Errors

        public static DataTable GetSMTPInErrors(ReportConsoleEventArgs e)
        {
            DomainStatType[] types = { DomainStatType.SMTPAuthFails, DomainStatType.SMTPFailures, DomainStatType.SMTPRejected };
            return GetDataTableByDomain(e, types);
        }

        #endregion

        #region SMTP Out Usage

        public static DataTable GetSMTPOutUsage(ReportConsoleEventArgs e)
        {
            DomainStatType[] types = { DomainStatType.SMTPOutSessions, DomainStatType.SMTPOutgoingMessages };
            return GetDataTableByDomain(e, types);
        }

        #endregion

        #region SMTP Out Errors

        public static DataTable GetSMTPOutErrors(ReportConsoleEventArgs e)
        {
            DomainStatType[] types = { DomainStatType.SMTPOutFailures, DomainStatType.SMTPOutLocalFailures };
            return GetDataTableByDomain(e, types);
        }

        #endregion

        #region POP Usage

        public static DataTable GetPOPUsage(ReportConsoleEventArgs e)
        {
            DomainStatType[] types = { DomainStatType.POPSessions, DomainStatType.POPRetrieved };
            return GetDataTableByDomain(e, types);
        }

        #endregion

        #region POP Errors

        public static DataTable GetPOPErrors(ReportConsoleEventArgs e)
        {
            DomainStatType[] types = { DomainStatType.POPAuthFails, DomainStatType.POPAborted, DomainStatType.POPFailed };
            return GetDataTableByDomain(e, types);
        }

        #endregion

        #region IMAP Usage

        public static DataTable GetIMAPUsage(ReportConsoleEventArgs e)
        {
            DomainStatType[] types = { DomainStatType.ImapSessions, DomainStatType.IMAPRetrieved };
            return GetDataTableByDomain(e, types);
        }

        #endregion

        #region IMAP Errors

        public static DataTable GetIMAPErrors(ReportConsoleEventArgs e)
        {
            DomainStatType[] types = { DomainStatType.IMAPSessionsTimeouts, DomainStatType.IMAPAuthFails, DomainStatType.IMAPFailed };
            return GetDataTableByDomain(e, types);
        }

        #endregion

        #region Incoming Spam Detection Methods

        public static DataTable GetIncSpam(ReportConsoleEventArgs e)
        {
            DomainStatType[] types = { DomainStatType.IncomingSpamURIBL, DomainStatType.IncomingSpamIPBL, DomainStatType.IncomingSpamDNSBL, DomainStatType.HamDetectedIncoming };
            return GetDataTableByDomain(e, types);
        }

        #endregion

        #region Outgoing Spam

        public static DataTable GetOutSpam(ReportConsoleEventArgs e)
        {
            DomainStatType[] types = { DomainStatType.OutgoingSpam };
            return GetDataTableByDomain(e, types);
        }

        #endregion

        #region Grey Listing

        public static DataTable GetGreyListing(ReportConsoleEventArgs e)
        {
            DomainStatType[] types = { DomainStatType.GreyListingSuccessful, DomainStatType.GreyListingFail, DomainStatType.HamDetectedGreyListing };
            return GetDataTableByDomain(e, types);
        }

        #endregion

        #region Viruses

        public static DataTable GetVirusesCount(ReportConsoleEventArgs e)
        {
            DomainStatType[] types = { DomainStatType.VirusesDetected };
            return GetDataTableByDomain(e, types);
        }

        #endregion

        #region Private Methods

        /*
         Each stat is returned in its own array
         so the types[0].results[r] would be the total
         equal to the total for the first time it's grouped by.
         If grouped by Hour the first set of stats would be for
         the 1st hour.  Second 2nd hour ... etc.  If there are no
         results for the given period then zeros are returned
         which is why there is a check for no results.  It assumes
         if there are no results then there will be an amount of
         results equal to the size of the grouping (i.e. # of days
         or hours) and fills in zeros for the results.
         
         The 1st item (column) in the array is always the domain name.
         */
        protected static DomainStatResult[] GetStatisticsByDomain(ReportConsoleEventArgs e, DomainStatType[] types)
        {
            // The date range comes straight from the report console arguments.
            DomainStatRequest s = new DomainStatRequest();
            s.startDate = e.DTStart;
            s.endDate = e.DTStop;
            s.types = types;

            return HelperClasses.RemoteWrapper.GetStatsByDomain(Global.CurrentUser, s);
        }

        /// <summary>
        /// Column 0 is always Domain and columns 1 onward take one total per requested type. Existing
        /// rows are cleared first so repeated calls do not pile up.
        /// </summary>
        protected static DataTable GetDataTableByDomain(ReportConsoleEventArgs e, DomainStatType[] types)
        {
            //Clear Data Table
            e.DataTbl.Rows.Clear();
            DomainStatResult[] statResults = GetStatisticsByDomain(e, types);

            int totalColumnCount = e.DataTbl.Columns.Count;
            for (int i = 0; i < statResults.Length; i++)
            {
                DataRow r = e.DataTbl.NewRow();
                r["Domain"] = statResults[i].domainName;

                //Assumption: Results must match types.  Since this is a one to one row
                //   business object, the sizes of the arrays will always match.
                //   With HourStatResultCollection the size will coincide with the hours
                //   included in the date range.
                if (statResults[i].results.Length != 0)
                {
                    // Values are written only when the count of results equals the number of data
                    // columns; on a mismatch the row is added with those columns left empty.
                    for (int x = 0; x < statResults[i].results.Length && (totalColumnCount - 1) == statResults[i].results.Length; x++)
                        r[x + 1] = statResults[i].results[x].total;
                }
                else
                {
                    // A domain with no results still gets a row, with every data column set to
                    // zero.
                    for (int x = 0; x < totalColumnCount - 1; x++)
                        r[x + 1] = 0;
                }

                e.DataTbl.Rows.Add(r);
            }

            return e.DataTbl;
        }

        #endregion

    }
}
