// Stand-in for the Nevron charting library (a renderer, not rebuilt): AxisScaleMode, axis scale modes.
using System;

namespace Nevron.Chart
{
    public enum AxisScaleMode
    {
        DateTime
    }
}
