// Stand-in for the Nevron charting library (a renderer, not rebuilt): LegendMode, legend modes.
using System;

namespace Nevron.Chart
{
    public enum LegendMode
    {
        Series
    }
}
