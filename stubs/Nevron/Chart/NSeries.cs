// Stand-in for the Nevron charting library (a renderer, not rebuilt): NSeries, a series: its points and how they look.
using System;
using System.Collections.Generic;
using Nevron.GraphicsCore;

namespace Nevron.Chart
{
    public class NSeries
    {
        public string Name { get; set; }
        public NSeriesLegend Legend { get; set; } = new NSeriesLegend();
        public NDataLabelStyle DataLabelStyle { get; set; } = new NDataLabelStyle();
        public NFillStyle FillStyle { get; set; }
        public NStrokeStyle BorderStyle { get; set; } = new NStrokeStyle();
        public NShadowStyle ShadowStyle { get; set; } = new NShadowStyle();
        public Dictionary<int, NFillStyle> FillStyles { get; set; } = new Dictionary<int, NFillStyle>();
        public NDataSeriesDouble Values { get; set; } = new NDataSeriesDouble();
        public bool InflateMargins { get; set; }
        public float DepthPercent { get; set; }
        public bool UseXValues { get; set; }
        public List<NDataPoint> DataPoints { get; } = new List<NDataPoint>();
        public void AddDataPoint(NDataPoint point)
        {
            DataPoints.Add(point);
            Values.Add(point.Value);
        }
    }
}
