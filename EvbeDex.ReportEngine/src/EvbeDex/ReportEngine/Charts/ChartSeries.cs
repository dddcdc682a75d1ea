using System;
using System.Collections.Generic;
using System.Drawing;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace EvbeDex.ReportEngine.Charts
{
    /// <summary>
    /// Summary description for ChartSeries
    /// </summary>
    public class ChartSeries
    {
        #region Private Members

        List<ChartData> chartData;
        string chartSeriesName;
        Color seriesFillColor;

        #endregion Private Members

        #region Constructors

        public ChartSeries()
        {
            chartData = new List<ChartData>();
            chartSeriesName = "";
            seriesFillColor = Color.DarkBlue;
        }

        public ChartSeries(ChartData newData, string chartSeriesName)
        {
            chartData = new List<ChartData>();
            chartData.Add(newData);
            this.chartSeriesName = chartSeriesName;
            // A new Random created per call is seeded from the clock, so series built in quick
            // succession can get the same colour. Next(0,255) never returns 255.
            Random r = new Random();
            seriesFillColor = Color.FromArgb(r.Next(0,255),r.Next(0,255),r.Next(0,255));
        }

        public ChartSeries(ChartData newData, string chartSeriesName, Color seriesFillColor)
        {
            chartData = new List<ChartData>();
            chartData.Add(newData);
            this.chartSeriesName = chartSeriesName;
            this.seriesFillColor = seriesFillColor;
        }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// This method will add a new data point, initializing chartdata as you
        /// go
        /// </summary>
        /// <param name="dataValue">value of data point</param>
        /// <param name="dataName">name of data point</param>
        /// <param name="dataPointColor">the color that the data point should be</param>
        public void AddDataPoint(double dataValue, string dataName, Color dataPointColor)
        {
            chartData.Add(new ChartData(dataValue, dataName, dataPointColor));
        }
        
        /// <summary>
        /// This method will add a new data point, initializing chartdata as you go with no
        /// set color.
        /// </summary>
        /// <param name="dataValue">value of data point</param>
        /// <param name="dataName">name of data point</param>
        public void AddDataPoint(double dataValue, string dataName)
        {
            chartData.Add(new ChartData(dataValue, dataName));   
        }

        /// <summary>
        /// This method will add a new data point, initializing chartdata as you go
        /// </summary>
        /// <param name="dataValue">Instantiated ChartData value will be passed and added to
        /// the chartData collection</param>
        public void AddDataPoint(ChartData newData)
        {
            chartData.Add(newData);
        }

        /// <summary>
        /// Adds data to data point instead of adding a new one
        /// </summary>
        /// <param name="index">Passed index value of collection where point will be added</param>
        /// <param name="dataValue">value of data point being overwitten, used to do the summation for render</param>
        /// <param name="dataName">Name being overridden</param>
        public void AddToDataPoint(int index, double dataValue, string dataName)
        {
            // The name is replaced, while the value is added to the existing one. The index must
            // already exist in chartData.
            chartData[index].DataName = dataName;
            chartData[index].DataValue += dataValue;
        }

        public void sortChartData()
        {
        }

        #endregion Public Methods

        #region Public Properties

        public List<ChartData> ChartNData
        {
            get { return chartData; }
            set { chartData = value; }
        }

        public string ChartSeriesName
        {
            get { return chartSeriesName; }
            set { chartSeriesName = value; }
        }

        public Color SeriesFillColor
        {
            get { return seriesFillColor; }
            set { seriesFillColor = value; }
        }

        #endregion Public Properties
    }
}
