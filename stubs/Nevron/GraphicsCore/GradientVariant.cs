// Stand-in for the Nevron charting library (a renderer, not rebuilt): GradientVariant, gradient variants.
using System;

namespace Nevron.GraphicsCore
{
    public enum GradientVariant
    {
        Variant0,
        Variant1
    }
}
