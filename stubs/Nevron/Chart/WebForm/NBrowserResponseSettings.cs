// Stand-in for the Nevron charting library (a renderer, not rebuilt): NBrowserResponseSettings, browser response settings.
using System;
using System.Collections.Generic;

namespace Nevron.Chart.WebForm
{
    public class NBrowserResponseSettings
    {
        public Dictionary<string, string> BrowserResponsePairs { get; set; } = new Dictionary<string, string>();
    }
}
