// Stand-in for the Nevron charting library (a renderer, not rebuilt): NDateTimeScale, a date scale.
using System;

namespace Nevron.Chart
{
    public class NDateTimeScale
    {
        public MajorTickModeDateTime MajorTickMode { get; set; }
        public int MaxTickCount { get; set; }
    }
}
