using System;

namespace EvbeDex.ReportEngine.Definition
{
    /// <summary>
    /// A table of a report: the columns it shows (Data), how many rows and its footer.
    /// </summary>
    public class ReportTableConfig : ReportItemConfig
    {
        #region Private Members

        private DataItem data;
        private string defaultRows;
        private ReportTableFooter footer;

        #endregion Private Members

        #region Constructors

        public ReportTableConfig()
        {
            data = new DataItem();
            defaultRows = "";
            footer = null;
        }

        #endregion Constructors

        #region Properties

        public DataItem Data
        {
            get { return data; }
            set { data = value; }
        }

        /// <summary>
        /// The number of rows shown; empty or not a positive number shows every row.
        /// </summary>
        public string DefaultRows
        {
            get { return defaultRows; }
            set { defaultRows = value; }
        }

        /// <summary>
        /// Null when the table has no footer.
        /// </summary>
        public ReportTableFooter Footer
        {
            get { return footer; }
            set { footer = value; }
        }

        #endregion Properties
    }
}
