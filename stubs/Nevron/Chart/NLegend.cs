// Stand-in for the Nevron charting library (a renderer, not rebuilt): NLegend, a legend.
using System;
using Nevron.GraphicsCore;

namespace Nevron.Chart
{
    public class NLegend
    {
        public NShadowStyle ShadowStyle { get; set; } = new NShadowStyle();
        public NStrokeStyle HorizontalBorderStyle { get; set; } = new NStrokeStyle();
        public NLegendTitle Header { get; set; } = new NLegendTitle();
        public NFillStyle FillStyle { get; set; } = new NColorFillStyle(System.Drawing.Color.White);
        public LegendMode Mode { get; set; }
    }
}
