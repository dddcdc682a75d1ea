// Stand-in for the Nevron charting library (a renderer, not rebuilt): NAxis, an axis.
using System;
using System.Collections.Generic;
using Nevron.GraphicsCore;

namespace Nevron.Chart
{
    public abstract class NAxis
    {
        public bool Visible { get; set; } = true;
        public NDimensionScale DimensionScale { get; set; } = new NDimensionScale();
        public NAxisScaleValue NumericScale { get; set; } = new NAxisScaleValue();
        public NDateTimeScale DateTimeScale { get; set; } = new NDateTimeScale();
        public List<string> Labels { get; set; } = new List<string>();
        public string Title { get; set; }
        public bool StaggerTexts { get; set; }
        public AxisScaleMode ScaleMode { get; set; }
        public NValueFormatter ValueFormatter { get; set; }
        public PredefinedTextLayout TextLayout { get; set; }
        public NTextStyle TextStyle { get; set; } = new NTextStyle();
        public void SetPredefinedTextLayout(PredefinedTextLayout layout) { TextLayout = layout; }
        public void SetMajorShowAtWall(ChartWallType wall, bool show) { }
    }
}
