// Stand-in for the Nevron charting library (a renderer, not rebuilt): MultiBarMode, how bar series stand together.
using System;

namespace Nevron.Chart
{
    public enum MultiBarMode
    {
        Series,
        Clustered,
        Stacked,
        Side
    }
}
