// Stand-in for the Nevron charting library (a renderer, not rebuilt): GradientStyle, gradient kinds.
using System;

namespace Nevron.GraphicsCore
{
    public enum GradientStyle
    {
        DiagonalUp,
        BackwardDiagonal,
        StartCenter,
        RoundVerticalCenter
    }
}
