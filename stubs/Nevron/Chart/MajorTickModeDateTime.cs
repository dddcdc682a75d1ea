// Stand-in for the Nevron charting library (a renderer, not rebuilt): MajorTickModeDateTime, date tick modes.
using System;

namespace Nevron.Chart
{
    public enum MajorTickModeDateTime
    {
        Auto,
        Day
    }
}
