// Stand-in for the Nevron charting library (a renderer, not rebuilt): NCartesianAxis, an axis of a cartesian chart.
using System;

namespace Nevron.Chart
{
    public class NCartesianAxis : NAxis
    {
    }
}
