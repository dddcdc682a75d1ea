// Stand-in for the Nevron charting library (a renderer, not rebuilt): StandardAxis, the axes of a chart.
using System;

namespace Nevron.Chart
{
    public enum StandardAxis
    {
        PrimaryX,
        PrimaryY,
        DepthX,
        Depth,
        XBottom,
        YLeft
    }
}
