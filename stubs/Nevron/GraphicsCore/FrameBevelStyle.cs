// Stand-in for the Nevron charting library (a renderer, not rebuilt): FrameBevelStyle, frame bevels.
using System;

namespace Nevron.GraphicsCore
{
    public enum FrameBevelStyle
    {
        None
    }
}
