// Stand-in for the Nevron charting library (a renderer, not rebuilt): NStandardFrameStyle, a standard frame.
using System;
using System.Drawing;

namespace Nevron.GraphicsCore
{
    public class NStandardFrameStyle : NFrameStyle
    {
        public PredefinedStandardFrame Preset { get; set; }
        public NLength OuterBorderWidth { get; set; }
        public Color OuterBorderColor { get; set; }
        public Color InnerBorderColor { get; set; }
        public FrameBevelStyle OuterBevelStyle { get; set; }
        public FrameBevelStyle InnerBevelStyle { get; set; }
        public void SetPredefinedFrameStyle(PredefinedStandardFrame preset) { Preset = preset; }
    }
}
