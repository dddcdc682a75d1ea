/*
 * Runs scheduled email report deliveries on a background thread, one run at a time.
 * StartReportDelivery checks the enterprise flag and any previous run, stores the report manager
 * and starts DoReportDeliveries. That worker clears the reporting engine's temporary directory,
 * gets the pending reports, checks each one's domain in AllowReportToProcess and either hands it
 * to EmailReportProcessor or advances its delivery period. The isRunning flag is shared between
 * the worker and the IsRunning property, so callers can see a run in progress and cut it short.
 */
using System;
using System.IO;
using System.Threading;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ReportEngine;

namespace EvbeDex.ZallaLio.Remoting.EmailReports
{
    /// <summary>
    /// Manages the sending of scheduled email reports by loading the information and getting the reports and
    /// sending them
    /// </summary>
    public class ReportSender
    {
        private Thread runThread = null;
        /// <summary>
        /// Set by StartReportDelivery before the worker starts, and read only by the worker.
        /// </summary>
        private ScheduledReportManager reportManager = null;

        private Log _log = null;

        /// <summary>
        /// Set true by the worker and cleared in its finally block; it is checked after each
        /// report, so clearing it ends the run after the current report.
        /// </summary>
        private bool isRunning = false;

        private Mailman _mailman = null;
        /// <summary>
        /// Fetched from Mailman.Get() on first use and cached for later calls.
        /// </summary>
        private Mailman mailman
        {
            get
            {
                if (_mailman == null)
                {
                    _mailman = Mailman.Get();
                }
                return _mailman;
            }
        }

        /// <summary>
        /// The log being used to record events
        /// </summary>
        public Log Log
        {
            get { return _log; }
            set { _log = value; }
        }

        /// <summary>
        /// true if sending the reports
        /// </summary>
        public bool IsRunning
        {
            get { return this.isRunning; }
            // Setting false asks a running worker to stop after the report it is processing;
            // setting true starts nothing.
            set { this.isRunning = value; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="logFilePath">The path to the log file</param>
        public ReportSender(string logFilePath)
        {
            _log = new Log(logFilePath, -1000);
            // The processor's log is static, so the most recently constructed sender's log is the
            // one it uses.
            EmailReportProcessor.log = _log;
        }

        /// <summary>
        /// Starts all the reports that need to be delivered
        /// </summary>
        public void StartReportDelivery(ScheduledReportManager reportManager)
        {
            // Returns without logging anything when the mail store is not enterprise.
            if (!mailman.IsEnterprise)
            {
                return;
            }
            if (_log != null)
            {
                _log.Add("Starting report deliveries.", LogLevels.Information);
            }

            // Refuses to start while the previous worker thread is still alive, so runs never
            // overlap.
            if (runThread != null && runThread.IsAlive)
            {
                if (_log != null)
                {
                    _log.Add("Cannot start report deliveries.  Reports are still being processed from the previous run.", LogLevels.Information);
                }
                return;
            }

            this.reportManager = reportManager;

            runThread = new System.Threading.Thread(new System.Threading.ThreadStart(DoReportDeliveries));
            runThread.Start();
        }

        /// <summary>
        /// Deletes only files directly in the temp directory, not subfolders; a file that can't be
        /// deleted is skipped, and any other error is ignored.
        /// </summary>
        private void CleanTempDirectory()
        {
            try
            {
                string tempDir = ReportingEngine.TemporaryDirectory;
                if (Directory.Exists(tempDir))
                {
                    string[] files = Directory.GetFiles(tempDir);
                    foreach (string file in files)
                    {
                        try
                        {
                            File.Delete(file);
                        }
                        catch { }
                    }
                }
            }
            catch { }
        }

        private void DoReportDeliveries()
        {
            isRunning = true;

            try
            {
                try
                {
                    // Clears leftovers from earlier runs before new reports are generated.
                    CleanTempDirectory();

                    ScheduledEmailReport[] reportsToDeliver = reportManager.GetReportsPendingDelivery();

                    if (_log != null)
                    {
                        _log.Add(string.Format("Report deliveries started.  There are {0} email reports to process.", reportsToDeliver.Length), LogLevels.Information);
                    }
                    string logMessage;
                    foreach (ScheduledEmailReport emailReport in reportsToDeliver)
                    {
                        if (_log != null)
                        {
                            logMessage = string.Format("Processing email report for {0}.  Email Report ID = {1}.  Frequency = {2}.", emailReport.userAddress.Length == 0 ? "System Administrator" : emailReport.userAddress, emailReport.idEmailReport, emailReport.frequency);
                            _log.Add(logMessage, LogLevels.Information);
                        }

                        // Per-report try, so a failure is logged and the loop goes on; a report
                        // that throws is not moved to its next delivery period here.
                        try
                        {
                            string rejectionReason = "";
                            bool shouldProcess = AllowReportToProcess(emailReport, out rejectionReason);
                            if (shouldProcess)
                            {
                                EmailReportProcessor.Process(emailReport, _log);
                            }
                            else
                            {
                                // Consider the report processed for this period
                                reportManager.UpdateNextDeliveryPeriod(emailReport.idEmailReport);

                                // Reached after the period was advanced, so a rejected report
                                // waits for its next period instead of being retried in the next
                                // run.
                                if (_log != null)
                                {
                                    _log.Add(string.Format("Failed to process report.  Reason: {0}", rejectionReason), LogLevels.Information);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            if (_log != null)
                            {
                                _log.Add(string.Format("Exception: {0}", ex.ToString()), LogLevels.Critical);
                            }
                        }

                        if (!isRunning)
                        {
                            break;
                        }
                        // One second between reports; for example 30 reports add at least 30
                        // seconds to the run.
                        Thread.Sleep(1000);
                    }
                }
                catch (Exception ex)
                {
                    if (_log != null)
                    {
                        // A failure in cleanup or in fetching the pending reports ends the whole
                        // run.
                        _log.Add(string.Format("Exception: {0}", ex.ToString()), LogLevels.Critical);
                    }
                }
            }
            finally
            {
                isRunning = false;
            }
            // Runs after isRunning is cleared, so IsRunning already reads false during this final
            // cleanup.
            CleanTempDirectory();
        }

        private bool AllowReportToProcess(ScheduledEmailReport reportToProcess, out string rejectionReason)
        {
            rejectionReason = "";

            // An empty address, logged as the system administrator, skips both domain checks and
            // is always allowed.
            if (reportToProcess.userAddress.Length > 0)
            {
                string domainName = EvbeDex.Common.Parser.StripDomain(reportToProcess.userAddress);
                Domain domain = null;
                if (!mailman.GetDomain(domainName, out domain))
                {
                    rejectionReason = "Domain does not exist.";
                    return false;
                }
                if (!domain.settings.enableEmailReports)
                {
                    rejectionReason = "Email reports not enabled for the domain.";
                    return false;
                }
            }
            return true;
        }
    }
}
