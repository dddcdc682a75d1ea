// Stand-in for the Nevron charting library (a renderer, not rebuilt): ShadowType, shadow kinds.
using System;

namespace Nevron.GraphicsCore
{
    public enum ShadowType
    {
        None,
        Soft
    }
}
