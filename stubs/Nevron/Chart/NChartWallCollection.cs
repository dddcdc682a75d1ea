// Stand-in for the Nevron charting library (a renderer, not rebuilt): NChartWallCollection, the walls of a chart.
using System;
using System.Collections.Generic;

namespace Nevron.Chart
{
    public class NChartWallCollection
    {
        private readonly Dictionary<ChartWallType, NChartWall> walls = new Dictionary<ChartWallType, NChartWall>();
        public NChartWall GetWall(ChartWallType type)
        {
            if (!walls.ContainsKey(type))
                walls[type] = new NChartWall();
            return walls[type];
        }
    }
}
