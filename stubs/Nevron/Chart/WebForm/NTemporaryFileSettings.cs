// Stand-in for the Nevron charting library (a renderer, not rebuilt): NTemporaryFileSettings, temporary file settings.
using System;

namespace Nevron.Chart.WebForm
{
    public class NTemporaryFileSettings
    {
        public bool EnableAutoDelete { get; set; }
        public string VirtualTempDirectory { get; set; }
    }
}
