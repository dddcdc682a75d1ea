using System;
using System.Web;
using System.Web.UI;
using EvbeDex.ReportEngine;

namespace EvbeDex.ReportEngine {
    /// <summary>
    /// this helps generate the report back and forth between the controller
    /// and the render class, to generate the report.  This passes all
    /// relative chart and database information on to the render.
    /// </summary>
    public class ReportQueryEventArgs : EventArgs
    {
        #region Private Members

        private Report dataReport;

        #endregion Private Members

        #region Constructors

        public ReportQueryEventArgs(Report rpt)
        {
            dataReport = rpt;
        }

        #endregion Constructors

        #region Public Properties

        /// <summary>
        /// the data report relative to the report to be generated
        /// </summary>
        public Report DataReport
        {
            get { return dataReport; }
            set { dataReport = value; }
        }

        #endregion Public Properties
    }
}
