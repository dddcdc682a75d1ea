// Stand-in for the Nevron charting library (a renderer, not rebuilt): NChartWall, a wall of a chart.
using System;

namespace Nevron.Chart
{
    public class NChartWall
    {
        public float Width { get; set; } = 1;
    }
}
