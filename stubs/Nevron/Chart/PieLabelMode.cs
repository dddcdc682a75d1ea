// Stand-in for the Nevron charting library (a renderer, not rebuilt): PieLabelMode, pie label modes.
using System;

namespace Nevron.Chart
{
    public enum PieLabelMode
    {
        None,
        Outside,
        OutsideExtended,
        InsideNatural,
        Extended,
        DataPoints
    }
}
