// Stand-in for the Nevron charting library (a renderer, not rebuilt): SeriesLegendMode, what a series shows on the legend.
using System;

namespace Nevron.Chart
{
    public enum SeriesLegendMode
    {
        None,
        Series,
        DataPoints,
        DataPointsOnLegend,
        LabelsAndValues
    }
}
