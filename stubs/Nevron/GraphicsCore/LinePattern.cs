// Stand-in for the Nevron charting library (a renderer, not rebuilt): LinePattern, line patterns.
using System;

namespace Nevron.GraphicsCore
{
    public enum LinePattern
    {
        Solid
    }
}
