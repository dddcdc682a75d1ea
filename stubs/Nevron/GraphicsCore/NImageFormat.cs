// Stand-in for the Nevron charting library (a renderer, not rebuilt): NImageFormat, an image file format.
using System;
using System.Drawing;

namespace Nevron.GraphicsCore
{
    public abstract class NImageFormat
    {
        internal abstract void Save(Bitmap image, string fileName);
    }
}
