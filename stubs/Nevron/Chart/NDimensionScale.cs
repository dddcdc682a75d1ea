// Stand-in for the Nevron charting library (a renderer, not rebuilt): NDimensionScale, a dimension scale.
using System;

namespace Nevron.Chart
{
    public class NDimensionScale
    {
        public bool AutoLabels { get; set; } = true;
    }
}
