// Stand-in for the Nevron charting library (a renderer, not rebuilt): PredefinedTextLayout, axis text layouts.
using System;

namespace Nevron.Chart
{
    public enum PredefinedTextLayout
    {
        Style0,
        DiagonalDown45,
        HorizontalRotated
    }
}
