using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace EvbeDex.ZallaLio.Remoting.EmailReports
{
    /// <summary>
    /// The delivery schedule of the email reports, kept in an XML file (one &lt;report&gt; element a
    /// report). A report is due from the start of the next day, week (Monday) or month after it was
    /// added or last delivered.
    /// </summary>
    public class ScheduledReportManager
    {
        private string filePath;
        private Dictionary<string, ScheduledEmailReport> reports = new Dictionary<string, ScheduledEmailReport>();
        private object lockObj = new object();

        public ScheduledReportManager(string filePath)
        {
            this.filePath = filePath;
            if (!File.Exists(filePath))
                return;
            XmlDocument doc = new XmlDocument();
            doc.Load(filePath);
            foreach (XmlElement e in doc.DocumentElement.SelectNodes("report"))
            {
                ScheduledEmailReport r = new ScheduledEmailReport();
                r.userAddress = e.GetAttribute("user");
                r.idEmailReport = e.GetAttribute("id");
                r.frequency = (EmailReportFrequency)Enum.Parse(typeof(EmailReportFrequency), e.GetAttribute("frequency"));
                r.nextDelivery = DateTime.Parse(e.GetAttribute("next"), System.Globalization.CultureInfo.InvariantCulture);
                reports[r.idEmailReport] = r;
            }
        }

        public void AddEmailReport(string userAddress, string idEmailReport, EmailReportFrequency frequency)
        {
            lock (lockObj)
            {
                ScheduledEmailReport r = new ScheduledEmailReport();
                r.userAddress = userAddress;
                r.idEmailReport = idEmailReport;
                r.frequency = frequency;
                r.nextDelivery = NextPeriodStart(DateTime.Now, frequency);
                reports[idEmailReport] = r;
                Save();
            }
        }

        public void UpdateEmailReport(string idEmailReport, EmailReportFrequency frequency)
        {
            lock (lockObj)
            {
                ScheduledEmailReport r;
                if (!reports.TryGetValue(idEmailReport, out r))
                    return;
                r.frequency = frequency;
                r.nextDelivery = NextPeriodStart(DateTime.Now, frequency);
                Save();
            }
        }

        public void RemoveEmailReport(string idEmailReport)
        {
            lock (lockObj)
            {
                if (reports.Remove(idEmailReport))
                    Save();
            }
        }

        /// <summary>
        /// The reports whose delivery time has come.
        /// </summary>
        public ScheduledEmailReport[] GetReportsPendingDelivery()
        {
            lock (lockObj)
            {
                List<ScheduledEmailReport> due = new List<ScheduledEmailReport>();
                foreach (ScheduledEmailReport r in reports.Values)
                    if (r.nextDelivery <= DateTime.Now)
                        due.Add(r);
                return due.ToArray();
            }
        }

        /// <summary>
        /// Marks a report delivered for its current period.
        /// </summary>
        public void UpdateNextDeliveryPeriod(string idEmailReport)
        {
            lock (lockObj)
            {
                ScheduledEmailReport r;
                if (!reports.TryGetValue(idEmailReport, out r))
                    return;
                r.nextDelivery = NextPeriodStart(DateTime.Now, r.frequency);
                Save();
            }
        }

        private static DateTime NextPeriodStart(DateTime now, EmailReportFrequency frequency)
        {
            DateTime today = now.Date;
            switch (frequency)
            {
                case EmailReportFrequency.Daily:
                    return today.AddDays(1);
                case EmailReportFrequency.Weekly:
                    return today.AddDays(7 - ((int)today.DayOfWeek + 6) % 7);
                default:
                    return new DateTime(today.Year, today.Month, 1).AddMonths(1);
            }
        }

        private void Save()
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("scheduledReports");
            doc.AppendChild(root);
            foreach (ScheduledEmailReport r in reports.Values)
            {
                XmlElement e = doc.CreateElement("report");
                e.SetAttribute("user", r.userAddress);
                e.SetAttribute("id", r.idEmailReport);
                e.SetAttribute("frequency", r.frequency.ToString());
                e.SetAttribute("next", r.nextDelivery.ToString("s", System.Globalization.CultureInfo.InvariantCulture));
                root.AppendChild(e);
            }
            string dir = Path.GetDirectoryName(filePath);
            if (dir.Length > 0 && !Directory.Exists(dir))
                Directory.CreateDirectory(dir);
            doc.Save(filePath);
        }
    }
}
