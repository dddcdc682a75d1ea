// Stand-in for the Nevron charting library (a renderer, not rebuilt): NSeriesLegend, legend settings of a series.
using System;

namespace Nevron.Chart
{
    public class NSeriesLegend
    {
        public SeriesLegendMode Mode { get; set; }
        public string Format { get; set; }
    }
}
