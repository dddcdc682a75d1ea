using System;
using System.Data;

namespace EvbeDex.ZallaLio.Remoting.EmailReports
{
    /// <summary>
    /// Event arguments for email reports.
    /// </summary>
    public class ReportConsoleEventArgs : EventArgs
    {
        /// <summary>
        /// Carries the report's options and the DataTable that the query classes fill and hand
        /// back.
        /// </summary>
        private string groupBy;
        private DateTime dtStart;
        private DateTime dtStop;
        private string userAddress;
        private DataTable rptData;

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportConsoleEventArgs"/> class.
        /// </summary>
        public ReportConsoleEventArgs()
        {
            this.groupBy = "";
            this.userAddress = "";
            // If the parameterless constructor is used, both dates stay at DateTime.MinValue until
            // they are set.
            this.dtStart = new DateTime();
            this.dtStop = new DateTime();
            this.rptData = new DataTable();
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="ReportConsoleEventArgs"/> class.
        /// </summary>
        /// <param name="groupBy">The grouping for the report data.</param>
        /// <param name="userAddress">The user to obtain statistics on</param>
        /// <param name="dtStart">The starting date and time of the reporting range</param>
        /// <param name="dtStop">The ending dat and time of the reporting range</param>
        public ReportConsoleEventArgs(string groupBy, string userAddress, DateTime dtStart, DateTime dtStop)
        {
            this.groupBy = groupBy;
            this.userAddress = userAddress;
            this.dtStart = dtStart;
            this.dtStop = dtStop;
            // A new empty table has no columns; the caller must add the "Domain" and statistic
            // columns before a query fills it.
            this.rptData = new DataTable();
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="ReportConsoleEventArgs"/> class.
        /// </summary>
        /// <param name="groupBy">The grouping for the report data.</param>
        /// <param name="userAddress">The user email address to be reported upon.</param>
        /// <param name="dtStart">The starting date and time of the reporting range</param>
        /// <param name="dtStop">The ending dat and time of the reporting range</param>
        /// <param name="rptData">The report data to be displayed</param>
        public ReportConsoleEventArgs(string groupBy, string userAddress, DateTime dtStart, DateTime dtStop, DataTable rptData)
        {
            this.groupBy = groupBy;
            this.userAddress = userAddress;
            this.dtStart = dtStart;
            this.dtStop = dtStop;
            // The given table is kept, not copied, so queries write straight into the caller's
            // table.
            this.rptData = rptData;
        }

        /// <summary>
        /// Gets or sets the group by variable by which to run the report.
        /// </summary>
        /// <value>The group by.</value>
        public string GroupBy
        {
            get { return this.groupBy; }
            set { this.groupBy = value; }
        }

        /// <summary>
        /// Gets or sets the email address of the user to run the statistics report on.
        /// </summary>
        /// <value>The user address.</value>
        public string UserAddress
        {
            get { return this.userAddress; }
            set { this.userAddress = value; }
        }

        /// <summary>
        /// Gets or sets the <see cref="T:System.DateTime"/> indicating the starting date 
        /// and time of the report range.
        /// </summary>
        /// <value>The starting date and time of the report.</value>
        public DateTime DTStart
        {
            get { return this.dtStart; }
            set { this.dtStart = value; }
        }

        /// <summary>
        /// Gets or sets the <see cref="T:System.DateTime"/> indicating the ending date 
        /// and time of the report range.
        /// </summary>
        /// <value>The stopping date and time of the report.</value>
        public DateTime DTStop
        {
            get { return this.dtStop; }
            set { this.dtStop = value; }
        }
        /// <summary>
        /// Gets or sets the data table for the report to be stored in
        /// in the <see cref="ReportConsoleEventArgs.DataTbl"/> class.
        /// </summary>
        /// <value>The data table.</value>
        public DataTable DataTbl
        {
            get { return this.rptData; }
            // Query methods return this same table after filling it, so replacing it between calls
            // changes where results go.
            set { this.rptData = value; }
        }
    }
}
