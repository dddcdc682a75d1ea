// Stand-in for the Nevron charting library (a renderer, not rebuilt): BarShape, bar shapes.
using System;

namespace Nevron.Chart
{
    public enum BarShape
    {
        Cylindrical
    }
}
