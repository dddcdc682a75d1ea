// Stand-in for the Nevron charting library (a renderer, not rebuilt): NPieSeries, a pie series.
using System;
using System.Collections.Generic;

namespace Nevron.Chart
{
    public class NPieSeries : NSeries
    {
        public PieLabelMode LabelMode { get; set; }
        public PieStyle PieStyle { get; set; }
        public float PieEdgePercent { get; set; }
        public List<double> Detachments { get; set; } = new List<double>();
    }
}
