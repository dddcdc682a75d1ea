// Stand-in for the Nevron charting library (a renderer, not rebuilt): NBarSeries, a bar series.
using System;

namespace Nevron.Chart
{
    public class NBarSeries : NSeries
    {
        public MultiBarMode MultiBarMode { get; set; }
        public BarShape BarShape { get; set; }
        public float BarEdgePercent { get; set; }
        public float GapPercent { get; set; }
        public float WidthPercent { get; set; }
    }
}
