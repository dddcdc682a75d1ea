// Stand-in for the Nevron charting library (a renderer, not rebuilt): NGifImageFormat, writes gif files.
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace Nevron.GraphicsCore
{
    public class NGifImageFormat : NImageFormat
    {
        internal override void Save(Bitmap image, string fileName) { image.Save(fileName, ImageFormat.Gif); }
    }
}
