// Stand-in for the Nevron charting library (a renderer, not rebuilt): NSeriesCollection, the series of a chart.
using System;
using System.Collections.Generic;

namespace Nevron.Chart
{
    public class NSeriesCollection : List<NSeries>
    {
        public NSeries Add(SeriesType type)
        {
            NSeries series = type == SeriesType.Pie ? new NPieSeries() : type == SeriesType.Line ? new NLineSeries() : type == SeriesType.Area ? (NSeries)new NAreaSeries() : new NBarSeries();
            Add(series);
            return series;
        }
    }
}
