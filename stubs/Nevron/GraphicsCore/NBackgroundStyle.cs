// Stand-in for the Nevron charting library (a renderer, not rebuilt): NBackgroundStyle, a background.
using System;

namespace Nevron.GraphicsCore
{
    public class NBackgroundStyle
    {
        public NFrameStyle FrameStyle { get; set; }
        public NFillStyle FillStyle { get; set; }
    }
}
