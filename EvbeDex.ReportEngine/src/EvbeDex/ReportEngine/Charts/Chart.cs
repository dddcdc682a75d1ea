using System;
using System.Collections.Generic;
using System.Drawing;
using System.Web.UI.WebControls;
using Nevron.Chart;
using Nevron.Chart.WebForm;

namespace EvbeDex.ReportEngine.Charts
{
    /// <summary>
    /// A chart of a report drawn on a Nevron chart control. Location and size of the chart inside
    /// the image (LocX, LocY, Width, Height) are percentages of the image; ImageSize is the image
    /// in pixels.
    /// </summary>
    public abstract class Chart
    {
        #region Private Members

        private bool isChart3D;
        private string chartTitle;
        private List<ChartSeries> chartNSeries;
        private NChart chartN;
        private bool isLegendSeries;
        private string chartLabelFormat;
        private double width;
        private double height;
        private double locX;
        private double locY;
        private Size imageSize;

        #endregion Private Members

        #region Constructors

        protected Chart()
        {
            isChart3D = false;
            chartTitle = "";
            chartNSeries = new List<ChartSeries>();
            isLegendSeries = true;
            chartLabelFormat = "<value>";
            width = 80;
            height = 75;
            locX = 10;
            locY = 15;
            imageSize = new Size(450, 250);
        }

        protected Chart(bool isChart3D, string chartTitle, ChartSeries chartSeries)
            : this()
        {
            this.isChart3D = isChart3D;
            this.chartTitle = chartTitle;
            chartNSeries.Add(chartSeries);
        }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// Draws the series on the control and returns it.
        /// </summary>
        public abstract NChartControl RenderChart(NChartControl ncc);

        #endregion Public Methods

        #region Protected Methods

        /// <summary>
        /// Sizes the control to ImageSize on a white background.
        /// </summary>
        protected NChartControl GenerateChartBasics(NChartControl ncc)
        {
            ncc.Width = new Unit(imageSize.Width, UnitType.Pixel);
            ncc.Height = new Unit(imageSize.Height, UnitType.Pixel);
            ncc.BackColor = Color.White;
            return ncc;
        }

        #endregion Protected Methods

        #region Properties

        public bool IsChart3D
        {
            get { return isChart3D; }
            set { isChart3D = value; }
        }

        public string ChartTitle
        {
            get { return chartTitle; }
            set { chartTitle = value; }
        }

        public List<ChartSeries> ChartNSeries
        {
            get { return chartNSeries; }
        }

        public NChart ChartN
        {
            get { return chartN; }
            set { chartN = value; }
        }

        public bool IsLegendSeries
        {
            get { return isLegendSeries; }
            set { isLegendSeries = value; }
        }

        public string ChartLabelFormat
        {
            get { return chartLabelFormat; }
            set { chartLabelFormat = value; }
        }

        public double Width
        {
            get { return width; }
            set { width = value; }
        }

        public double Height
        {
            get { return height; }
            set { height = value; }
        }

        public double LocX
        {
            get { return locX; }
            set { locX = value; }
        }

        public double LocY
        {
            get { return locY; }
            set { locY = value; }
        }

        public Size ImageSize
        {
            get { return imageSize; }
            set { imageSize = value; }
        }

        #endregion Properties
    }
}
