/*
 * Serializable report intervals numbered implicitly, Daily 0 through Monthly 2.
 */
using System;

namespace EvbeDex.ZallaLio.Remoting
{
    [Serializable]
    public enum EmailReportFrequency
    {
        Daily,
        Weekly,
        Monthly
    }
}
