// Stand-in for the Nevron charting library (a renderer, not rebuilt): NChart, a chart: its series, axes and looks.
using System;
using System.Collections.Generic;
using Nevron.GraphicsCore;

namespace Nevron.Chart
{
    public abstract class NChart
    {
        public BoundsMode BoundsMode { get; set; }
        public NRectangleF Bounds { get; set; }
        public NPointL Location { get; set; }
        public NSizeL Size { get; set; }
        public NSeriesCollection Series { get; set; } = new NSeriesCollection();
        public NProjection Projection { get; set; } = new NProjection();
        public NLightModel LightModel { get; set; } = new NLightModel();
        public NLegend DisplayOnLegend { get; set; }
        public NChartWallCollection Walls { get; set; } = new NChartWallCollection();
        public float Depth { get; set; }
        public float Width { get; set; }
        private readonly Dictionary<StandardAxis, NAxis> axes = new Dictionary<StandardAxis, NAxis>();
        public NAxis Axis(StandardAxis axis)
        {
            if (!axes.ContainsKey(axis))
                axes[axis] = new NCartesianAxis();
            return axes[axis];
        }
        public NChartWall Wall(ChartWallType type) { return Walls.GetWall(type); }
    }
}
