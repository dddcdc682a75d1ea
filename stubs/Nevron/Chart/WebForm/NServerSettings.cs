// Stand-in for the Nevron charting library (a renderer, not rebuilt): NServerSettings, server settings.
using System;

namespace Nevron.Chart.WebForm
{
    public class NServerSettings
    {
        public NTemporaryFileSettings TemporaryFileSettings { get; set; } = new NTemporaryFileSettings();
        public NBrowserResponseSettings BrowserResponseSettings { get; set; } = new NBrowserResponseSettings();
    }
}
