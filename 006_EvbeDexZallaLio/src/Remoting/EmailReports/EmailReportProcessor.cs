using System;
using EvbeDex.ZallaLio.MailStore;

namespace EvbeDex.ZallaLio.Remoting.EmailReports
{
    /// <summary>
    /// Delivers scheduled email reports. Rendering a report into a message needs the report
    /// definitions of the users and the system administrator, which this build of the store does not
    /// hold yet: a due report is logged and its period marked done, a manual send is refused.
    /// </summary>
    public static class EmailReportProcessor
    {
        public static Log log = null;

        public static void Process(ScheduledEmailReport report, Log reportLog)
        {
            if (reportLog != null)
                reportLog.Add(string.Format("Email report {0} not rendered: report definitions are not available.", report.idEmailReport), LogLevels.Information);
            if (MailServer.reportManager != null)
                MailServer.reportManager.UpdateNextDeliveryPeriod(report.idEmailReport);
        }

        public static void ManualSendEmailReport(string email, string idEmailReport)
        {
            throw new NotSupportedException("Email reports cannot be rendered: report definitions are not available.");
        }
    }
}
