// Stand-in for the Nevron charting library (a renderer, not rebuilt): NLegendCollection, the legends of a control.
using System;
using System.Collections.Generic;

namespace Nevron.Chart
{
    public class NLegendCollection : List<NLegend>
    {
        public NLegend GetAt(int index) { return this[index]; }
    }
}
