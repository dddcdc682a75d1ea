// Stand-in for the Nevron charting library (a renderer, not rebuilt): NSettings, render settings.
using System;
using System.Drawing.Drawing2D;
using Nevron.GraphicsCore;

namespace Nevron.Chart.WebForm
{
    public class NSettings
    {
        public RenderDevice RenderDevice { get; set; }
        public SmoothingMode SmoothingMode { get; set; }
        public bool EnableJittering { get; set; }
        public int JitteringSteps { get; set; }
    }
}
