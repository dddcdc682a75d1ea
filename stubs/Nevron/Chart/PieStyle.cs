// Stand-in for the Nevron charting library (a renderer, not rebuilt): PieStyle, pie styles.
using System;

namespace Nevron.Chart
{
    public enum PieStyle
    {
        Single,
        Style1,
        Concave,
        Extruded,
        ModernDoubleSurface
    }
}
