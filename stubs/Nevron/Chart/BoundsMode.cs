// Stand-in for the Nevron charting library (a renderer, not rebuilt): BoundsMode, how a chart fills its bounds.
using System;

namespace Nevron.Chart
{
    public enum BoundsMode
    {
        None,
        Fit,
        Stretch
    }
}
