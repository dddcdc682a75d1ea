// Stand-in for the Nevron charting library (a renderer, not rebuilt): MultiAreaMode, how area series stand together.
using System;

namespace Nevron.Chart
{
    public enum MultiAreaMode
    {
        Series,
        Stacked
    }
}
