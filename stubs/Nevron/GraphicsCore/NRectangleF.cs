// Stand-in for the Nevron charting library (a renderer, not rebuilt): NRectangleF, a rectangle.
using System;

namespace Nevron.GraphicsCore
{
    public class NRectangleF
    {
        public NRectangleF(float x, float y, float width, float height) { X = x; Y = y; Width = width; Height = height; }
        public float X { get; set; }
        public float Y { get; set; }
        public float Width { get; set; }
        public float Height { get; set; }
    }
}
