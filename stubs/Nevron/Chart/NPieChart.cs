// Stand-in for the Nevron charting library (a renderer, not rebuilt): NPieChart, a pie chart.
using System;

namespace Nevron.Chart
{
    public class NPieChart : NChart
    {
    }
}
