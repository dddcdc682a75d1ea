// Stand-in for the Nevron charting library (a renderer, not rebuilt): NFrameStyle, a frame.
using System;

namespace Nevron.GraphicsCore
{
    public abstract class NFrameStyle
    {
    }
}
