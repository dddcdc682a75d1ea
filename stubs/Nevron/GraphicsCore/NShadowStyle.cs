// Stand-in for the Nevron charting library (a renderer, not rebuilt): NShadowStyle, a shadow.
using System;
using System.Drawing;

namespace Nevron.GraphicsCore
{
    public class NShadowStyle
    {
        public ShadowType Type { get; set; }
        public Color Color { get; set; }
        public NPointL Offset { get; set; }
    }
}
