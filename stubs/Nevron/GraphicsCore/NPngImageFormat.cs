// Stand-in for the Nevron charting library (a renderer, not rebuilt): NPngImageFormat, writes png files.
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace Nevron.GraphicsCore
{
    public class NPngImageFormat : NImageFormat
    {
        internal override void Save(Bitmap image, string fileName) { image.Save(fileName, ImageFormat.Png); }
    }
}
