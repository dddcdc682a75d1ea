// Stand-in for the Nevron charting library (a renderer, not rebuilt): NCartesianChart, a chart with axes.
using System;

namespace Nevron.Chart
{
    public class NCartesianChart : NChart
    {
    }
}
