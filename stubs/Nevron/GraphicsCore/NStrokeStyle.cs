// Stand-in for the Nevron charting library (a renderer, not rebuilt): NStrokeStyle, a line.
using System;
using System.Drawing;

namespace Nevron.GraphicsCore
{
    public class NStrokeStyle
    {
        public NStrokeStyle() { }
        public NStrokeStyle(float width, Color color) { Width = new NLength(width); Color = color; }
        public Color Color { get; set; }
        public NLength Width { get; set; } = new NLength(1);
        public LinePattern Pattern { get; set; }
    }
}
