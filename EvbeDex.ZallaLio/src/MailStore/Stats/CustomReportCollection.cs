/*
 * Holds custom report definitions in memory, keyed case-insensitively by id. Every read and write
 * of the list happens under one lock. Readers get a snapshot array or a single report, and removal
 * swaps in a newly built list.
 */
using System;
using EvbeDex.Common;
using System.Collections.Generic;

namespace EvbeDex.ZallaLio.MailStore.Stats
{
    public class CustomReportCollection
    {
        List<CustomReport> customReportList = new List<CustomReport>();

        object customReportsLockObj = new object();
        object customReportsFileLockObj = new object();

        #region Properties
        public CustomReport[] CustomReports
        {
            get
            {
                CustomReport[] reports;
                lock (customReportsLockObj)
                {
                    // Returns a copy, so callers can enumerate it while other threads add or
                    // remove reports.
                    reports = customReportList.ToArray();
                }

                return reports;
            }
        }
        #endregion

        #region Methods
        public void AddReport(CustomReport customReport)
        {
            // A blank id gets a new 32-character lowercase hex id; ids already present are not
            // checked for duplicates.
            if (customReport.id.Trim().Length == 0)
                customReport.id = Guid.NewGuid().ToString().Replace("-", "").ToLowerInvariant();

            lock (customReportsLockObj)
            {
                customReportList.Add(customReport);
            }
        }

        public void UpdateCustomReport(CustomReport customReport)
        {
            lock (customReportsLockObj)
            {
                string id = customReport.id.ToLowerInvariant();

                // Replaces only the first report with a matching id; if none matches, nothing is
                // added.
                for (int i = 0; i < customReportList.Count; i++)
                {
                    if (customReportList[i].id.ToLowerInvariant() == id)
                    {
                        customReportList[i] = customReport;
                        break;
                    }
                }
            }
        }

        public CustomReport GetReport(string id)
        {
            string reportId = id.ToLowerInvariant();

            lock (customReportsLockObj)
            {
                for (int i = 0; i < customReportList.Count; i++)
                    if (customReportList[i].id.ToLowerInvariant() == reportId)
                        return customReportList[i];
            }
            return null;
        }

        public void RemoveReport(string id)
        {
            string reportId = id.ToLowerInvariant();
            List<CustomReport> newReportList = new List<CustomReport>();

            lock (customReportsLockObj)
            {
                foreach (CustomReport report in customReportList)
                {
                    // Drops every report whose trimmed id matches, so duplicate ids are all
                    // removed.
                    if (report.id.Trim().ToLowerInvariant() != reportId)
                        newReportList.Add(report);
                }

                // The list reference is replaced rather than edited in place; holding the lock
                // keeps other methods from seeing it mid-change.
                this.customReportList = newReportList;
            }
        }
        #endregion

    }


}
