// Stand-in for the Nevron charting library (a renderer, not rebuilt): NPointL, a point of lengths.
using System;

namespace Nevron.GraphicsCore
{
    public class NPointL
    {
        public NPointL(NLength x, NLength y) { X = x; Y = y; }
        public NPointL(float x, float y) : this(new NLength(x), new NLength(y)) { }
        public NLength X { get; set; }
        public NLength Y { get; set; }
    }
}
