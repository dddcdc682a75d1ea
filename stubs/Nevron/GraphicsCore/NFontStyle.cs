// Stand-in for the Nevron charting library (a renderer, not rebuilt): NFontStyle, a font.
using System;
using System.Drawing;

namespace Nevron.GraphicsCore
{
    public class NFontStyle
    {
        public NFontStyle(Font font) { Font = font; }
        public Font Font { get; set; }
    }
}
