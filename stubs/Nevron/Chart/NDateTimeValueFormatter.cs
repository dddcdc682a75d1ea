// Stand-in for the Nevron charting library (a renderer, not rebuilt): NDateTimeValueFormatter, formats axis values as dates.
using System;

namespace Nevron.Chart
{
    public class NDateTimeValueFormatter : NValueFormatter
    {
    }
}
