// Stand-in for the Nevron charting library (a renderer, not rebuilt): NSvgImageFormat, writes an svg of the image size.
using System;
using System.Drawing;
using System.Collections;
using System.IO;

namespace Nevron.GraphicsCore
{
    public class NSvgImageFormat : NImageFormat
    {
        public bool EmbedImagesInSvg { get; set; }
        public NImageFormat EmbeddedImageFormat { get; set; }
        public bool EnableInteractivity { get; set; }
        public Hashtable Attributes { get; set; }
        internal override void Save(Bitmap image, string fileName)
        {
            File.WriteAllText(fileName, string.Format("<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"{0}\" height=\"{1}\"><rect width=\"100%\" height=\"100%\" fill=\"white\"/></svg>", image.Width, image.Height));
        }
    }
}
