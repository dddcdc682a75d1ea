/*
 * Event arguments that carry a report's grouping key, domain name, user email, start and stop
 * times, and its result table. All values are readable and writable through properties.
 */
using System;
using System.Data;

namespace QualeLio.Reports
{
    public class ReportConsoleEventArgs : System.EventArgs
	{
        private string groupBy;
        private string impDomainName;
        private string impUserEmail;
        private DateTime dtStart;
        private DateTime dtStop;
		private System.Data.DataTable rptData;

        /// <summary>
        /// Defaults are empty strings, DateTime.MinValue for both times (new DateTime()) and an
        /// empty table, so no property starts out null.
        /// </summary>
        public ReportConsoleEventArgs()
        {
            groupBy = "";
            impDomainName = "";
            impUserEmail = "";
            dtStart = new DateTime();
            dtStop = new DateTime();
            rptData = new DataTable();
        }

        /// <summary>
        /// This overload creates its own empty table.
        /// </summary>
        public ReportConsoleEventArgs(string groupBy, string impDomainName, string impUserEmail, DateTime dtStart, DateTime dtStop)
        {
            this.groupBy = groupBy;
            this.impDomainName = impDomainName;
            this.impUserEmail = impUserEmail;
            this.dtStart = dtStart;
            this.dtStop = dtStop;
            rptData = new DataTable();
        }

        /// <summary>
        /// The table is stored by reference, so later changes the caller makes to it show through
        /// DataTbl. A null argument is stored as null.
        /// </summary>
        public ReportConsoleEventArgs(string groupBy, string impDomainName, string impUserEmail, DateTime dtStart, DateTime dtStop, DataTable rptData)
        {
            this.groupBy = groupBy;
            this.impDomainName = impDomainName;
            this.impUserEmail = impUserEmail;
            this.dtStart = dtStart;
            this.dtStop = dtStop;
            this.rptData = rptData;
        }

        public string GroupBy
        {
            get { return groupBy; }
            set { groupBy = value; }
        }
        public string ImpUserEmail
        {
            get { return impUserEmail; }
            set { impUserEmail = value; }
        }
        public string ImpDomainName
        {
            get { return impDomainName; }
            set { impDomainName = value; }
        }
        public DateTime DTStart
        {
            get { return dtStart; }
            set { dtStart = value; }
        }
        public DateTime DTStop
        {
            get { return dtStop; }
            set { dtStop = value; }
        }
        public DataTable DataTbl
        {
            get { return rptData; }
            set { rptData = value; }
        }
    }
}
