// Stand-in for the Nevron charting library (a renderer, not rebuilt): NDataLabelStyle, data label settings.
using System;

namespace Nevron.Chart
{
    public class NDataLabelStyle
    {
        public string Format { get; set; }
        public bool Visible { get; set; } = true;
        public float ArrowLength { get; set; }
        public float ArrowPointerLength { get; set; }
    }
}
