// Stand-in for the Nevron charting library (a renderer, not rebuilt): NImageExporter, saves a chart as a plain image.
using System;
using System.Drawing;
using System.IO;

namespace Nevron.GraphicsCore
{
    public class NImageExporter
    {
        /// <summary>
        /// The chart is not drawn: the file is a plain white image of the requested size. The callers' Windows
        /// paths (App_Data\Temp\...) are written with this machine's separators, their folder made if missing.
        /// </summary>
        public void SaveToFile(string fileName, NSize size, NResolution resolution, NImageFormat format)
        {
            fileName = fileName.Replace('\\', Path.DirectorySeparatorChar);
            Directory.CreateDirectory(Path.GetDirectoryName(fileName));
            using (Bitmap image = new Bitmap(Math.Max(1, size.Width), Math.Max(1, size.Height)))
            {
                using (Graphics g = Graphics.FromImage(image))
                    g.Clear(Color.White);
                format.Save(image, fileName);
            }
        }
    }
}
