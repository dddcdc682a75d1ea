// Stand-in for the Nevron charting library (a renderer, not rebuilt): NLightModel, a light model.
using System;
using System.Drawing;

namespace Nevron.Chart
{
    public class NLightModel
    {
        public PredefinedLightModel Preset { get; set; }
        public Color GlobalAmbientLight { get; set; }
        public bool EnableLighting { get; set; }
        public void SetPredefinedLightModel(PredefinedLightModel preset) { Preset = preset; }
    }
}
