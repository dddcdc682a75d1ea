// Stand-in for the Nevron charting library (a renderer, not rebuilt): NJpegImageFormat, writes jpeg files.
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace Nevron.GraphicsCore
{
    public class NJpegImageFormat : NImageFormat
    {
        internal override void Save(Bitmap image, string fileName) { image.Save(fileName, ImageFormat.Jpeg); }
    }
}
