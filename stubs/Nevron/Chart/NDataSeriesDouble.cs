// Stand-in for the Nevron charting library (a renderer, not rebuilt): NDataSeriesDouble, a list of numbers; FindMaxValue gives the index of the largest (-1 when empty).
using System;
using System.Collections.Generic;

namespace Nevron.Chart
{
    public class NDataSeriesDouble : List<double>
    {
        public int FindMaxValue()
        {
            int max = -1;
            for (int i = 0; i < Count; i++)
            {
                if (max < 0 || this[i] > this[max])
                    max = i;
            }
            return max;
        }
    }
}
