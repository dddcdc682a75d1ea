// Stand-in for the Nevron charting library (a renderer, not rebuilt): LineSegmentShape, line shapes.
using System;

namespace Nevron.Chart
{
    public enum LineSegmentShape
    {
        Cylindrical
    }
}
