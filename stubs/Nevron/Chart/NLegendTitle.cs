// Stand-in for the Nevron charting library (a renderer, not rebuilt): NLegendTitle, the header of a legend.
using System;
using Nevron.GraphicsCore;

namespace Nevron.Chart
{
    public class NLegendTitle
    {
        public string Text { get; set; }
        public NTextStyle TextStyle { get; set; } = new NTextStyle();
    }
}
