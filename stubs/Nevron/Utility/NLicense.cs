// Stand-in for the Nevron charting library (a renderer, not rebuilt): NLicense, a licence key as given.
using System;

namespace Nevron.Utility
{
    public class NLicense
    {
        public NLicense(string key) { Key = key; }
        public string Key { get; set; }
    }
}
