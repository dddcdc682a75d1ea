// Stand-in for the Nevron charting library (a renderer, not rebuilt): NRelativeUnit, units of an NLength.
using System;

namespace Nevron.GraphicsCore
{
    public enum NRelativeUnit
    {
        ParentPercentage,
        Pixel
    }
}
