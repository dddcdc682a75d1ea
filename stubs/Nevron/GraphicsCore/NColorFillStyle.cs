// Stand-in for the Nevron charting library (a renderer, not rebuilt): NColorFillStyle, a plain colour fill.
using System;
using System.Drawing;

namespace Nevron.GraphicsCore
{
    public class NColorFillStyle : NFillStyle
    {
        public NColorFillStyle(Color color) { Color = color; }
        public Color Color { get; set; }
    }
}
