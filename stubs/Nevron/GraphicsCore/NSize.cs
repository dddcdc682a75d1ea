// Stand-in for the Nevron charting library (a renderer, not rebuilt): NSize, an image size in pixels.
using System;
using System.Drawing;

namespace Nevron.GraphicsCore
{
    public class NSize
    {
        public NSize(Size size) { Width = size.Width; Height = size.Height; }
        public int Width { get; set; }
        public int Height { get; set; }
    }
}
