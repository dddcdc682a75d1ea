using System;
using System.Drawing;
using Nevron.Chart;
using Nevron.Chart.WebForm;
using Nevron.GraphicsCore;

namespace EvbeDex.ReportEngine.Charts
{
    /// <summary>
    /// A bar or line chart: one Nevron series for each ChartSeries, coloured from the colour wheel
    /// in turn; the labels of the first series name the x axis.
    /// </summary>
    public class SeriesChart : Chart
    {
        #region Private Members

        private bool isLine;

        #endregion Private Members

        #region Constructors

        public SeriesChart(bool isChart3D, string chartTitle, ChartSeries chartSeries, bool isLine)
            : base(isChart3D, chartTitle, chartSeries)
        {
            this.isLine = isLine;
        }

        #endregion Constructors

        public override NChartControl RenderChart(NChartControl ncc)
        {
            ncc = GenerateChartBasics(ncc);
            ChartN = ncc.Charts[0];
            ChartN.Series.Clear();
            ChartN.Location = new NPointL(new NLength((float)this.LocX, NRelativeUnit.ParentPercentage), new NLength((float)this.LocY, NRelativeUnit.ParentPercentage));
            ChartN.Size = new NSizeL(new NLength((float)this.Width, NRelativeUnit.ParentPercentage), new NLength((float)this.Height, NRelativeUnit.ParentPercentage));

            NAxis xAxis = ChartN.Axis(StandardAxis.PrimaryX);
            xAxis.DimensionScale.AutoLabels = false;
            for (int a = 0; a < ChartNSeries.Count; a++)
            {
                ChartNSeries[a].SeriesFillColor = ReportingEngine.ColorWheel.RptColors[a].DatColor;
                NSeries series = (NSeries)ChartN.Series.Add(isLine ? SeriesType.Line : SeriesType.Bar);
                series.Name = ChartNSeries[a].ChartSeriesName;
                series.FillStyle = new NColorFillStyle(ChartNSeries[a].SeriesFillColor);
                foreach (ChartData data in ChartNSeries[a].ChartNData)
                {
                    series.AddDataPoint(new NDataPoint(data.DataValue, data.DataName));
                    if (a == 0)
                        xAxis.Labels.Add(data.DataName);
                }
            }
            return ncc;
        }
    }
}
