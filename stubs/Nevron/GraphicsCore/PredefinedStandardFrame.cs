// Stand-in for the Nevron charting library (a renderer, not rebuilt): PredefinedStandardFrame, frame presets.
using System;

namespace Nevron.GraphicsCore
{
    public enum PredefinedStandardFrame
    {
        Style0,
        Simple,
        UltraFlatBlack2D
    }
}
