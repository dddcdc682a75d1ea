/*
 * Renders a pie chart into a Nevron chart control from the first ChartSeries of the base Chart.
 * RenderChart sets up the control through GenerateChartBasics, replaces any charts with one
 * stretched NPieChart placed by LocX, LocY, Width and Height, and copies the first series' points
 * into an NPieSeries. Colors come from ReportingEngine.ColorWheel by position. IsLegendSeries
 * picks whether values are shown as data point legends or on the legend, and ShowLegend decides
 * whether the control's legends are kept. GeneratePieSeries folds further series into that first
 * series, since it is the only one drawn.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Nevron.Chart;
using Nevron.Chart.WebForm;
using Nevron.GraphicsCore;

namespace EvbeDex.ReportEngine.Charts
{
    public class Pie : Chart
    {
        #region Private Members
        /// <summary>
        /// Created anew by every RenderChart call and kept so that the legend, data points and
        /// detachments are all set on the same series.
        /// </summary>
        private NPieSeries nchartSeries;
        private bool showLegend;
        #endregion Private Members

        #region Constructors
        public Pie()
        {
            // With IsLegendSeries false, RenderChart takes the branch that shows point values on
            // the legend. The label format uses Nevron's label and percent placeholders.
            this.IsLegendSeries = false;
            this.ChartLabelFormat = "<label> <percent>";
            // Width and LocX are percentages of the parent area, so the pie spans 55 percent of
            // the width and starts 8 percent from the left.
            this.Width = 55;
            this.LocX = 8;
            showLegend = false;
        }

        /// <summary>
        /// Uses the same layout defaults as the parameterless constructor. The base constructor
        /// receives the 3D flag, the title and the series whose data is drawn.
        /// </summary>
        public Pie(bool isChart3D, string chartTitle, ChartSeries chartSeries, bool showLegend)
            : base(isChart3D, chartTitle, chartSeries)
        {
            this.IsLegendSeries = false;
            this.ChartLabelFormat = "<label> <percent>";
            this.Width = 55;
            this.LocX = 8;
            this.showLegend = showLegend;
        }
        #endregion Constructors

        public override NChartControl RenderChart(NChartControl ncc)
        {
            ncc = GenerateChartBasics(ncc);

            ChartN = new NPieChart();

            // Clearing first makes the new pie the control's only chart, so index 0 on the next
            // lines is that pie.
            ncc.Charts.Clear();
            ncc.Charts.Add(ChartN);
            ChartN = ncc.Charts[0];
            ChartN.BoundsMode = BoundsMode.Stretch;

            ChartN.Location = new NPointL(new NLength((float)this.LocX, NRelativeUnit.ParentPercentage), new NLength((float)this.LocY, NRelativeUnit.ParentPercentage));

            ChartN.Size = new NSizeL(new NLength((float)this.Width, NRelativeUnit.ParentPercentage), new NLength((float)this.Height, NRelativeUnit.ParentPercentage));
            // Series.Add with SeriesType.Pie yields a pie series, which the cast relies on. The
            // series takes its name from the first ChartSeries only.
            nchartSeries = (NPieSeries)ChartN.Series.Add(Nevron.Chart.SeriesType.Pie);
            nchartSeries.Name = ChartNSeries[0].ChartSeriesName;

            nchartSeries.DataLabelStyle.Format = "";
            nchartSeries.LabelMode = Nevron.Chart.PieLabelMode.Outside;


            nchartSeries.BorderStyle.Color = Color.Black;
            nchartSeries.BorderStyle.Width = new NLength(1);
            nchartSeries.BorderStyle.Pattern = LinePattern.Solid;

            // This later assignment is the label mode the series keeps, replacing the Outside mode
            // set above.
            nchartSeries.LabelMode = Nevron.Chart.PieLabelMode.InsideNatural;

            nchartSeries.PieStyle = Nevron.Chart.PieStyle.Concave;
            nchartSeries.PieEdgePercent = 30;

            // setup the chart's projection.
            ChartN.Projection.SetPredefinedProjection(PredefinedProjection.Orthogonal);

            // setup the chart's light model.
            ChartN.LightModel.SetPredefinedLightModel(PredefinedLightModel.SevereLeftTop);
            ChartN.LightModel.GlobalAmbientLight = Color.FromArgb(45, 45, 45);

            // turn off the legend
            if (!showLegend)
            {
                // With the legend cleared, the non-legend branch below attaches the chart to no legend.
                ncc.Legends.Clear();
            }


            // Colors are assigned by position: series a takes entry a of RptColors and point b of
            // the first series takes entry b. The color wheel must therefore hold at least as many
            // entries as there are series and points.
            for (int a = 0; a < this.ChartNSeries.Count; a++)
            {
                ChartNSeries[a].SeriesFillColor = ReportingEngine.ColorWheel.RptColors[a].DatColor;
            }
            for (int b = 0; b < this.ChartNSeries[0].ChartNData.Count; b++)
            {
                // These point colors become each slice's NColorFillStyle when the data points are
                // built below.
                ChartNSeries[0].ChartNData[b].DataPointColor = ReportingEngine.ColorWheel.RptColors[b].DatColor;
            }

            //if we don't want to show the legend, then we have to add the value directly next to the pie
            if (IsLegendSeries)
            {
                //Display values assigned to each pie slice
                nchartSeries.Legend.Mode = SeriesLegendMode.DataPoints;
                nchartSeries.Legend.Format = ChartLabelFormat;

                // Counts points whose value is zero or less. When that count reaches the point
                // count, every value is replaced with a tiny positive number, so the pie still has
                // a nonzero total to divide into slices. With no points at all, 0 >= 0 also takes
                // that path but adds nothing.
                int zeroValues = 0;
                //create data points
                List<dataPoint> finalData = new List<dataPoint>();
                for (int i = 0; i <= ChartNSeries[0].ChartNData.Count - 1; i++)
                {
                    if (ChartNSeries[0].ChartNData[i].DataValue <= 0.0)
                        zeroValues++;
                    finalData.Add(new dataPoint(ChartNSeries[0].ChartNData[i].DataValue, ChartNSeries[0].ChartNData[i].DataName, new NColorFillStyle(ChartNSeries[0].ChartNData[i].DataPointColor)));
                }

                if (zeroValues >= ChartNSeries[0].ChartNData.Count)
                {
                    for (int ii = 0; ii < finalData.Count; ii++)
                    {
                        // The changed value reaches the series because NDP is read after the
                        // change. Each point also gets a detachment of 0, which keeps Detachments
                        // one to one with the values.
                        finalData[ii].NValue = 0.000000000000000001;
                        nchartSeries.AddDataPoint(finalData[ii].NDP);
                        nchartSeries.Detachments.Add(0.0);
                    }
                }
                else
                {
                    for (int ii = 0; ii < finalData.Count; ii++)
                    {
                        nchartSeries.AddDataPoint(finalData[ii].NDP);
                        nchartSeries.Detachments.Add(0.0);
                    }
                }
            }
            else
            {
                //display values assigned to legend
                nchartSeries.Legend.Mode = Nevron.Chart.SeriesLegendMode.DataPointsOnLegend;
                nchartSeries.Legend.Format = ChartLabelFormat;

                if (ncc.Legends.Count > 0)
                    ChartN.DisplayOnLegend = ncc.Legends[0];

                // Uses the same zero handling as the data point legend branch: if every value is
                // zero or negative, each one is replaced by a tiny positive value before it is
                // added.
                int zeroValues = 0;

                List<dataPoint> finalData = new List<dataPoint>();
                for (int i = 0; i <= ChartNSeries[0].ChartNData.Count - 1; i++)
                {
                    if (ChartNSeries[0].ChartNData[i].DataValue <= 0.0)
                        zeroValues++;
                    finalData.Add(new dataPoint(ChartNSeries[0].ChartNData[i].DataValue, ChartNSeries[0].ChartNData[i].DataName, new NColorFillStyle(ChartNSeries[0].ChartNData[i].DataPointColor)));
                }

                //if no datapoints are set, we will have an error!
                if (zeroValues >= ChartNSeries[0].ChartNData.Count)
                {
                    for (int ii = 0; ii < finalData.Count; ii++)
                    {
                        finalData[ii].NValue = 0.000000000000000001;
                        nchartSeries.AddDataPoint(finalData[ii].NDP);
                        nchartSeries.Detachments.Add(0.0);
                    }
                }
                else
                {
                    for (int ii = 0; ii < finalData.Count; ii++)
                    {
                        nchartSeries.AddDataPoint(finalData[ii].NDP);
                        nchartSeries.Detachments.Add(0.0);
                    }
                }
            }

            //set the detachment 
            int detach = nchartSeries.Values.FindMaxValue() < 0 ? 0 : nchartSeries.Values.FindMaxValue();
            // The result of FindMaxValue is used as an index into Detachments, and a negative
            // result is replaced by 0. That slice is pulled out by 5 while the others stay at the
            // 0 added above.
            nchartSeries.Detachments[detach] = 5f;

            return ncc;
        }

        /// <summary>
        /// This is called if you wish to generate a new series data. This will add ChartData into
        /// series array, the first dimensional array being the category of the data, either lables
        /// or the "x" axis of the chart graph, and the chart data being the second varying y axis
        /// that will be used to generate the final data. All of the ChartSeries created, must have
        /// the same amount of labels to make seriesa appropiate for thos chart
        /// </summary>
        /// <param name="newSeries"></param>
        /// <param name="ncc"></param>
        public void GeneratePieSeries(ChartSeries newSeries, NChartControl ncc)
        {
            // Appends the new series' points to the first series, because RenderChart draws only
            // ChartNSeries[0].
            for (int i = 0; i < newSeries.ChartNData.Count; i++)
            {
                ChartNSeries[0].ChartNData.Add(newSeries.ChartNData[i]);
            }    
        }

        #region Public Properties
        public bool ShowLegend
        {
            get { return showLegend; }
            set { showLegend = value; }
        }
        #endregion Public Properties

        #region Private Classes

        /// <summary>
        /// Pairs a slice value, name and fill with the NDataPoint built from them, so the value can
        /// still be changed before the point is handed to the series.
        /// </summary>
        private class dataPoint
        {
            #region Private Members
            private double nvalue;
            private string name;
            private NFillStyle fillStyle;
            private NDataPoint nDP;
            #endregion Private Members

            #region Constructor/s
            public dataPoint(double nvalue, string name, NFillStyle fillStyle)
            {
                this.nvalue = nvalue;
                this.name = name;
                this.fillStyle = fillStyle;
                nDP = new NDataPoint(nvalue, name, fillStyle);
            }
            #endregion Constructor/s

            #region Properties
            public double NValue
            {
                get { return nvalue; }
                set { nvalue = value; }
            }
            public string Name
            {
                get { return name; }
                set { name = value; }
            }
            public NFillStyle FillStyle
            {
                get { return fillStyle; }
                set { fillStyle = value; }
            }
            public NDataPoint NDP
            {
                // Returns a new NDataPoint built from the current fields on each read, rather than
                // the nDP built in the constructor. Later changes to NValue, Name or FillStyle are
                // therefore reflected.
                get { return new NDataPoint(nvalue, name, fillStyle); }
            }
            #endregion Properties
        }
        #endregion Private Classes
    }
}
