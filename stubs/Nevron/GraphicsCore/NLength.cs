// Stand-in for the Nevron charting library (a renderer, not rebuilt): NLength, a length.
using System;

namespace Nevron.GraphicsCore
{
    public class NLength
    {
        public NLength(float value) : this(value, NRelativeUnit.Pixel) { }
        public NLength(float value, NRelativeUnit unit) { Value = value; Unit = unit; }
        public float Value { get; set; }
        public NRelativeUnit Unit { get; set; }
    }
}
