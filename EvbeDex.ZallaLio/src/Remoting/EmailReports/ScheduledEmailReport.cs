using System;

namespace EvbeDex.ZallaLio.Remoting.EmailReports
{
    /// <summary>
    /// One email report in the delivery schedule: whose it is (an empty address is the system
    /// administrator's), which report, how often, and when it is next due.
    /// </summary>
    public class ScheduledEmailReport
    {
        public string userAddress = "";
        public string idEmailReport = "";
        public EmailReportFrequency frequency = EmailReportFrequency.Monthly;
        public DateTime nextDelivery = DateTime.MinValue;
    }
}
