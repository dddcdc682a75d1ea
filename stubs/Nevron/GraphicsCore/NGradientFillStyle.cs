// Stand-in for the Nevron charting library (a renderer, not rebuilt): NGradientFillStyle, a gradient fill.
using System;
using System.Drawing;

namespace Nevron.GraphicsCore
{
    public class NGradientFillStyle : NFillStyle
    {
        public NGradientFillStyle(GradientStyle style, GradientVariant variant, Color beginColor, Color endColor) { Style = style; Variant = variant; BeginColor = beginColor; EndColor = endColor; }
        public GradientStyle Style { get; set; }
        public GradientVariant Variant { get; set; }
        public Color BeginColor { get; set; }
        public Color EndColor { get; set; }
    }
}
