// Stand-in for the Nevron charting library (a renderer, not rebuilt): NAxisScaleValue, a numeric scale.
using System;

namespace Nevron.Chart
{
    public class NAxisScaleValue
    {
        public int MaxTickCount { get; set; }
    }
}
