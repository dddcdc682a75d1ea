// Stand-in for the Nevron charting library (a renderer, not rebuilt): NLicenseManager, holds the licence set; the stand-in draws without one.
using System;

namespace Nevron.Utility
{
    public class NLicenseManager
    {
        public static readonly NLicenseManager Instance = new NLicenseManager();
        public NLicense License { get; set; }
        public bool LockLicense { get; set; }
        public void SetLicense(NLicense license) { if (!LockLicense) License = license; }
    }
}
