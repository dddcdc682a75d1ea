/*
 * Keeps an in-memory list of email reports guarded by one lock, with add, replace, lookup and
 * remove by id. Ids are compared case-insensitively, and EmailReports hands out an array copy so
 * callers can iterate without holding the lock.
 */
using System;
using System.Collections.Generic;
using EvbeDex.Common;
using EvbeDex.Events;

namespace EvbeDex.ZallaLio.MailStore.Stats
{
    public class EmailReportCollection
    {
        private List<EmailReport> emailReportList = new List<EmailReport>();
        private object emailReportsLockObj = new object();
        private object emailReportsFileLockObj = new object();

        public EmailReport[] EmailReports
        {
            get
            {
                EmailReport[] retVal;
                lock (emailReportsLockObj)
                {
                    // ToArray copies the list under the lock, so later adds or removals don't
                    // change a snapshot already returned.
                    retVal = emailReportList.ToArray();
                }
                return retVal;
            }
        }

        public void AddReport(EmailReport emailReport)
        {
            // A blank id gets a new GUID as 32 lowercase hex digits without dashes; a null id or
            // name throws from Trim.
            if (emailReport.id.Trim().Length == 0)
                emailReport.id = Guid.NewGuid().ToString().Replace("-", "").ToLowerInvariant();
            if (emailReport.name.Trim().Length == 0)
                emailReport.name = "MyEmailReport";

            lock (emailReportsLockObj)
            {
                emailReportList.Add(emailReport);
            }
        }
        public void UpdateEmailReport(EmailReport emailReport)
        {
            lock (emailReportsLockObj)
            {
                string emailReportId = emailReport.id.ToLowerInvariant();

                // Only the first report with a matching id is replaced; when none matches, nothing
                // is added.
                for (int i = 0; i < emailReportList.Count; i++)
                {
                    if (emailReportList[i].id.ToLowerInvariant() == emailReportId)
                    {
                        emailReportList[i] = emailReport;
                        break;
                    }
                }
            }
        }
        public EmailReport GetReport(string id)
        {
            string lowerId = id.ToLowerInvariant();
            lock (emailReportsLockObj)
            {
                for (int i = 0; i < emailReportList.Count; i++)
                {
                    if (emailReportList[i].id.ToLowerInvariant() == lowerId)
                        return emailReportList[i];
                }
            }
            // Null means no report has that id.
            return null;
        }

        public void RemoveReport(string id)
        {
            string lowerId = id.ToLowerInvariant();
            // A new list is built and swapped in, dropping every report whose trimmed id matches;
            // the id passed in is not trimmed.
            List<EmailReport> updatedEmailReportList = new List<EmailReport>();
            lock (emailReportsLockObj)
            {
                foreach (EmailReport report in emailReportList)
                {
                    if (report.id.Trim().ToLowerInvariant() != lowerId)
                    {
                        updatedEmailReportList.Add(report);
                    }
                }
                emailReportList = updatedEmailReportList;
            }
        }
    }
}
