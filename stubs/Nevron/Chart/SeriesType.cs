// Stand-in for the Nevron charting library (a renderer, not rebuilt): SeriesType, series kinds.
using System;

namespace Nevron.Chart
{
    public enum SeriesType
    {
        Bar,
        Line,
        Area,
        Pie
    }
}
