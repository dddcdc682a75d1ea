using System;
using System.Drawing;

namespace EvbeDex.ReportEngine.Charts
{
    /// <summary>
    /// One data point of a chart series: its value, its label and its colour.
    /// </summary>
    public class ChartData
    {
        #region Private Members

        private double dataValue;
        private string dataName;
        private Color dataPointColor;

        #endregion Private Members

        #region Constructors

        public ChartData(double dataValue, string dataName, Color dataPointColor)
        {
            this.dataValue = dataValue;
            this.dataName = dataName;
            this.dataPointColor = dataPointColor;
        }

        public ChartData(double dataValue, string dataName)
            : this(dataValue, dataName, Color.Empty)
        {
        }

        #endregion Constructors

        #region Properties

        public double DataValue
        {
            get { return dataValue; }
            set { dataValue = value; }
        }

        public string DataName
        {
            get { return dataName; }
            set { dataName = value; }
        }

        public Color DataPointColor
        {
            get { return dataPointColor; }
            set { dataPointColor = value; }
        }

        #endregion Properties
    }
}
