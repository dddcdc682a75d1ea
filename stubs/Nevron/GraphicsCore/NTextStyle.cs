// Stand-in for the Nevron charting library (a renderer, not rebuilt): NTextStyle, a text style.
using System;

namespace Nevron.GraphicsCore
{
    public class NTextStyle
    {
        public NFontStyle FontStyle { get; set; }
    }
}
