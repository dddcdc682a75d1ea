// Stand-in for the Nevron charting library (a renderer, not rebuilt): PredefinedProjection, projection presets.
using System;

namespace Nevron.Chart
{
    public enum PredefinedProjection
    {
        Default,
        DefaultPerspective,
        Orthogonal,
        Planar,
        Isometric,
        Perspective,
        PerspectiveRotated,
        PerspectiveTilted,
        PerspectiveHorizontalLeft
    }
}
