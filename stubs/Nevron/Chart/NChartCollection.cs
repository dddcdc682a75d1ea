// Stand-in for the Nevron charting library (a renderer, not rebuilt): NChartCollection, the charts of a control.
using System;
using System.Collections.Generic;

namespace Nevron.Chart
{
    public class NChartCollection : List<NChart>
    {
    }
}
