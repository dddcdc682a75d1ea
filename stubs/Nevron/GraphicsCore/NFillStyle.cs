// Stand-in for the Nevron charting library (a renderer, not rebuilt): NFillStyle, a fill.
using System;

namespace Nevron.GraphicsCore
{
    public abstract class NFillStyle
    {
        public float TransparencyPercent { get; set; }
        public void SetTransparencyPercent(float percent) { TransparencyPercent = percent; }
    }
}
