// Stand-in for the Nevron charting library (a renderer, not rebuilt): NDataPoint, a data point.
using System;
using Nevron.GraphicsCore;

namespace Nevron.Chart
{
    public class NDataPoint
    {
        public NDataPoint(double value, string label) : this(value, label, null) { }
        public NDataPoint(double value, string label, NFillStyle fillStyle) { Value = value; Label = label; FillStyle = fillStyle; }
        public NDataPoint(double value, string label, NFillStyle fillStyle, NStrokeStyle strokeStyle) : this(value, label, fillStyle) { StrokeStyle = strokeStyle; }
        public NDataPoint(double value, double xValue) : this(value, xValue, "") { }
        public NDataPoint(double value, double xValue, string label) : this(value, label, null) { XValue = xValue; }
        public double Value { get; set; }
        public double XValue { get; set; }
        public string Label { get; set; }
        public NFillStyle FillStyle { get; set; }
        public NStrokeStyle StrokeStyle { get; set; }
    }
}
