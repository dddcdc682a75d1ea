// Stand-in for the Nevron charting library (a renderer, not rebuilt): ChartWallType, the walls of a chart.
using System;

namespace Nevron.Chart
{
    public enum ChartWallType
    {
        Back,
        Left,
        Right,
        Floor
    }
}
