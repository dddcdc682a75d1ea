// Stand-in for the Nevron charting library (a renderer, not rebuilt): NResolution, an image resolution.
using System;

namespace Nevron.GraphicsCore
{
    public class NResolution
    {
        public static readonly NResolution ScreenResolution = new NResolution(96);
        public NResolution(float dpi) { Dpi = dpi; }
        public float Dpi { get; set; }
    }
}
