// Stand-in for the Nevron charting library (a renderer, not rebuilt): NSizeL, a size of lengths.
using System;

namespace Nevron.GraphicsCore
{
    public class NSizeL
    {
        public NSizeL(NLength width, NLength height) { Width = width; Height = height; }
        public NLength Width { get; set; }
        public NLength Height { get; set; }
    }
}
