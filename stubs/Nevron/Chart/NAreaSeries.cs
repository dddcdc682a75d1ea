// Stand-in for the Nevron charting library (a renderer, not rebuilt): NAreaSeries, an area series.
using System;

namespace Nevron.Chart
{
    public class NAreaSeries : NSeries
    {
        public MultiAreaMode MultiAreaMode { get; set; }
    }
}
