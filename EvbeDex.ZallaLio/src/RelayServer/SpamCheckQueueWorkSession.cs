/*
 * Runs one spooled message through a fixed pipeline: a ClamD virus scan, then the configured
 * command-line scanner and spool executable, then spam checks whose results are written into the
 * message's header file. DoChecks is the entry point. Each stage returns whether the next may run,
 * so an infected or vanished message stops the chain. Completion subscribers receive the work item
 * afterwards whatever happened. The Clam counters and the virus total are static and shared by
 * every session, and the Mailman instance is fetched once and then reused.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.MailStore.Spam1;
using EvbeDex.ZallaLio.Utilities;
using EvbeDex.Common;
using EvbeDex.Events;
using EvbeDex.ZallaLio.MailStore.Stats;

namespace EvbeDex.ZallaLio.RelayServer {
	/// <summary>
	/// Class for running spam checks and virus checks on the spool
	/// 
    /// Non-thread safe
	/// </summary>
	public class SpamCheckQueueWorkSession
    {
        #region delegates
        /// <summary>
        /// The accessors are synchronized so that handlers added or removed from several threads
        /// are not lost. MethodImplOptions.Synchronized locks on the instance for instance members.
        /// </summary>
        public event SpamCheckQueueWorkSessionCompletionDelegate completionEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { completionHandler += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { completionHandler -= value; }
        }
        #endregion

        #region variables
        /// <summary>
        /// Backing delegate for completionEvent. DoChecks invokes it from its finally block with
        /// the work item.
        /// </summary>
        private SpamCheckQueueWorkSessionCompletionDelegate completionHandler;
        private MessageQueueWorkItem workItem;
        private Log log;

        /// <summary>
        /// Filled on first use by the mailman property and then shared by all sessions.
        /// </summary>
        private static Mailman _mailman;
        /// <summary>
        /// Raised by ReportVirus once for each message that Clam reports as infected.
        /// </summary>
        private static long virusCount;

        //Clam stats tracking
        private static int clamActiveConnections = 0;
        /// <summary>
        /// Updated with Interlocked in DoClamDCheck. "New" counts scans that returned without an
        /// error flag, and "failed" counts those whose result reports an error.
        /// </summary>
        private static long clamNewConnections = 0;
        private static long clamFailedConnections = 0;

        /// <summary>
        /// When true, DoChecks writes a progress line at Critical level around each stage, provided
        /// a log is set.
        /// </summary>
        public bool trace = false;
        #endregion

        #region properties
        /// <summary>
        /// Calls Mailman.Get() only while the cached field is still null, then keeps returning the
        /// stored instance.
        /// </summary>
        protected static Mailman mailman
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
        /// Gets the total number of viruses cleaned from the spool
        /// </summary>
        public static long VirusCount
        {
            get
            {
                return virusCount;
            }
        }

        /// <summary>
        /// Gets the number of active Clam connections
        /// </summary>
        public static long ClamActiveConnections
        {
            // Returns the int counter widened to long.
            get { return clamActiveConnections; }
        }

        /// <summary>
        /// Gets the number of new Clam connections
        /// </summary>
        public static long ClamNewConnections
        {
            get { return clamNewConnections; }
        }

        /// <summary>
        /// Gets the number of failed Clam connections
        /// </summary>
        public static long ClamFailedConnections
        {
            get { return clamFailedConnections; }
        }
        #endregion

        #region constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public SpamCheckQueueWorkSession(MessageQueueWorkItem workItem, Log log)
        {
            // The log may be null, and every logging call in this class checks for that before
            // writing.
            this.workItem = workItem;
            this.log = log;
        }
        #endregion

        /// <summary>
        /// Runs spam checks and virus checks.
        /// </summary>
        public void DoChecks() {
            // The stages run in a set order: ClamD, then command line, then spam. A false from
            // DoClamDCheck means Clam found a virus and the file was deleted. A false from
            // DoCommandLineChecks means the file is gone. Either one skips the later stages.
            try {
                if (trace && this.log != null) this.log.Add(string.Format("[{0}] Starting ClamD Check", this.workItem.spoolMessage.ID), LogLevels.Critical);
                bool status = this.DoClamDCheck();

                if (trace && this.log != null) this.log.Add(string.Format("[{0}] ClamD Check Completed.  Starting Command Line Checks.", this.workItem.spoolMessage.ID), LogLevels.Critical);
                if (status)
                {
                    status = this.DoCommandLineChecks();
                }

                if (trace && this.log != null) this.log.Add(string.Format("[{0}] Command Line Checks Completed.  Starting Spam Checks.", this.workItem.spoolMessage.ID), LogLevels.Critical);
                if (status)
                {
                    this.DoSpamChecks();
                }

                if (trace && this.log != null) this.log.Add(string.Format("[{0}] Spam Checks Completed.", this.workItem.spoolMessage.ID), LogLevels.Critical);
            }
            catch (Exception ex) {
                // Only the exception message is logged here, not the stack trace, and the
                // exception is not rethrown.
                string logText = string.Format("[{0}] Exception: {1}", this.workItem.spoolMessage.ID, ex.Message);
                if (this.log != null)
                    this.log.Add(logText, LogLevels.Critical);
            }
            finally {
                // A finally block runs on every exit path, so subscribers get the work item back
                // even after an exception.
                if (completionHandler != null)
                    completionHandler(workItem);
            }
        }

        private void DoSpamChecks()
        {
            try
            {
                SpoolMessage spoolMessage = workItem.spoolMessage;

                string skipReason = "";
                // The skip rules are checked before a SpamCheckSession is built, so a skipped
                // message never creates one.
                if (SkipSpamCheck(spoolMessage, out skipReason))
                {
                    if (this.log != null)
                        this.log.Add(string.Format("[{0}] Skipping spam checks: {1}", spoolMessage.ID, skipReason), LogLevels.Debug);

                    return;
                }

                // If the session's check list is empty, the method returns without changing the
                // header file.
                SpamCheckSession s = new SpamCheckSession(this.workItem.spoolMessage);
                
                //spam checks not enabled
                if (s.checkList.Count == 0) return;

                s.Log = this.log;
                s.Check();

                // Each result becomes one name/value header pair, in the same order. For example,
                // three results give a three-element array that is added in a single call.
                SpamCheckResult[] results = s.Results;
                SpoolHeaderKeyValuePair[] hPairs = new SpoolHeaderKeyValuePair[results.Length];
                for (int i = 0; i < results.Length; i++)
                    hPairs[i] = new SpoolHeaderKeyValuePair(results[i].name, results[i].result);

                spoolMessage.HeaderFile.AddSpamCheckResults(hPairs);
            }
            catch (Exception ex) {
                // Exceptions are logged and swallowed, so DoChecks still goes on to its final
                // trace line and the completion call.
                string logText = string.Format("[{0}] Exception: {1}", this.workItem.spoolMessage.ID, ex.Message);
                if (this.log != null)
                    this.log.Add(logText, LogLevels.Critical);
            }
        }

        /// <summary>
        /// The tests run in order and the first match wins: no local recipients, an intra-domain
        /// sender when that setting is on, an authenticated submission, or a permanently
        /// whitelisted sender IP when that setting is on. skipReason stays "" whenever the method
        /// returns false.
        /// </summary>
        private bool SkipSpamCheck(SpoolMessage spoolMessage, out string skipReason)
        {
            skipReason = "";

            //check if there are any local recipients for this message
            if (spoolMessage.LocalRecipients.Count == 0)
            {
                skipReason = "No local recipients";
                return true;
            }

            // Locality is judged from the header file's return path, not from the authenticated
            // user.
            bool isLocal = mailman.IsLocalAddress(spoolMessage.HeaderFile.ReturnPath);

            //check if we skip intra-domain filtering
            if (mailman.settings.skipIntraDomainSpamFiltering && isLocal)
            {
                skipReason = "Intra-domain email";
                return true;
            }

            //check if message comes from authentication
            if (spoolMessage.HeaderFile.IsAuthenticated)
            {
                skipReason = "User authenticated";
                return true;
            }

            //if we skip these records
            if (mailman.settings.skipSmtpWhiteListedIPSpamCheck && mailman.settings.AccessManagers_Smtp.IsPermanentlyWhiteListed(spoolMessage.Message.Header.SendersIP))
            {
                skipReason = "Whitelisted IP";
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns false only when Clam reports a virus. A disabled check, a scanner error and a
        /// thrown exception all return true, so the message moves on to the later stages.
        /// </summary>
        private bool DoClamDCheck()
        {
            SpoolMessage spoolMessage = workItem.spoolMessage;

            // clamd anti-virus checking
            if (mailman.settings.spamCheckClamDEnabled)
            {
                try
                {
                    // The active count goes up before the client is built and comes down in
                    // finally, so it tracks scans in progress even when one throws.
                    Interlocked.Increment(ref clamActiveConnections);
                    ClamDClient cs = new ClamDClient(spoolMessage.MessageFilePath);
                    // The remote setting selects CheckStream, and any other setting uses
                    // CheckScan.
                    if (mailman.settings.spamCheckClamDRemote)
                        cs.CheckStream();
                    else
                        cs.CheckScan();

                    // An errored result is counted here and then still falls through to the virus
                    // test below.
                    if (cs.result.errored)
                    {
                        if (this.log != null)
                            this.log.Add(string.Format("[{0}] Unable to run Clam virus checks: {1}", spoolMessage.ID, cs.result.errorText), LogLevels.Error);

                        Interlocked.Increment(ref clamFailedConnections);
                        if (mailman.IsEnterprise)
                            PerfCounterHelper.IncrementCounter("ClamAV Failed Connections");
                    }
                    else
                    {
                        Interlocked.Increment(ref clamNewConnections);
                        if(mailman.IsEnterprise)
	                        PerfCounterHelper.IncrementCounter("ClamAV New Connections");
                    }

                    // found a virus in this message - do not allow delivery
                    if (cs.result.virus)
                    {
                        // One event 10016 is fired per recipient, local recipients first and then
                        // remote ones. Each firing swallows its own exceptions so that one failure
                        // neither stops the others nor prevents the deletion.
                        foreach (LocalRecipient rcpt in spoolMessage.LocalRecipients)
                        {
                            try
                            {
                                List<EventArgument> eventArgs = new List<EventArgument>();
                                eventArgs.Add(new EventArgumentString("fromaddress", spoolMessage.HeaderFile.ReturnPath));
                                eventArgs.Add(new EventArgumentString("toaddress", rcpt.RecipientAddress));
                                eventArgs.Add(new EventArgumentString("filename", spoolMessage.FileName));
                                eventArgs.Add(new EventArgumentString("virusname", cs.result.virusName));
                                eventArgs.Add(new EventArgumentString("subject", spoolMessage.Message.Header["subject"]));
                                mailman.eventManager.FireEvent(10016, eventArgs);
                            }
                            catch
                            {
                            }
                        }

                        foreach (RemoteRecipient rcpt in spoolMessage.RemoteRecipients)
                        {
                            try
                            {
                                List<EventArgument> eventArgs = new List<EventArgument>();
                                eventArgs.Add(new EventArgumentString("fromaddress", spoolMessage.HeaderFile.ReturnPath));
                                eventArgs.Add(new EventArgumentString("toaddress", rcpt.RecipientAddress));
                                eventArgs.Add(new EventArgumentString("filename", spoolMessage.FileName));
                                eventArgs.Add(new EventArgumentString("virusname", cs.result.virusName));
                                eventArgs.Add(new EventArgumentString("subject", spoolMessage.Message.Header["subject"]));
                                mailman.eventManager.FireEvent(10016, eventArgs);
                            }
                            catch
                            {
                            }
                        }

                        // Statistics are recorded while the message details are still at hand,
                        // before the file is removed.
                        ReportVirus(spoolMessage);

                        // Deleting the spool file keeps the message from being delivered. The
                        // false return then stops the command-line and spam stages.
                        if (System.IO.File.Exists(spoolMessage.MessageFilePath))
                            System.IO.File.Delete(spoolMessage.MessageFilePath);
                        if (this.log != null)
                            this.log.Add(string.Format("[{0}] This message has been deleted because Clam found the following virus: {1}", spoolMessage.ID, cs.result.virusName), LogLevels.Error);

                        return false;
                    }
                }
                catch (Exception ex)
                {
                    string logText = string.Format("[{0}] Exception: {1}", this.workItem.spoolMessage.ID, ex.Message);
                    if (this.log != null)
                        this.log.Add(logText, LogLevels.Critical);
                }
                finally
                {
                    // Balances the increment above on every path through the try.
                    Interlocked.Decrement(ref clamActiveConnections);
                }
            }
            return true;
        }

        /// <summary>
        /// Both external programs may run one after the other, and their outcome is not inspected
        /// directly. Afterwards, only the existence of the message file decides whether processing
        /// continues.
        /// </summary>
        private bool DoCommandLineChecks()
        {
            SpoolMessage spoolMessage = workItem.spoolMessage;

            // Anti-virus
            if (mailman.settings.virusCommandEnabled)
            {
                // The scanner's command comes from virusCommandPath, while RunExe reads its
                // command from a separate setting.
                RunCommandAV(spoolMessage, mailman.settings.virusCommandPath);
            }

            if(mailman.settings.runExecutableOnSpoolMessages)
            {
                RunExe(spoolMessage);
            }

            // Couldn't find the file - probably deleted as a virus - possibly a bad virus scanner that could kill all good messages with one dll refernece mistake
            if (!System.IO.File.Exists(spoolMessage.MessageFilePath))
            {
                if (this.log != null)
                    this.log.Add(string.Format("[{0}] This message no longer exists in the spool", spoolMessage.ID), LogLevels.Error);

                return false;
            }

            return true;
        }

        /// <summary>
        /// Adds one to the virus total, then records one VirusedConnections stat for the sender and
        /// one for each local recipient. The sender is the authenticated user if set, otherwise the
        /// return path, otherwise nobody. For example, an authenticated user with two local
        /// recipients gives three domain stats and three user stats.
        /// </summary>
        private void ReportVirus(SpoolMessage spoolMessage)
        {
            virusCount++;
            if (mailman.IsEnterprise)
                PerfCounterHelper.IncrementCounter("Virus Count");
            string authenticatedUser = spoolMessage.HeaderFile.AuthenticatedUser;
            string returnPath = spoolMessage.HeaderFile.ReturnPath;
            string returnPathDomain = "";
            // Trimming first means a value made only of whitespace counts as absent, so the code
            // falls through to the return path.
            if (authenticatedUser.Trim().Length > 0)
            {
                // The domain stat uses the value returned by Parser.StripDomain, while the user
                // stat uses the full address.
                returnPathDomain = Parser.StripDomain(authenticatedUser);

                mailman.AddDomainStat(returnPathDomain, DomainStatType.VirusedConnections, 1);
                mailman.AddUserStat(authenticatedUser, UserStatType.VirusedConnections, 1);
            }
            else if (returnPath.Trim().Length > 0)
            {
                returnPathDomain = Parser.StripDomain(returnPath);
                mailman.AddDomainStat(returnPathDomain, DomainStatType.VirusedConnections, 1);
                mailman.AddUserStat(returnPath, UserStatType.VirusedConnections, 1);
            }

            foreach (LocalRecipient rcpt in spoolMessage.LocalRecipients)
            {
                // Recipient stats use the recipient's DomainName property rather than parsing the
                // address.
                mailman.AddDomainStat(rcpt.DomainName, DomainStatType.VirusedConnections, 1);
                mailman.AddUserStat(rcpt.RecipientAddress, UserStatType.VirusedConnections, 1);
            }
        }

        /// <summary>
        /// Executes an anti-virus command line utility and determines the results.
        /// </summary>
        /// <param name="spoolMessage"></param>
        /// <param name="path"></param>
        private void RunCommandAV(SpoolMessage spoolMessage, string path)
        {
            try
            {
                // Failures while building or starting the executable are caught below. Errors
                // raised during the run arrive through errorEvent instead.
                SpoolExecutable se = new SpoolExecutable(spoolMessage, path);
                se.errorEvent += RunCommandAV_errorEvent;
                se.logEvent += RunCommandAV_logEvent;
                se.Run();
            }
            catch (Exception ex)
            {
                // The message ID is argument {2} but is printed first, followed by the message and
                // then the stack trace.
                string logText = string.Format("[{2}] CommandLine AV Exception: {0}\r\n{1}", ex.Message, ex.StackTrace, spoolMessage.ID);
                if (this.log != null) this.log.Add(logText, LogLevels.Critical);
            }
        }

        /// <summary>
        /// Uses the same text and Critical level as the catch block in RunCommandAV, so both kinds
        /// of failure look alike in the log.
        /// </summary>
        private void RunCommandAV_errorEvent(SpoolMessage spoolMessage, Exception ex)
        {
            if (this.log != null)
                this.log.Add(string.Format("[{2}] CommandLine AV Exception: {0}\r\n{1}", ex.Message, ex.StackTrace, spoolMessage.ID), LogLevels.Critical);
        }

        /// <summary>
        /// Output from the scanner is logged at Spam level, prefixed with the message ID.
        /// </summary>
        private void RunCommandAV_logEvent(SpoolMessage spoolMessage, string logText)
        {
            if (this.log != null)
                this.log.Add(string.Format("[{0}] {1}", spoolMessage.ID, logText), LogLevels.Spam);
        }

        /// <summary>
        /// Works like RunCommandAV but takes its command line from spoolExecutableCmdLine and
        /// labels its log entries "Exe".
        /// </summary>
        private void RunExe(SpoolMessage spoolMessage)
        {
            try{
                // Any change this program makes to the spool file is seen only by the existence
                // check in DoCommandLineChecks.
                SpoolExecutable se = new SpoolExecutable(spoolMessage, mailman.settings.spoolExecutableCmdLine);
                se.errorEvent += spoolExe_errorEvent;
				se.logEvent += spoolExe_logEvent;
                se.Run();
            }
            catch(Exception ex){
                if (this.log != null)
					this.log.Add(string.Format("[{2}] CommandLine Exe Exception: {0}\r\n{1}", ex.Message, ex.StackTrace, spoolMessage.ID), LogLevels.Critical);
            }
        }

		/// <summary>
		/// Logs an error raised during the executable's run, with its stack trace, at Critical
		/// level.
		/// </summary>
		private void spoolExe_errorEvent(SpoolMessage spoolMessage, Exception ex)
		{
			if (this.log != null)
				this.log.Add(string.Format("[{2}] CommandLine Exe Exception: {0}\r\n{1}", ex.Message, ex.StackTrace, spoolMessage.ID), LogLevels.Critical);
		}
        
		/// <summary>
		/// Passes the executable's log text through at Spam level, prefixed with the message ID.
		/// </summary>
		private void spoolExe_logEvent(SpoolMessage spoolMessage, string logText)
        {
            if(this.log != null)
				this.log.Add(string.Format("[{0}] {1}", spoolMessage.ID, logText), LogLevels.Spam);
        }
    }
}
