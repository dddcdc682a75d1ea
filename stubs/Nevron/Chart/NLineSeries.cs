// Stand-in for the Nevron charting library (a renderer, not rebuilt): NLineSeries, a line series.
using System;

namespace Nevron.Chart
{
    public class NLineSeries : NSeries
    {
        public LineSegmentShape LineSegmentShape { get; set; }
    }
}
