using System;

namespace EvbeDex.ReportEngine.Definition
{
    /// <summary>
    /// A chart of a report: its type (Pie, Bar, Line), the label column and the value columns.
    /// </summary>
    public class ReportChartConfig : ReportItemConfig
    {
        #region Private Members

        private string chartType;
        private string labelCol;
        private DataItem yDataItem;

        #endregion Private Members

        #region Constructors

        public ReportChartConfig()
        {
            chartType = "";
            labelCol = "";
            yDataItem = new DataItem();
        }

        #endregion Constructors

        #region Properties

        public string ChartType
        {
            get { return chartType; }
            set { chartType = value; }
        }

        public string LabelCol
        {
            get { return labelCol; }
            set { labelCol = value; }
        }

        public DataItem YDataItem
        {
            get { return yDataItem; }
            set { yDataItem = value; }
        }

        #endregion Properties
    }
}
