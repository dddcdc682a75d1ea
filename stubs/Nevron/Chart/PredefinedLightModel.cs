// Stand-in for the Nevron charting library (a renderer, not rebuilt): PredefinedLightModel, light presets.
using System;

namespace Nevron.Chart
{
    public enum PredefinedLightModel
    {
        Style0,
        SevereLeftTop,
        Operator2003,
        ModernWarm,
        IntenseBiDirectional,
        Lighted,
        LooseTwoWay,
        Soft
    }
}
