// Stand-in for the Nevron charting library (a renderer, not rebuilt): NValueFormatter, formats axis values.
using System;

namespace Nevron.Chart
{
    public class NValueFormatter
    {
    }
}
