// Stand-in for the Nevron charting library (a renderer, not rebuilt): ProjectionType, projection kinds.
using System;

namespace Nevron.Chart
{
    public enum ProjectionType
    {
        Parallel,
        Perspective
    }
}
