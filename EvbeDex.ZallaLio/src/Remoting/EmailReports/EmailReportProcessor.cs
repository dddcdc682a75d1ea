using System;
using System.Collections.Generic;
using EvbeDex.ReportEngine;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.RelayServer;

namespace EvbeDex.ZallaLio.Remoting.EmailReports
{
    using EmailReportBuilder = EvbeDex.ReportEngine.Mail.EmailReportBuilder;
    using EmailReportSettings = EvbeDex.ReportEngine.Mail.EmailReportSettings;
    using EmailReport = EvbeDex.ZallaLio.MailStore.Stats.EmailReport;
    using EmailReportCollection = EvbeDex.ZallaLio.MailStore.Stats.EmailReportCollection;
    using CustomReport = EvbeDex.ZallaLio.MailStore.Stats.CustomReport;
    using CustomReportCollection = EvbeDex.ZallaLio.MailStore.Stats.CustomReportCollection;
    using CustomReportItem = EvbeDex.ZallaLio.MailStore.Stats.CustomReportItem;

    /// <summary>
    /// Renders an email report and hands the message to the spool. The email report names a custom
    /// report of its owner (the system administrator's when the owner address is empty); each item
    /// of it is a report definition that the report engine runs, through ReportQuery and the
    /// DataQueries, for the custom report's date range with the item's grouping, rows, sort and chart.
    /// </summary>
    public static class EmailReportProcessor
    {
        public static Log log = null;

        public static void Process(ScheduledEmailReport report, Log reportLog)
        {
            string messageText = Send(report.userAddress, report.idEmailReport);
            if (reportLog != null)
                reportLog.Add(string.Format("Email report {0} sent ({1} bytes).", report.idEmailReport, messageText.Length), LogLevels.Information);
            if (MailServer.reportManager != null)
                MailServer.reportManager.UpdateNextDeliveryPeriod(report.idEmailReport);
        }

        public static void ManualSendEmailReport(string email, string idEmailReport)
        {
            Send(email, idEmailReport);
        }

        /// <summary>
        /// Renders the email report into the text of a message and puts it into the spool for its
        /// To and Cc recipients; returns the message text.
        /// </summary>
        private static string Send(string userAddress, string idEmailReport)
        {
            Mailman mailman = Mailman.Get();
            EmailReportCollection emailReports = mailman.EmailReports;
            CustomReportCollection customReports = mailman.CustomReports;
            string from = "postmaster@" + mailman.settings.hostName;
            if (userAddress.Length > 0)
            {
                User user = null;
                if (!mailman.GetUser(userAddress, ref user) || user == null)
                    throw new Exception(string.Format("User \"{0}\" does not exist", userAddress));
                emailReports = user.EmailReports;
                customReports = user.CustomReports;
                from = userAddress;
            }
            EmailReport emailReport = emailReports.GetReport(idEmailReport);
            if (emailReport == null)
                throw new Exception(string.Format("The email report with id \"{0}\" does not exist", idEmailReport));
            CustomReport customReport = customReports.GetReport(emailReport.idReport);
            if (customReport == null)
                throw new Exception(string.Format("The custom report with id \"{0}\" does not exist", emailReport.idReport));

            DateTime start, end;
            DateRangeHelper.GetDatesFromDateRange(emailReport.defaultDateRange.Length > 0 ? emailReport.defaultDateRange : customReport.defaultDateRange, DateTime.Now, out start, out end);

            EmailReportSettings settings = new EmailReportSettings();
            settings.From = from;
            settings.FromName = "Email Reports";
            settings.To = Addresses(emailReport.sendTo);
            settings.CC = Addresses(emailReport.sendCc);
            settings.Subject = emailReport.subject.Length > 0 ? emailReport.subject : emailReport.name;
            settings.Body = emailReport.message;
            // The web's format list: "0" html, "1" plain text.
            settings.Format = emailReport.emailFormat == "1" || emailReport.emailFormat.ToLowerInvariant() == "plain" ? "plain" : "html";
            settings.IncludeCharts = emailReport.useCharts;
            foreach (CustomReportItem item in customReport.CustomReportItems)
            {
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                parameters["StartDate"] = start;
                parameters["EndDate"] = end;
                parameters["GroupBy"] = item.groupBy;
                parameters["ImpUserEmail"] = userAddress;
                Report rpt = ReportingEngine.GetReport(item.idReport, parameters);
                if (item.name.Length > 0)
                    rpt.Title = item.name;
                ReportUpdater.MaxRows = item.rowsToShow.ToString();
                ReportUpdater.Sort = item.sortBy;
                ReportUpdater.SortOrder = item.sortOrder.ToString();
                ReportUpdater.ChartType = item.chartType;
                ReportUpdater.Value1 = item.chartValue1;
                ReportUpdater.Value2 = item.chartValue2;
                ReportUpdater.GroupBy = item.groupBy;
                settings.Reports.Add(ReportUpdater.UpdateReportConfig(rpt));
            }

            string messageText = EmailReportBuilder.BuildReportEmail(settings);
            List<string> recipients = new List<string>(settings.To);
            recipients.AddRange(settings.CC);
            SpoolMessage.AddMessageToSpool(new SpoolManager().NextPath, from, recipients.ToArray(), messageText);
            return messageText;
        }

        private static string[] Addresses(string list)
        {
            List<string> addresses = new List<string>();
            foreach (string address in list.Split(new char[] { ';', ',', '\r', '\n' }))
                if (address.Trim().Length > 0)
                    addresses.Add(address.Trim());
            return addresses.ToArray();
        }
    }
}
