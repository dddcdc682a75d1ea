using System;
using System.Collections;
using System.Text;
using System.Threading;

using EvbeDex.ZallaLio;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.MailStore.Sharing;
using EvbeDex.ZallaLio.MailStore.Stats;
using EvbeDex.ZallaLio.GroupFileAccess;
using EvbeDex.ZallaLio.Utilities;

namespace TcpServerLib {
	#region IMAPSession
    /// <summary>
    /// One instance serves exactly one client connection; nothing here is shared between instances
    /// except the static idle counter.
    /// </summary>
    public class IMAPSession : TcpSession {
        /// <summary>
        /// Empty until LOGIN succeeds; DomainName, the User property and the stats all derive from
        /// this value, so they are meaningless before authentication.
        /// </summary>
        string userName = "";
        /// <summary>
        /// Inactivity limit in milliseconds, compared against Environment.TickCount differences;
        /// the constructor always overwrites this default with the configured minutes times 60000.
        /// </summary>
        int commandTimeout = 1800000; //1800 seconds = 30 minutes
        /// <summary>
        /// Holds the tag of the IDLE command that is in progress, because the completion reply sent
        /// when DONE arrives must carry that original tag rather than any new one.
        /// </summary>
        string idleTag = "";

        /// <summary>
        /// The three stat counters only know which user and domain to charge after SetStatsUser
        /// runs during a successful LOGIN.
        /// </summary>
        public TcpSessionStat bandwidthStat = new TcpSessionStat(DomainStatType.ImapInBandwidth,UserStatType.ImapInBandwidth);
        public TcpSessionStat badCommandStat = new TcpSessionStat(DomainStatType.ImapBadCommands, UserStatType.ImapBadCommands);
        public TcpSessionStat terminationStat = new TcpSessionStat(DomainStatType.ImapTerminations, UserStatType.ImapTerminations);

        #region Bandwidth Stat Member
        /// <summary>
        /// Called by the base session with a byte count; the count always goes to the per-user and
        /// per-domain stat, and also to a performance counter on enterprise installations.
        /// </summary>
        protected override void ReportBandwidth(int bandwidthUsage) {           
        	bandwidthStat.UpdateStat(bandwidthUsage);
        	if (mailman.IsEnterprise)
                PerfCounterHelper.IncrementCounter("IMAP In Bandwidth", bandwidthUsage);
        }
        #endregion

        #region Termination Stat member
        /// <summary>
        /// Counts sessions the server ends on its own, such as an inactivity timeout or too many
        /// bad commands; a normal LOGOUT never calls this.
        /// </summary>
        private void ReportTermination() {
            terminationStat.UpdateStat(1);
            if (mailman.IsEnterprise)
                PerfCounterHelper.IncrementCounter("IMAP Terminations");
        }
        #endregion

        #region SetStatsUser
        /// <summary>
        /// Derives the domain from the full login name and points all three stats at the same user
        /// and domain, so their figures aggregate consistently.
        /// </summary>
        public void SetStatsUser(string user) {
            string domain = EvbeDex.Common.Parser.StripDomain(user);
            bandwidthStat.SetUserAndDomainToReportTo(user, domain);
            badCommandStat.SetUserAndDomainToReportTo(user, domain);
            terminationStat.SetUserAndDomainToReportTo(user, domain);
        }
        #endregion

        /// <summary>
        /// Cache for DomainName, filled lazily from userName on first use.
        /// </summary>
        string domainName = "";
        /// <summary>
        /// Null until ValidateUser obtains it through RequestMailbox; several handlers and both
        /// cleanup paths check for null before using it.
        /// </summary>
        MailboxManager mailboxManager;
        Mailman mailman;
        Mailbox _selectedMailbox = null;
        /// <summary>
        /// Moves from NonAuthenticated to Authenticated (LOGIN), to Selected (SELECT/EXAMINE), back
        /// to Authenticated (CLOSE or a failed reselect), and to Logout; every handler gates on it.
        /// </summary>
        IMAP.ServerStateType serverState;
        /// <summary>
        /// Shared scratch flag: GetMailbox resets it to false and GetSharedMailbox may set it, so
        /// any code that only probes a mailbox must save and restore it around the call.
        /// </summary>
        bool isMailboxReadOnly;
        /// <summary>
        /// Never reset during the session; BadCommand compares it with the configured maximum.
        /// </summary>
        int badCommandCount;
        /// <summary>
        /// Environment.TickCount at the last client activity; updated on every received line and
        /// during streamed FETCH output.
        /// </summary>
        int lastCommandTime;
        /// <summary>
        /// Lazily loaded cache behind the User property.
        /// </summary>
        User user;
        /// <summary>
        /// Lazily loaded cache behind the Domain property.
        /// </summary>
        Domain domain;
        /// <summary>
        /// Serialises command execution between ProcessAsyncData and the background threads started
        /// for large FETCH or UID work, so their replies do not interleave on the socket.
        /// </summary>
        public object AsyncLockObj = new object();

        #region selectedMailbox
        /// <summary>
        /// Wraps _selectedMailbox so that changing the selection also moves the three IDLE
        /// notification delegates from the old mailbox to the new one.
        /// </summary>
        private Mailbox selectedMailbox {
            get {
                return _selectedMailbox;
            }

            set {
                // Detaching first means a session never receives EXISTS/EXPUNGE/FLAGS
                // notifications for a mailbox it has left; assigning null just detaches.
                if (_selectedMailbox != null) {
                    _selectedMailbox.RemoveIdleNewMessageDelegate(IdleNewMessageDelegate);
                    _selectedMailbox.RemoveIdleExpungeDelegate(IdleExpungeDelegate);
                    _selectedMailbox.RemoveIdleStatusDelegate(IdleStatusDelegate);
                }

                _selectedMailbox = value;

                // Delegates are attached only when IDLE is enabled in settings, so with IDLE off
                // no mailbox ever calls back into this session.
                if (_selectedMailbox != null && mailman.settings.imapIdle) {
                    _selectedMailbox.AddIdleExpungeDelegate(IdleExpungeDelegate);
                    _selectedMailbox.AddIdleNewMessageDelegate(IdleNewMessageDelegate);
                    _selectedMailbox.AddIdleStatusDelegate(IdleStatusDelegate);
                }
            }
        }
        #endregion


		#region Constructor
        /// <summary>
        /// Runs when the connection is accepted and greets at once, because an IMAP client waits
        /// for the untagged OK before sending anything.
        /// </summary>
        public IMAPSession(TcpSessionSettings sessionSettings)
            : base(sessionSettings) {
            mailman = Mailman.Get();

            // Converts the configured minutes into milliseconds, e.g. 30 minutes gives 1,800,000.
            commandTimeout = mailman.settings.imapCommandIdleTimeoutInMinutes * 60000;

            // The built-in greeting text is used whenever the configured hello message is empty or
            // only whitespace; otherwise the trimmed setting replaces it.
            string helloString = "ZallaLio";
            if (mailman.settings.imapHelloMessage.Trim().Length > 0) {
                helloString = mailman.settings.imapHelloMessage.Trim();
            }

            SendData(string.Format("* OK IMAP4rev1 {0}\r\n", helloString));

            if (mailman.IsEnterprise)
                PerfCounterHelper.IncrementCounter("IMAP New Connections");
        }
        #endregion


		#region StartAsyncProcessing - Called when a connection comes in
        /// <summary>
        /// Entry point for the asynchronous mode: sets the initial state, logs, raises the open
        /// event and starts the inactivity clock that CheckAndPerformTimeOut reads.
        /// </summary>
        public override void StartAsyncProcessing() {
            serverState = IMAP.ServerStateType.NonAuthenticated;

            if (log != null)
                log.Add(string.Format("[{0}][{1}] connected at {2}", connectedIP, sessionID, DateTime.Now), LogLevels.IMAPPOP3_Connections);

            if (clientConnectionOpenedEvent != null)
                clientConnectionOpenedEvent(sessionID);
            
            lastCommandTime = Environment.TickCount;
        }
		#endregion

		#region EndAsyncProcessing - Called when all data has been processed and the transmission ends
        /// <summary>
        /// Final cleanup for the asynchronous mode, after the base session has stopped delivering
        /// data.
        /// </summary>
        public override void EndAsyncProcessing() {
            if (clientConnectionClosedEvent != null)
                clientConnectionClosedEvent(sessionID);

            // The socket is closed before mailbox state is saved, so no further command can arrive
            // while the save runs.
            clientSocket.Close();

            // Save any mailbox state here since the client may have dropped connection
            // instead of logging out properly
            if (mailboxManager != null) {
            	// Removing the ping handler is attempted inside its own try, so a failure there
            	// cannot prevent the save and release that follow.
            	try {
                	mailboxManager.sessionPingEvent -= new SessionPingDelegate(this.MailboxPingHandler);
            	} catch {}
                // Order matters: state is persisted, then in-memory data is freed, then this
                // session's access is released so other sessions can use the mailbox.
                mailboxManager.Save();
                mailboxManager.FreeMemory();
                mailboxManager.ReleaseAccess(sessionID);
            }

            if (log != null)
                log.Add(string.Format("[{0}][{1}] disconnected at {2}", connectedIP, sessionID, DateTime.Now), LogLevels.IMAPPOP3_Connections);
            
            // Clearing the flag through the property decrements the process-wide idle counter if
            // this session was idling; a direct field write would leave the counter too high.
            isIdling = false;
            // Assigning null through the property detaches the IDLE delegates from the mailbox.
            selectedMailbox = null;

            // Flushes whatever the three stats have accumulated since their last report.
            this.terminationStat.DoFinalReport();
            this.badCommandStat.DoFinalReport();
            this.bandwidthStat.DoFinalReport();
        }
		#endregion

		#region StartProcessing - Called when a connection comes in
        /// <summary>
        /// Synchronous mode: this thread owns the connection and polls the socket until LOGOUT, a
        /// timeout, an exception or disconnection.
        /// </summary>
        public override void StartProcessing() {
            // Set only when a LOGOUT line is seen in the current batch.
            bool quit = false;

            try {
                serverState = IMAP.ServerStateType.NonAuthenticated;

                if (log != null)
                    log.Add(string.Format("[{0}][{1}] connected at {2}", connectedIP, sessionID, DateTime.Now), LogLevels.IMAPPOP3_Connections);

                lastCommandTime = Environment.TickCount;
                while (clientSocket.Connected) {

                    // When data is waiting, one line is read; otherwise the idle branch below
                    // checks the timeout and sleeps.
                    if (clientSocket.Available > 0) {
                        string rawData;
                        // Reads up to one line, waiting at most commandTimeout; a null result is
                        // reported through errorEvent rather than treated as a command.
                        ReadLineFromSocket(commandTimeout, out rawData);                        
                        if (rawData != null) {
                            //Remove the trailing line terminating characters
                            if (rawData.EndsWith("\r\n"))
                                rawData = rawData.Substring(0, rawData.Length - 2);

                            //Normalize the line terminating character sequence
                            string data = rawData.Replace("\r\n", "\r");
                            string tag, command, argsText;

                            //Read tagged command one per line
                            foreach (string commandLine in data.Split('\r')) {
                                if (clientCommandEvent != null)
                                    clientCommandEvent(sessionID, commandLine);

                                // The raw line is also passed to clientCommandEvent just before
                                // this, so observers see it exactly as received.
                                ParseCommand(commandLine, out tag, out command, out argsText);
                                //Here is where the client explicitly stopped the IDLE state by
                                //sending DONE (as opposed to suddenly closing the connection.)

                                if (commandLine.ToUpperInvariant() == "DONE") {
                                    command = "DONE";
                                }
                                ProcessCommand(tag, command, argsText);

                                // The remaining lines of the same batch are still processed before
                                // the loop breaks.
                                if (command.ToUpperInvariant() == "LOGOUT") {
                                    quit = true;
                                }
                            }

                            if (quit == true) {
                                break;
                            }
                        } else {
                            if (errorEvent != null)
                                errorEvent(new Exception("Client command is null. connectedIP = " + connectedIP));
                        }
                        // Any read, even one that returned null, counts as activity and restarts
                        // the inactivity clock.
                        lastCommandTime = Environment.TickCount;

                    } else {
                        // Example: with a 1,800,000 ms timeout and the last command at tick
                        // 10,000, the session is closed on the first idle pass after tick
                        // 1,810,000.
                        if (Environment.TickCount > lastCommandTime + commandTimeout) {
                            SendData("* Session timeout, Server signing off\r\n");
                            ReportTermination();
                            break;
                        } 
                    
                        // A 30 ms sleep keeps the polling loop from spinning a CPU core while the
                        // client is quiet.
                        Thread.Sleep(30);
                    }//end 'else' no commands. Housekeeping time!
                }//end client Connected
            } catch (Exception exp) {
                if (errorEvent != null)
                    errorEvent(exp);

                if (log != null)
                    log.Add(string.Format("[{0}][{1}] Exception: {2}\r\n{3}", connectedIP, sessionID, exp.Message, exp.StackTrace), LogLevels.Exceptions);
            } finally {

                if (clientConnectionClosedEvent != null)
                    clientConnectionClosedEvent(sessionID);

                clientSocket.Close();

                // Save any mailbox state here since the client may have dropped connection
                // instead of logging out properly
                if (mailboxManager != null) {
                    mailboxManager.Save();
                    mailboxManager.FreeMemory();
                    mailboxManager.ReleaseAccess(sessionID);
                }

                if (log != null)
                    log.Add(string.Format("[{0}][{1}] disconnected at {2}", connectedIP, sessionID, DateTime.Now), LogLevels.IMAPPOP3_Connections);

                isIdling = false;

                selectedMailbox = null;

            }
        }
		#endregion

        #region CheckAndPerformTimeOut
        /// <summary>
        /// Polled by the base session in asynchronous mode; returning true closes the connection.
        /// </summary>
        public override bool CheckAndPerformTimeOut() {
            if (Environment.TickCount > lastCommandTime + commandTimeout)
            {
                SendData("* Session timeout, Server signing off\r\n");
                ReportTermination();
                return true;//Time-out the connection, it's dead
            } 
            
            // Returns the quit field, so LOGOUT handled elsewhere or reaching the bad-command
            // limit also closes the connection at the next poll.
            return quit;
        }
        #endregion

        #region ProcessAsyncData
        /// <summary>
        /// Handles one buffer of received bytes in asynchronous mode; returning true tells the
        /// caller to end the session.
        /// </summary>
        public override bool ProcessAsyncData(byte[] memStream) {
            // Any received data resets the inactivity clock, even data that turns out to hold no
            // valid command.
            lastCommandTime = Environment.TickCount;

            string tag, command, argsText;
            // Decodes with Encoding.Default, i.e. the system's default code page, so characters
            // outside it may not survive decoding.
            string rawData = Encoding.Default.GetString(memStream);
            //Remove the trailing line terminating characters
            if (rawData.EndsWith("\r\n"))
                rawData = rawData.Substring(0, rawData.Length - 2);

            //Normalize the line terminating character sequence
            string data = rawData.Replace("\r\n", "\r");

            //Read tagged command one per line
            foreach (string commandLine in data.Split('\r')) {
                ParseCommand(commandLine, out tag, out command, out argsText);

                //Here is where the client explicitly stopped the IDLE state by
                //sending DONE (as opposed to suddenly closing the connection.)
                if (commandLine.ToUpperInvariant() == "DONE") {
                    command = "DONE";
                }

                if (log != null) {
                    // For LOGIN the last space-separated token, the password, is masked before
                    // logging, e.g. "a1 LOGIN bob secret" is logged as "a1 LOGIN bob XXXX".
                    if (command.ToUpperInvariant() == "LOGIN") {

                        string[] commandLineSplit = commandLine.Split(' ');
                        commandLineSplit[commandLineSplit.Length - 1] = "XXXX";
                        String s = string.Join(" ", commandLineSplit);

                        log.Add(string.Format("[{0}][{1}] command: {2}", connectedIP, sessionID, s), LogLevels.Debug1);
                    } else {
                        log.Add(string.Format("[{0}][{1}] command: {2}", connectedIP, sessionID, commandLine), LogLevels.Debug1);
                    }
                }

                // The lock is taken per command line; when a command asks to end the session, the
                // method returns at once and later lines in the same buffer are never processed.
                lock (AsyncLockObj) {
                    if (ProcessAsyncCommand(tag, command, argsText))
                        return true;
                }
            }//end tagged command one per line

            return false;
        }
        #endregion

        #region IdleExpungeDelegate
        /// <summary>
        /// Called by the selected mailbox when messages are expunged; returning false tells the
        /// mailbox the session has timed out, and the delegates are also detached here.
        /// </summary>
        public bool IdleExpungeDelegate(ArrayList expungedItems) {
            // Any exception, for example a failed socket write, detaches all three delegates but
            // still returns true.
            try {
                if (Environment.TickCount > lastCommandTime + commandTimeout) {
                    if (_selectedMailbox != null) {
                        _selectedMailbox.RemoveIdleNewMessageDelegate(IdleNewMessageDelegate);
                        _selectedMailbox.RemoveIdleExpungeDelegate(IdleExpungeDelegate);
                        _selectedMailbox.RemoveIdleStatusDelegate(IdleStatusDelegate);
                    }
                
                    return false;//Session has timed out...stop sending messages
                }

                //Not idling D:   Go away, and stop asking!
                if (isIdling == false) return true;
                // IDLE may have been disabled in settings after the delegate was attached; the
                // event is then ignored.
                if (!mailman.settings.imapIdle) return true;

                ArrayList imapExpungeEventMessages = new ArrayList();

                //I catch the reset mailbox here... ( give the off chance that this is still an idle. )
                if (selectedMailbox != null)
                {
                    // Each expunged sequence number becomes its own line, e.g. items 3 and 5
                    // produce "* 3 EXPUNGE" and "* 5 EXPUNGE".
                    foreach (int expungeItem in expungedItems)
                    {
                        imapExpungeEventMessages.Add(string.Format("* {0} EXPUNGE\r\n", expungeItem.ToString() ));
                    }
                }

                SendData(imapExpungeEventMessages);
            }
            catch {
                if (_selectedMailbox != null) {
                    _selectedMailbox.RemoveIdleNewMessageDelegate(IdleNewMessageDelegate);
                    _selectedMailbox.RemoveIdleExpungeDelegate(IdleExpungeDelegate);
                    _selectedMailbox.RemoveIdleStatusDelegate(IdleStatusDelegate);
                }
            }
            return true;
        }

        #endregion

        #region IdleStatusDelegate
        /// <summary>
        /// Called by the mailbox with the messages whose flags changed; it follows the same timeout
        /// and detach rules as IdleExpungeDelegate.
        /// </summary>
        public bool IdleStatusDelegate(MessageID[] idList) {
            try {
                if (Environment.TickCount > lastCommandTime + commandTimeout) {
                    if (_selectedMailbox != null) {
                        _selectedMailbox.RemoveIdleNewMessageDelegate(IdleNewMessageDelegate);
                        _selectedMailbox.RemoveIdleExpungeDelegate(IdleExpungeDelegate);
                        _selectedMailbox.RemoveIdleStatusDelegate(IdleStatusDelegate);
                    }

                    return false;//Session has timed out...stop sending messages
                }

                //Not idling D:   Go away, and stop asking!
                if (isIdling == false) return true;
                if (!mailman.settings.imapIdle) return true;

                ArrayList imapEvents = new ArrayList();
                // FetchDataItems writes the "* n FETCH (FLAGS ...)" lines straight to the socket,
                // so the returned list is always empty and nothing more needs sending.
                FetchDataItems(idList, new string[] { "FLAGS" }, out imapEvents);
        }
            catch {
                if (_selectedMailbox != null) {
                    _selectedMailbox.RemoveIdleNewMessageDelegate(IdleNewMessageDelegate);
                    _selectedMailbox.RemoveIdleExpungeDelegate(IdleExpungeDelegate);
                    _selectedMailbox.RemoveIdleStatusDelegate(IdleStatusDelegate);
                }
            }
            return true;
        }

        #endregion

        #region IdleNewMessageDelegate
        /// <summary>
        /// Called by the mailbox when new mail arrives; it follows the same timeout and detach
        /// rules as the other IDLE delegates.
        /// </summary>
        public bool IdleNewMessageDelegate() {
            try {
                if (Environment.TickCount > lastCommandTime + commandTimeout) {
                    if (_selectedMailbox != null) {
                        _selectedMailbox.RemoveIdleNewMessageDelegate(IdleNewMessageDelegate);
                        _selectedMailbox.RemoveIdleExpungeDelegate(IdleExpungeDelegate);
                        _selectedMailbox.RemoveIdleStatusDelegate(IdleStatusDelegate);
                    }

                    return false;//Session has timed out...stop sending messages
                }

                if (isIdling == false) return true;

                ArrayList imapNewMessageEvents = new ArrayList();

                if (selectedMailbox != null) {
                    // Reports the current total and recent counts so the idling client can tell
                    // new messages arrived, e.g. "* 13 EXISTS" then "* 1 RECENT".
                    imapNewMessageEvents.Add(string.Format("* {0} EXISTS\r\n", selectedMailbox.MessageArr.Count.ToString()));
                    imapNewMessageEvents.Add(string.Format("* {0} RECENT\r\n", selectedMailbox.GetRecentCount().ToString()));
                }

                SendData(imapNewMessageEvents);
            }
            catch {
                if (_selectedMailbox != null) {
                    _selectedMailbox.RemoveIdleNewMessageDelegate(IdleNewMessageDelegate);
                    _selectedMailbox.RemoveIdleExpungeDelegate(IdleExpungeDelegate);
                    _selectedMailbox.RemoveIdleStatusDelegate(IdleStatusDelegate);
                }
            }
            return true;
        }

        /// <summary>
        /// Static, so it counts idling sessions across the whole process; CAPABILITY and IDLE
        /// compare it with the configured connection limit, and the setter below changes it with
        /// Interlocked.
        /// </summary>
        static int idleImapCount = 0;

        bool _isIdling = false;
        /// <summary>
        /// The setter changes the global counter only on a real transition, so setting false twice
        /// does not decrement twice.
        /// </summary>
        private bool isIdling {
            get {
                return _isIdling;
            }

            set {
                if (_isIdling != value) {
                    if (value == false) {
                        System.Threading.Interlocked.Decrement(ref idleImapCount);
                    } else {
                        System.Threading.Interlocked.Increment(ref idleImapCount);
                    }
                }

                _isIdling = value;
            }
        }
        #endregion

        #region ProcessAsyncCommand
        /// <summary>
        /// Asynchronous-mode dispatcher; a true return makes ProcessAsyncData stop and the session
        /// close.
        /// </summary>
        private bool ProcessAsyncCommand(string tag, string command, string argsText) {
            // The blacklist is checked on every command without incrementing its count, so a
            // client blacklisted mid-session is cut off at its next command.
            if (mailman.settings.AccessManagers_Imap.IsBlackListedNoIncrement(connectedIP))
            {
                return true;
            }

            // All three parts are empty only for a blank line or a line without a space other than
            // DONE; such a line is skipped and does not count as a bad command.
            if (tag.Length == 0 && command.Length == 0 && argsText.Length == 0) return quit; //Seems to break if we try to parse and command is blank!

            command = command.ToUpperInvariant();

            // During IDLE every command except DONE is silently ignored, and nothing is counted as
            // bad.
            if (isIdling) {
                if (command.ToUpperInvariant() == "DONE") {
                    EndIDLE();
                } 
                //Ignore all commands until DONE
                return quit;
            }              
            
            //Process command
            switch (command.ToUpperInvariant()) {
                case "CAPABILITY":
                    CAPABILITY(tag, argsText);
                    break;

                case "NOOP":
                    NOOP(tag, argsText);
                    break;

                case "LOGOUT":
                    LOGOUT(tag, argsText);
                    // LOGOUT returns true directly so the connection closes right after the BYE is
                    // sent.
                    return true;

                case "AUTHENTICATE":
                    AUTHENTICATE(tag, argsText);
                    break;

                case "LOGIN":
                    LOGIN(tag, argsText);
                    break;

                case "SELECT":
                    SELECT(tag, argsText);
                    break;

                case "EXAMINE":
                    EXAMINE(tag, argsText);
                    break;

                case "CREATE":
                    CREATE(tag, argsText);
                    break;

                case "DELETE":
                    DELETE(tag, argsText);
                    break;

                case "RENAME":
                    RENAME(tag, argsText);
                    break;

                case "SUBSCRIBE":
                    SUBSCRIBE(tag, argsText);
                    break;

                case "UNSUBSCRIBE":
                    UNSUBSCRIBE(tag, argsText);
                    break;

                case "LIST":
                    LIST(tag, argsText);
                    break;

                case "LSUB":
                    LSUB(tag, argsText);
                    break;

                case "STATUS":
                    STATUS(tag, argsText);
                    break;

                case "APPEND":
                    APPEND(tag, argsText);
                    break;

                case "CHECK":
                    CHECK(tag, argsText);
                    break;

                case "CLOSE":
                    CLOSE(tag, argsText);
                    break;

                case "EXPUNGE":
                    EXPUNGE(tag, argsText);
                    break;

                case "SEARCH":
                    SEARCH(tag, argsText);
                    break;

                case "FETCH":
                    FETCH(tag, argsText);
                    break;

                case "STORE":
                    STORE(tag, argsText);
                    break;

                case "COPY":
                    COPY(tag, argsText);
                    break;

                case "UID":
                    UID(tag, argsText);                    
                    break;

                // STARTTLS is handled only by this asynchronous dispatcher; the synchronous
                // ProcessCommand treats it as unknown.
                case "STARTTLS":
                    STARTTLS(tag, argsText);
                    break;

                case "IDLE":
                    IDLE(tag, argsText);                    
                    break;

                default:                    
                    // Unknown commands count towards the bad-command limit, and the whole line is
                    // reported through serverResponseEvent.
                    BadCommand(string.Format("{0} BAD Command does not exist or is not implemented\r\n", tag));

                    if (serverResponseEvent != null)
                        serverResponseEvent(sessionID, string.Format("{0} {1} {2}", tag, command, argsText));

                    break;
            }
            return quit;
        }
        #endregion

        #region BadCommand
        /// <summary>
        /// Counts a protocol error; below the limit the caller's error text is sent, and at the
        /// limit a closing untagged BAD replaces it and quit is set.
        /// </summary>
        private void BadCommand(string OriginalError) {
            badCommandCount++;
            badCommandStat.UpdateStat(1);
            if (mailman.IsEnterprise) PerfCounterHelper.IncrementCounter("IMAP Bad Commands");

            // Example with a limit of 3: the first two bad commands get their own error replies,
            // while the third gets "* BAD Too many bad commands" and ends the session; a limit of
            // 0 or less ends it at the first bad command.
            if (badCommandCount >= mailman.settings.imapMaxBadCommands) {
                if (log != null) log.Add(string.Format("[{0}][{1}] Closing transmission channel: too many bad commands", connectedIP, sessionID), LogLevels.Debug1);

                SendData("* BAD Too many bad commands, closing transmission channel\r\n");
                ReportTermination();
                quit = true;
            } else {
                SendData(OriginalError);
            }

        }
        #endregion

		#region ProcessCommand
        /// <summary>
        /// Session-wide end flag, set by BadCommand and the fetch thread and read by
        /// CheckAndPerformTimeOut and ProcessAsyncCommand.
        /// </summary>
        bool quit = false;
        /// <summary>
        /// Synchronous-mode dispatcher; unlike ProcessAsyncCommand it does not check the blacklist
        /// and has no STARTTLS case.
        /// </summary>
        void ProcessCommand(string tag, string command, string argsText) {
            command = command.ToUpperInvariant();
            if (log != null) {
                // UID and NOOP are left out of the log, and only the command name is logged, never
                // its arguments.
                if (command != "UID" && command != "NOOP") {
                    log.Add(string.Format("[{0}][{1}] command: {2}", connectedIP, sessionID, command), LogLevels.Debug2);
                }
            }

            if (isIdling) {
                if (command.ToUpperInvariant() == "DONE") {
                EndIDLE();
            } 
                //Ignore all commands until DONE
                return;
            }            
            
            //Received command from client
            switch (command.ToUpperInvariant()) {
                case "CAPABILITY":
                    CAPABILITY(tag, argsText);
                    break;

                case "NOOP":
                    NOOP(tag, argsText);
                    break;

                case "LOGOUT":
                    LOGOUT(tag, argsText);
                    break;

                case "AUTHENTICATE":
                    AUTHENTICATE(tag, argsText);
                    break;

                case "LOGIN":
                    LOGIN(tag, argsText);
                    break;

                case "SELECT":
                    SELECT(tag, argsText);
                    break;

                case "EXAMINE":
                    EXAMINE(tag, argsText);
                    break;

                case "CREATE":
                    CREATE(tag, argsText);
                    break;

                case "DELETE":
                    DELETE(tag, argsText);
                    break;

                case "RENAME":
                    RENAME(tag, argsText);
                    break;

                case "SUBSCRIBE":
                    SUBSCRIBE(tag, argsText);
                    break;

                case "UNSUBSCRIBE":
                    UNSUBSCRIBE(tag, argsText);
                    break;

                case "LIST":
                    LIST(tag, argsText);
                    break;

                case "LSUB":
                    LSUB(tag, argsText);
                    break;

                case "STATUS":
                    STATUS(tag, argsText);
                    break;

                case "APPEND":
                    APPEND(tag, argsText);
                    break;

                case "CHECK":
                    CHECK(tag, argsText);
                    break;

                case "CLOSE":
                    CLOSE(tag, argsText);
                    break;

                case "EXPUNGE":
                    EXPUNGE(tag, argsText);
                    break;

                case "SEARCH":
                    SEARCH(tag, argsText);
                    break;

                case "FETCH":
                    FETCH(tag, argsText);
                    break;

                case "STORE":
                    STORE(tag, argsText);
                    break;

                case "COPY":
                    COPY(tag, argsText);
                    break;

                case "UID":
                    UID(tag, argsText);
                    break;

                case "IDLE":
                    IDLE(tag, argsText);
                    break;

                default:
                    BadCommand(string.Format("{0} BAD Command does not exist or is not implemented\r\n", tag));
 
                    if (serverResponseEvent != null)
                        serverResponseEvent(sessionID, string.Format("{0} {1} {2}", tag, command, argsText));

                    break;
            }
        
        }
		#endregion

        #region STARTTLS
        /// <summary>
        /// Upgrades the plain connection to TLS; it is refused once the session has authenticated
        /// or is already encrypted.
        /// </summary>
        private void STARTTLS(string tag, string argsText) {
            if (serverState == IMAP.ServerStateType.Authenticated) {
                BadCommand(string.Format("{0} BAD STARTTLS invalid when authenticated\r\n", tag));
                return;
            }

            if (isSSL == true) {
                BadCommand(string.Format("{0} BAD Session is already TLS\r\n", tag));
                return;
            }

            // The tagged OK must go out in plain text before the conversion, because the client
            // starts its TLS handshake only after reading it.
            SendData(tag + " OK Start TLS negotiation\r\n");
            try {
                // If negotiation throws, the error is logged, isSSL stays false and no further
                // reply is sent.
                convertToSSL(sslSetting);
                isSSL = true;
            } catch (Exception exp) {
                if (log != null) log.Add(string.Format("[{0}][{1}] Exception negotiating TLS session: {2}", connectedIP, sessionID, exp.ToString()), LogLevels.Exceptions);
            }
        }
        #endregion

        #region CAPABILITY
        /// <summary>
        /// Builds the advertised capability list from settings and the current connection state.
        /// </summary>
        void CAPABILITY(string tag, string argsText) {

            string capabilitiesStr = "";
            // IDLE is advertised only while IDLE is enabled and the process-wide idle count is
            // below the configured limit, so the answer can change between calls.
            if (mailman.settings.imapIdle && idleImapCount < mailman.settings.imapIdleConnections) {
                capabilitiesStr += " IDLE";
            }

            // STARTTLS is offered only on a connection that is not yet encrypted and whose SSL
            // setting is of type "TLS", e.g. giving "* CAPABILITY IMAP4 IDLE STARTTLS IMAP4rev1".
            if (isSSL == false) {
                if ((sslSetting != null) && (sslSetting.Type == "TLS")) {
                    capabilitiesStr += " STARTTLS";
                }
            }


            SendData("* CAPABILITY IMAP4" + capabilitiesStr + " IMAP4rev1\r\n");
            SendData(tag + " OK CAPABILITY completed\r\n");
        }
        #endregion

        #region NOOP
        /// <summary>
        /// With a mailbox selected, NOOP also reports the current EXISTS and RECENT counts, which
        /// lets clients without IDLE poll for new mail.
        /// </summary>
        void NOOP(string tag, string argsText) {
            ArrayList SIMAPResponseData = new ArrayList();
            if (selectedMailbox != null) {
                SIMAPResponseData.Add(string.Format("* {0} EXISTS\r\n", selectedMailbox.MessageArr.Count.ToString()));
                SIMAPResponseData.Add(string.Format("* {0} RECENT\r\n", selectedMailbox.GetRecentCount().ToString()));
            }

            SIMAPResponseData.Add(tag + " OK NOOP completed\r\n");

            SendData(SIMAPResponseData);
        }
		#endregion

		#region LOGOUT
        /// <summary>
        /// Saves mailbox state and says goodbye; the socket itself is closed by the caller once the
        /// dispatcher reports the end of the session.
        /// </summary>
        private void LOGOUT(string tag, string argsText) {
            string secondaryResponse = tag + " OK LOGOUT completed\r\n";

            //Update shared mailbox state
            if (mailboxManager != null) {
                // Saving under a lock on the manager keeps this save from running at the same
                // moment as another thread's use of the same manager.
                lock (mailboxManager) {
                    mailboxManager.Save();
                }
            }
            serverState = IMAP.ServerStateType.Logout;

            try {
                // BYE and the tagged OK go out in one write; a send failure is ignored because the
                // client may already have disconnected.
                SendData("* BYE IMAP4rev1 Server logging out\r\n" + secondaryResponse);
            } catch {}
        }
		#endregion

		#region AUTHENTICATE
        /// <summary>
        /// No SASL mechanism is implemented: in the unauthenticated state the reply is always NO,
        /// in any other state it is a bad command.
        /// </summary>
        void AUTHENTICATE(string tag, string argsText) {

            if (serverState != IMAP.ServerStateType.NonAuthenticated) {
                BadCommand(string.Format("{0} BAD AUTHENTICATE not allowed in {1} state\r\n", tag, serverState));
                return;
            }

            SendData(tag + " NO AUTHENTICATE\r\n");
        }
        #endregion

		#region LOGIN
        /// <summary>
        /// Authenticates with a plain user name and password and moves the session to
        /// Authenticated.
        /// </summary>
        void LOGIN(string tag, string argsText) {
            string username, password, rejectionInfo;
            string[] commandArgs;

            // Arguments are parsed before the state check, but the state check is applied first,
            // so a LOGIN after login is reported as a state error rather than an argument error.
            bool parseSuccessful = ParseArgumentsLine(argsText, out commandArgs);

            if (serverState != IMAP.ServerStateType.NonAuthenticated) {
                BadCommand(string.Format("{0} BAD LOGIN not allowed in {1} state\r\n", tag, serverState));
                return;
            }

            // Exactly two arguments are required and neither may be a parenthesised list;
            // ParseArgumentsLine never produces an empty token, so indexing the first character is
            // always in range here.
            if (parseSuccessful == false
                || commandArgs.Length != 2
                || commandArgs[0][0] == '('
                || commandArgs[1][0] == '(') {
                BadCommand(tag + " BAD invalid arguments\r\n");
                return;
            }

            username = CleanQuotedString(commandArgs[0]);
            password = CleanQuotedString(commandArgs[1]);

            username = username.Replace("/", "@").Replace("%", "@");//Support Microsoft Notation

            //If no domain is specified, grab the domain that belongs to that mail IP
            if (username.IndexOf("@") == -1) {
                Domain dom = mailman.GetDomainByIP(localIP);

                if (dom != null)
                    username = string.Format("{0}@{1}", username, dom.name);
            }

            IMAP.CommandReplyType loginValidationResult = ValidateUser(username, password, out rejectionInfo);

            // userName must be set before ReportNewConnection and SetStatsUser run, because both
            // read it.
            if (loginValidationResult == IMAP.CommandReplyType.OK) {
                this.userName = username;
                serverState = IMAP.ServerStateType.Authenticated;

                ReportNewConnection();

                SetStatsUser(userName);

                SendData(tag + " OK LOGIN completed\r\n");
                if (log != null) log.Add(string.Format("[{0}][{1}] {2} logged in", connectedIP, sessionID, this.userName), LogLevels.Login);
                if (clientConnectionLoginEvent != null) clientConnectionLoginEvent(sessionID, userName, connectedIP);
            } else {
                // The reply code comes from ValidateUser, e.g. "a1 NO LOGIN bad username or
                // password"; a failed login does not count as a bad command.
                SendData(string.Format("{0} {1} LOGIN {2}\r\n", tag, loginValidationResult, rejectionInfo));
                if (log != null) log.Add(string.Format("[{0}][{1}] {2} login failed", connectedIP, sessionID, username), LogLevels.Login);
            }
        }

        /// <summary>
        /// Ensures domain and user connection stats are counted at most once per session; any error
        /// while recording them is ignored.
        /// </summary>
        private bool newDomainAndUserConnectionReported = false;
        private void ReportNewConnection() {
            try {
                if (this.newDomainAndUserConnectionReported == true)
                    return;

                this.newDomainAndUserConnectionReported = true;

                string domain = EvbeDex.Common.Parser.StripDomain(this.userName);
                mailman.AddDomainStat(domain, DomainStatType.DomainConnections, 1);
                mailman.AddUserStat(this.userName, UserStatType.UserConnections, 1);
            } catch { }
        }
		#endregion

        #region SELECT
        /// <summary>
        /// Opens a mailbox read-write; the previous selection is dropped first, so a failed SELECT
        /// leaves the session in Authenticated with nothing selected.
        /// </summary>
        private void SELECT(string tag, string argsText) {
            ArrayList tempArr = new ArrayList(7);
            selectedMailbox = null;
            // Stepping back from Selected to Authenticated before the state check lets an
            // already-selected session pass the check below.
            if (serverState == IMAP.ServerStateType.Selected)
                serverState = IMAP.ServerStateType.Authenticated;

            string mailboxName, rejectionInfo;
            IMAP.MailboxInfo mailboxInfo;

            string[] commandArgs;
            bool parseSuccessful = ParseArgumentsLine(argsText, out commandArgs);

            if (serverState != IMAP.ServerStateType.Authenticated && serverState != IMAP.ServerStateType.Selected) {
                BadCommand(string.Format("{0} BAD SELECT not allowed in {1} state\r\n", tag, serverState));
                return;
            }

            // Exactly one non-list argument, the mailbox name, which may be quoted.
            if (parseSuccessful == false
                || commandArgs.Length != 1
                || commandArgs[0][0] == '(') {
                BadCommand(string.Format("{0} BAD SELECT invalid arguments\r\n", tag));
                return;
            }

            mailboxName = CleanQuotedString(commandArgs[0]);

            IMAP.CommandReplyType selectMailboxResult = SelectMailbox(mailboxName, false, out mailboxInfo, out rejectionInfo);

            if (selectMailboxResult == IMAP.CommandReplyType.OK) {
                serverState = IMAP.ServerStateType.Selected;

                // A successful reply looks like "* 12 EXISTS", "* 2 RECENT", an optional UNSEEN
                // line, UIDVALIDITY, FLAGS, PERMANENTFLAGS, then "tag OK [READ-WRITE] SELECT
                // completed".
                tempArr.Add(string.Format("* {0} EXISTS\r\n", mailboxInfo.numExists));
                tempArr.Add(string.Format("* {0} RECENT\r\n", mailboxInfo.numRecent));

                // The UNSEEN line is sent only when SelectMailbox found a positive first-unseen
                // position; any other value leaves it out.
                if (mailboxInfo.firstUnseen > 0)
                    tempArr.Add(string.Format("* OK [UNSEEN {0}] Message {0} is first unseen\r\n", mailboxInfo.firstUnseen));

                tempArr.Add(string.Format("* OK [UIDVALIDITY {0}] UIDs valid\r\n", mailboxInfo.uidValidityStr));

                tempArr.Add(string.Format("* FLAGS ({0})\r\n", mailboxInfo.flagsStr));

                if (mailboxInfo.permanentFlagsStr.Length > 0)
                    tempArr.Add(string.Format("* OK [PERMANENTFLAGS ({0})]\r\n", mailboxInfo.permanentFlagsStr));

                tempArr.Add(tag + " OK [READ-WRITE] SELECT completed\r\n");

                SendData(tempArr);
            } else {
                SendData(string.Format("{0} {1} SELECT {2}\r\n", tag, selectMailboxResult, rejectionInfo));
            }
        }
        #endregion

        #region EXAMINE
        /// <summary>
        /// Same as SELECT except that SelectMailbox is asked for read-only access, so STORE,
        /// EXPUNGE and CLOSE will not change the mailbox afterwards.
        /// </summary>
        private void EXAMINE(string tag, string argsText) {
            ArrayList tempArr = new ArrayList(7);
            selectedMailbox = null;
            if (serverState == IMAP.ServerStateType.Selected)
                serverState = IMAP.ServerStateType.Authenticated;

            string mailboxName, rejectionInfo;
            IMAP.MailboxInfo mailboxInfo;

            string[] commandArgs;
            bool parseSuccessful = ParseArgumentsLine(argsText, out commandArgs);

            if (serverState != IMAP.ServerStateType.Authenticated && serverState != IMAP.ServerStateType.Selected) {
                BadCommand(string.Format("{0} BAD EXAMINE not allowed in {1} state\r\n", tag, serverState));
                return;
            }

            if (parseSuccessful == false
                || commandArgs.Length != 1
                || commandArgs[0][0] == '(') {
                BadCommand(tag + " BAD EXAMINE invalid arguments\r\n");
                return;
            }

            mailboxName = CleanQuotedString(commandArgs[0]);

            IMAP.CommandReplyType selectMailboxResult = SelectMailbox(mailboxName, true, out mailboxInfo, out rejectionInfo);

            if (selectMailboxResult == IMAP.CommandReplyType.OK) {
                serverState = IMAP.ServerStateType.Selected;

                tempArr.Add(string.Format("* {0} EXISTS\r\n", mailboxInfo.numExists));
                tempArr.Add(string.Format("* {0} RECENT\r\n", mailboxInfo.numRecent));

                if (mailboxInfo.firstUnseen > 0)
                    tempArr.Add(string.Format("* OK [UNSEEN {0}] Message {0} is first unseen\r\n", mailboxInfo.firstUnseen));

                tempArr.Add(string.Format("* OK [UIDVALIDITY {0}] UIDs valid\r\n", mailboxInfo.uidValidityStr));

                tempArr.Add(string.Format("* FLAGS ({0})\r\n", mailboxInfo.flagsStr));

                if (mailboxInfo.permanentFlagsStr.Length > 0)
                    tempArr.Add(string.Format("* OK [PERMANENTFLAGS ({0})]\r\n", mailboxInfo.permanentFlagsStr));

                tempArr.Add(tag + " OK [READ-ONLY] EXAMINE completed\r\n");

                SendData(tempArr);
            } else {
                SendData(string.Format("{0} {1} EXAMINE {2}\r\n", tag, selectMailboxResult, rejectionInfo));
            }
        }
        #endregion

        #region CREATE
        /// <summary>
        /// Creates a mailbox, including any missing parent levels; the work is done in
        /// CreateMailbox.
        /// </summary>
        private void CREATE(string tag, string argsText) {
            IMAP.CommandReplyType createMailboxResult;
            string mailboxName, rejectionInfo;

            string[] commandArgs;
            bool parseSuccessful = ParseArgumentsLine(argsText, out commandArgs);

            if (serverState != IMAP.ServerStateType.Authenticated && serverState != IMAP.ServerStateType.Selected) {
                BadCommand(string.Format("{0} BAD CREATE not allowed in {1} state\r\n", tag, serverState));
                return;
            }

            // Requires exactly one non-list argument, the new mailbox name.
            if (parseSuccessful == false
                || commandArgs.Length != 1
                || commandArgs[0][0] == '(') {
                BadCommand(string.Format("{0} BAD CREATE invalid arguments\r\n", tag));
                return;
            }

            mailboxName = CleanQuotedString(commandArgs[0]);

            createMailboxResult = CreateMailbox(mailboxName, out rejectionInfo);

            if (createMailboxResult == IMAP.CommandReplyType.OK) {
                SendData(tag + " OK CREATE completed\r\n");
            } else {
                SendData(string.Format("{0} {1} CREATE {2}\r\n", tag, createMailboxResult, rejectionInfo));
            }
        }
        #endregion

        #region DELETE
        /// <summary>
        /// Deletes one of the user's own mailboxes, or removes a shared-mailbox connector of that
        /// name.
        /// </summary>
        private void DELETE(string tag, string argsText) {
            IMAP.CommandReplyType deleteMailboxResult;
            string mailboxName, rejectionInfo;

            string[] commandArgs;
            bool parseSuccessful = ParseArgumentsLine(argsText, out commandArgs);

            if (serverState != IMAP.ServerStateType.Authenticated && serverState != IMAP.ServerStateType.Selected) {
                BadCommand(string.Format("{0} BAD DELETE not allowed in {1} state\r\n", tag, serverState));
                return;
            }

            if (parseSuccessful == false
                || commandArgs.Length != 1
                || commandArgs[0][0] == '(') {
                BadCommand(string.Format("{0} BAD DELETE invalid argument\r\n", tag));
                return;
            }

            mailboxName = CleanQuotedString(commandArgs[0]);

            deleteMailboxResult = DeleteMailbox(mailboxName, out rejectionInfo);

            if (deleteMailboxResult == IMAP.CommandReplyType.OK) {
                SendData(tag + " OK DELETE completed\r\n");
            } else {
                SendData(string.Format("{0} {1} DELETE {2}\r\n", tag, deleteMailboxResult, rejectionInfo));
            }

        }
        #endregion

        #region RENAME
        /// <summary>
        /// Renames one of the user's own mailboxes, or changes the display name of a shared-mailbox
        /// connector.
        /// </summary>
        private void RENAME(string tag, string argsText) {
            IMAP.CommandReplyType renameMailboxResult;
            string existingMailboxName, newMailboxName, rejectionInfo;

            string[] commandArgs;
            bool parseSuccessful = ParseArgumentsLine(argsText, out commandArgs);

            if (serverState != IMAP.ServerStateType.Authenticated && serverState != IMAP.ServerStateType.Selected) {
                BadCommand(string.Format("{0} BAD RENAME not allowed in {1} state\r\n", tag, serverState));
                return;
            }

            // Requires exactly two non-list arguments: the existing name and the new name.
            if (parseSuccessful == false
                || commandArgs.Length != 2
                || commandArgs[0][0] == '('
                || commandArgs[1][0] == '(') {
                BadCommand(string.Format("{0} BAD RENAME invalid arguments supplied\r\n", tag));
                return;
            }

            existingMailboxName = CleanQuotedString(commandArgs[0]);
            newMailboxName = CleanQuotedString(commandArgs[1]);

            renameMailboxResult = RenameMailbox(existingMailboxName, newMailboxName, out rejectionInfo);

            if (renameMailboxResult == IMAP.CommandReplyType.OK) {
                SendData(tag + " OK RENAME completed\r\n");
            } else {
                SendData(string.Format("{0} {1} RENAME {2}\r\n", tag, renameMailboxResult, rejectionInfo));
            }
        }
        #endregion

        #region SUBSCRIBE
        /// <summary>
        /// Marks a mailbox as subscribed; shared mailboxes keep their subscription on the connector
        /// instead of in the manager.
        /// </summary>
        private void SUBSCRIBE(string tag, string argsText) {
            IMAP.CommandReplyType subscribeMailboxResult;
            string mailboxName, rejectionInfo;

            string[] commandArgs;
            bool parseSuccessful = ParseArgumentsLine(argsText, out commandArgs);

            if (serverState != IMAP.ServerStateType.Authenticated && serverState != IMAP.ServerStateType.Selected) {
                BadCommand(string.Format("{0} BAD SUBSCRIBE not allowed in {1} state\r\n", tag, serverState));
                return;
            }

            if (parseSuccessful == false
                || commandArgs.Length != 1
                || commandArgs[0][0] == '(') {
                BadCommand(string.Format("{0} BAD SUBSCRIBE invalid arguments\r\n", tag));
                return;
            }

            mailboxName = CleanQuotedString(commandArgs[0]);

            subscribeMailboxResult = SubscribeToMailbox(mailboxName, out rejectionInfo);

            if (subscribeMailboxResult == IMAP.CommandReplyType.OK) {
                SendData(tag + " OK SUBSCRIBE completed\r\n");
            } else {
                SendData(string.Format("{0} {1} SUBSCRIBE {2}\r\n", tag, subscribeMailboxResult, rejectionInfo));
            }
        }
        #endregion

        #region UNSUBSCRIBE
        /// <summary>
        /// Mirror of SUBSCRIBE, clearing the subscription.
        /// </summary>
        private void UNSUBSCRIBE(string tag, string argsText) {
            IMAP.CommandReplyType unsubscribeMailboxResult;
            string mailboxName, rejectionInfo;

            string[] commandArgs;
            bool parseSuccessful = ParseArgumentsLine(argsText, out commandArgs);

            if (serverState != IMAP.ServerStateType.Authenticated && serverState != IMAP.ServerStateType.Selected) {
                BadCommand(string.Format("{0} BAD UNSUBSCRIBE not allowed in {1} state\r\n", tag, serverState));
                return;
            }

            if (parseSuccessful == false
                || commandArgs.Length != 1
                || commandArgs[0][0] == '(') {
                BadCommand(string.Format("{0} BAD UNSUBSCRIBE invalid arguments\r\n", tag));
                return;
            }

            mailboxName = CleanQuotedString(commandArgs[0]);

            unsubscribeMailboxResult = UnsubscribeToMailbox(mailboxName, out rejectionInfo);

            if (unsubscribeMailboxResult == IMAP.CommandReplyType.OK) {
                SendData(tag + " OK UNSUBSCRIBE completed\r\n");
            } else {
                SendData(string.Format("{0} {1} UNSUBSCRIBE {2}\r\n", tag, unsubscribeMailboxResult, rejectionInfo));
            }
        }
        #endregion

        #region LIST
        /// <summary>
        /// Lists mailboxes matching a reference and a wildcard pattern; the matching is done by
        /// IMAP.ListParser, here asked for the full list rather than subscriptions only.
        /// </summary>
        private void LIST(string tag, string argsText) {
            string reference, mailboxWild;
            ArrayList tempArr = new ArrayList();

            string[] commandArgs;
            bool parseSuccessful = ParseArgumentsLine(argsText, out commandArgs);

            if (serverState != IMAP.ServerStateType.Authenticated && serverState != IMAP.ServerStateType.Selected) {
                BadCommand(string.Format("{0} BAD LIST not allowed in {1} state\r\n", tag, serverState));
                return;
            }

            if (parseSuccessful == false
                || commandArgs.Length != 2
                || commandArgs[0][0] == '('
                || commandArgs[1][0] == '(') {
                BadCommand(string.Format("{0} BAD LIST invalid arguments\r\n", tag));
                return;
            }

            reference = CleanQuotedString(commandArgs[0]);
            mailboxWild = CleanQuotedString(commandArgs[1]);

            // The parser returns ready-made untagged LIST lines, and the tagged OK is appended
            // after them.
            IMAP.ListParser parser = new IMAP.ListParser(this.userName, mailboxManager, false);
            tempArr = parser.List(reference, mailboxWild);
            tempArr.Add(tag + " OK LIST completed\r\n");
            SendData(tempArr);
        }
        #endregion

        #region PrivIDLE
        /// <summary>
        /// Leaves IDLE, decrementing the global idle counter through the property, and completes
        /// the original IDLE command with its saved tag.
        /// </summary>
        void EndIDLE() {
            isIdling = false;
            SendData(idleTag + " OK IDLE terminated\r\n");
        }

        /// <summary>
        /// Enters IDLE, after which the dispatchers ignore everything but DONE while the mailbox
        /// delegates push updates.
        /// </summary>
        void IDLE(string tag, string argsText) {
            // IDLE is refused when it is disabled or the global idle count exceeds the configured
            // limit.
            if (!mailman.settings.imapIdle || idleImapCount > mailman.settings.imapIdleConnections) {
                SendData(string.Format("{0} NO IDLE not enabled\r\n", tag));
            } else {
                isIdling = true;
                idleTag = tag;
                // "+" is the continuation reply telling the client that IDLE is active; the tagged
                // completion comes only from EndIDLE.
                SendData("+\r\n");
            }
        }

        #endregion

        #region LSUB
        /// <summary>
        /// Same as LIST, but the parser is asked for subscribed mailboxes only.
        /// </summary>
        private void LSUB(string tag, string argsText) {
            string reference, mailboxWild;
            ArrayList tempArr = new ArrayList();

            string[] commandArgs;
            bool parseSuccessful = ParseArgumentsLine(argsText, out commandArgs);

            if (serverState != IMAP.ServerStateType.Authenticated && serverState != IMAP.ServerStateType.Selected) {
                BadCommand(string.Format("{0} BAD LSUB not allowed in {1} state\r\n", tag, serverState));
                return;
            }

            if (parseSuccessful == false
                || commandArgs.Length != 2
                || commandArgs[0][0] == '('
                || commandArgs[1][0] == '(') {
                BadCommand(string.Format("{0} BAD LSUB invalid arguments\r\n", tag));
                return;
            }

            reference = CleanQuotedString(commandArgs[0]);
            mailboxWild = CleanQuotedString(commandArgs[1]);

            //SMART-219 - LSUB was not returning any folders, since it is not a full (verbose) list
            IMAP.ListParser parser = new IMAP.ListParser(userName, mailboxManager, true);
            tempArr = parser.List(reference, mailboxWild);

            tempArr.Add(tag + " OK LSUB completed\r\n");
            SendData(tempArr);
        }
        #endregion

        #region STATUS
        /// <summary>
        /// Reports counters of any mailbox without selecting it; the second argument must be a
        /// parenthesised list of item names.
        /// </summary>
        private void STATUS(string tag, string argsText) {
            ArrayList tempArr = new ArrayList();
            IMAP.CommandReplyType statusResult;
            string mailboxName, statusResponse, rejectionInfo;
            string dataItemList;


            string[] commandArgs;
            bool parseSuccessful = ParseArgumentsLine(argsText, out commandArgs);

            if (serverState != IMAP.ServerStateType.Authenticated && serverState != IMAP.ServerStateType.Selected) {
                BadCommand(string.Format("{0} BAD STATUS not allowed in {1} state\r\n", tag, serverState));
                return;
            }

            if (parseSuccessful == false
                || commandArgs.Length != 2
                || commandArgs[1][0] != '(') {
                BadCommand(string.Format("{0} BAD STATUS invalid arguments\r\n", tag));
                return;
            }

            mailboxName = CleanQuotedString(commandArgs[0]);

            // The outer parentheses are stripped, e.g. "(MESSAGES UNSEEN)" becomes "MESSAGES
            // UNSEEN".
            dataItemList = commandArgs[1].Substring(1, commandArgs[1].Length - 2);

            statusResult = GetMailboxStatus(mailboxName, dataItemList, out statusResponse, out rejectionInfo);

            if (statusResult == IMAP.CommandReplyType.OK) {
                // The STATUS line and the tagged OK are sent as two separate writes.
                SendData(statusResponse + "\r\n");
                SendData(tag + " OK STATUS completed\r\n");
            } else {
                SendData(string.Format("{0} {1} STATUS {2}\r\n", tag, statusResult, rejectionInfo));
            }
        }
        #endregion

        #region APPEND
        /// <summary>
        /// Stores a client-supplied message; the arguments are mailbox, optional flag list,
        /// optional date and a literal size such as "{1234}", after which the message text itself
        /// follows.
        /// </summary>
        private void APPEND(string tag, string argsText) {
            Mailbox appendMailbox;
            string mailboxName, flagsListStr = "", datetimeStr = "", literalSizeStr, literalStr;
            DateTime appendDateTime = DateTime.Now;

            string[] commandArgs;
            bool parseSuccessful = ParseArgumentsLine(argsText, out commandArgs);

            if (serverState != IMAP.ServerStateType.Authenticated && serverState != IMAP.ServerStateType.Selected) {
                BadCommand(string.Format("{0} BAD APPEND not allowed in {1} state\r\n", tag, serverState));
                return;
            }

            // Two arguments mean mailbox plus size, three add either flags or a date, four add
            // both.
            if (parseSuccessful == false
                || commandArgs.Length < 2
                || commandArgs.Length > 4) {
                BadCommand(string.Format("{0} BAD APPEND invalid arguments\r\n", tag));
                return;
            }

            //Check the size of the mailbox.   Don't allow the upload if
            //it exceeds the maximum size of the mailbox.
            if ((User.maxMailboxSize > 0) && ((mailboxManager.Size / 1048576) >= User.maxMailboxSize)) {
                SendData(string.Format("{0} BAD APPEND mailbox size limit exceeded\r\n", tag));
                return;
            }

            //Check the size of the domain.   Don't allow the upload if
            //it exceeds the maximum size of the domain.
            if ((Domain.settings.maxSize > 0) && ((Domain.Size / 1024) > Domain.settings.maxSize)) {
                SendData(string.Format("{0} BAD APPEND domain size limit exceeded\r\n", tag));
                return;
            }


            mailboxName = CleanQuotedString(commandArgs[0]);
            // The last argument is the literal size with its braces removed, e.g. "{1234}" becomes
            // "1234".
            literalSizeStr = commandArgs[commandArgs.Length - 1].Replace("{", "").Replace("}", "");

            // With three arguments a leading "(" marks a flag list, e.g. "(\Seen)" becomes
            // "\Seen"; anything else is taken as a quoted date.
            if (commandArgs.Length == 3) {
                if (commandArgs[1][0] == '(') {
                    flagsListStr = commandArgs[1].Replace("(", "").Replace(")", "");
                } else {
                    datetimeStr = commandArgs[1].Replace("\"", "");
                }
            } else if (commandArgs.Length == 4) {
                flagsListStr = commandArgs[1].Replace("(", "").Replace(")", "");
                datetimeStr = commandArgs[2].Replace("\"", "");
            }

            // An unparsable date is ignored and the append keeps the current server time.
            if (datetimeStr.Length > 0) {
                try {
                    appendDateTime = GetLocalDateTime(datetimeStr);
                } catch {
                }
            }

            try {
                // A size that is not a valid integer throws, which the catch below answers with
                // BAD.
                int literalSize = Convert.ToInt32(literalSizeStr);

                if (literalSize < 0) {
                    BadCommand(string.Format("{0} BAD APPEND invalid arguments\r\n", tag));
                    return;
                }

                //Don't accept a message that could never fit within the mailbox or domain size limits.
                if (((User.maxMailboxSize > 0) && ((literalSize / 1048576) > User.maxMailboxSize))
                    || ((Domain.settings.maxSize > 0) && ((literalSize / 1024) > Domain.settings.maxSize))) {
                    SendData(string.Format("{0} BAD APPEND message size limit exceeded\r\n", tag));
                    return;
                }

                // The message text is read only after all argument and quota checks, so a refused
                // APPEND never consumes the literal.
                if (GetLiteral(literalSize, out literalStr) == false) {
                    BadCommand(tag + " BAD APPEND could not retrieve literal argument\r\n");
                    return;
                }

                // GetMailbox overwrites isMailboxReadOnly, so the target's read-only state is
                // captured and the session's own flag for the selected mailbox is restored.
                bool prevMailboxReadMode = isMailboxReadOnly;
                appendMailbox = GetMailbox(mailboxName);
                bool appendReadOnly = isMailboxReadOnly;
                isMailboxReadOnly = prevMailboxReadMode;

                if (appendMailbox == null) {
                    // The TRYCREATE response code tells the client it may create the mailbox and
                    // retry.
                    SendData(string.Format("{0} NO [TRYCREATE] APPEND mailbox does not exist\r\n", tag));
                    return;
                } else if (appendReadOnly) {
                    BadCommand(string.Format("{0} BAD APPEND mailbox is readonly\r\n", tag));
                    return;
                }

                appendMailbox.AppendMessage(flagsListStr, appendDateTime, literalStr);

                SendData(tag + " OK APPEND completed\r\n");
            } catch (Exception exp) {
                SendData(string.Format("{0} BAD APPEND invalid arguments\r\n", tag));
                if (log != null) 
                    log.Add(string.Format("[{0}][{1}] Exception: {2}\r\n{3}", connectedIP, sessionID, exp.Message, exp.StackTrace), LogLevels.Exceptions);
            }
        }

        /// <summary>
        /// Converts an IMAP date-time string that ends in a numeric zone such as "-0700" into
        /// server local time.
        /// </summary>
        private DateTime GetLocalDateTime(string offsetDateTimeStr) {
            int spaceIndex = offsetDateTimeStr.LastIndexOf(' ');

            // Without a space there is no zone part, and the whole string is parsed as is.
            if (spaceIndex == -1) {
                return DateTime.Parse(offsetDateTimeStr);
            }

            // The split is at the last space, so "dd-Mon-yyyy hh:mm:ss -0700" gives the date-time
            // "dd-Mon-yyyy hh:mm:ss" and the zone "-0700".
            string dateTimeStr = offsetDateTimeStr.Substring(0, spaceIndex).Trim();
            string offsetStr = offsetDateTimeStr.Substring(spaceIndex).Trim();

            DateTime UTCDate = DateTime.Parse(dateTimeStr);

            // Only a five-character zone is applied; any other zone text leaves the parsed time
            // unchanged before the local conversion.
            if (offsetStr.Length == 5) {
                UTCDate = GetUTCDate(UTCDate, offsetStr);
            }

            // The value, by then shifted to UTC, is converted to the server's current local time
            // zone.
            TimeZone currentZone = TimeZone.CurrentTimeZone;
            DateTime localDate = currentZone.ToLocalTime(UTCDate);
            return localDate;
        }

        /// <summary>
        /// Shifts a time from the given numeric zone offset to UTC; an offset of any length other
        /// than five is returned unchanged.
        /// </summary>
        private DateTime GetUTCDate(DateTime offsetDateTime, string tzOffsetStr) {
            DateTime UTCDate = offsetDateTime.AddDays(0);

            if (tzOffsetStr.Length != 5)
                return UTCDate;


            // A negative zone is behind UTC, so its hours and minutes are added: "-0530" adds 5
            // hours 30 minutes, while "+0200" subtracts 2 hours.
            bool minus = (tzOffsetStr[0] == '-');

            // Non-digit characters make int.Parse throw; APPEND catches that and keeps the current
            // time.
            int hours = int.Parse(tzOffsetStr.Substring(1, 2));
            int minutes = int.Parse(tzOffsetStr.Substring(3, 2));

            if (minus == true) {
                UTCDate = UTCDate.AddHours(hours);
                UTCDate = UTCDate.AddMinutes(minutes);
            } else {
                UTCDate = UTCDate.AddHours(-hours);
                UTCDate = UTCDate.AddMinutes(-minutes);
            }

            return UTCDate;
        }
        #endregion

        #region CHECK
        /// <summary>
        /// Only acknowledges the command in the Selected state; no extra flushing is done here.
        /// </summary>
        private void CHECK(string tag, string argsText) {
            if (serverState != IMAP.ServerStateType.Selected) {
                BadCommand(string.Format("{0} BAD CHECK not allowed in {1} state\r\n", tag, serverState));
                return;
            }

            SendData(tag + " OK CHECK completed\r\n");
        }
        #endregion

        #region CLOSE
        /// <summary>
        /// Leaves the selected mailbox; if it was opened writable, messages marked deleted are
        /// expunged and the state is saved first.
        /// </summary>
        private void CLOSE(string tag, string argsText) {
            if (serverState != IMAP.ServerStateType.Selected) {
                BadCommand(string.Format("{0} BAD CLOSE not allowed in {1} state\r\n", tag, serverState));
                return;
            }

            if (argsText.Trim().Length > 0) {
                BadCommand(string.Format("{0} BAD CLOSE takes no arguments\r\n", tag));
                return;
            }

            // The untagged EXPUNGE lines from DoExpunge are discarded, because CLOSE removes
            // messages without reporting each one.
            if (isMailboxReadOnly == false) {
                DoExpunge();
                selectedMailbox.SaveState(true);
            }

            // Deselecting through the property also detaches the IDLE delegates.
            selectedMailbox = null;
            serverState = IMAP.ServerStateType.Authenticated;

            SendData(tag + " OK CLOSE completed\r\n");
        }
        #endregion

        #region EXPUNGE
        /// <summary>
        /// Permanently removes messages marked deleted and reports each removed sequence number
        /// before the tagged OK.
        /// </summary>
        private void EXPUNGE(string tag, string argsText) {
            ArrayList SIMAPResponseData = new ArrayList();

            if (serverState != IMAP.ServerStateType.Selected) {
                BadCommand(string.Format("{0} BAD EXPUNGE not allowed in {1} state\r\n", tag, serverState));
                return;
            }

            if (argsText.Trim().Length > 0) {
                BadCommand(string.Format("{0} BAD EXPUNGE takes no arguments\r\n", tag));
                return;
            }

            // A mailbox opened with EXAMINE, or a shared one without write permission, cannot be
            // expunged.
            if (isMailboxReadOnly) {
                BadCommand(string.Format("{0} BAD EXPUNGE mailbox is read only\r\n", tag));
                return;
            }

            SIMAPResponseData = DoExpunge();
            SIMAPResponseData.Add(tag + " OK EXPUNGE completed\r\n");
            SendData(SIMAPResponseData);
        }
        #endregion

        #region SEARCH
        /// <summary>
        /// Searches the selected mailbox and reports matching sequence positions rather than UIDs.
        /// </summary>
        private void SEARCH(string tag, string argsText) {
            string rejectionInfo = null;
            string SIMAPResponseDataStr = "";
            IMAP.CommandReplyType searchCommandResult;
            ArrayList SIMAPResponseData = new ArrayList();
            ArrayList resultArr = null;
            string[] commandArgs;
            bool parseSuccessful = ParseArgumentsLine(argsText, out commandArgs);

            if (serverState != IMAP.ServerStateType.Selected) {
                BadCommand(string.Format("{0} BAD SEARCH not allowed in {1} state\r\n", tag, serverState));
                return;
            }

            if (parseSuccessful == false || commandArgs.Length < 1) {
                BadCommand(tag + " BAD SEARCH invalid arguments\r\n");
                return;
            }

            MailboxAnalyzer analyzer = new MailboxAnalyzer();
            // The criteria tokens are handed unchanged to MailboxAnalyzer.DoSearch, together with
            // the values -1 and -1.
            if (analyzer.DoSearch(selectedMailbox, commandArgs, -1, -1, ref resultArr, ref rejectionInfo)) {
                searchCommandResult = IMAP.CommandReplyType.OK;
            } else {
                searchCommandResult = IMAP.CommandReplyType.BAD;
            }            

            if (searchCommandResult == IMAP.CommandReplyType.OK) {
                // Positions are joined after "* SEARCH", e.g. matches at 2 and 5 give "* SEARCH 2
                // 5"; with no matches only the tagged OK is sent.
                if (resultArr.Count > 0) {
                    SIMAPResponseDataStr = "* SEARCH";
                    foreach (MessageID messageID in resultArr) {
                        SIMAPResponseDataStr += " " + messageID.Position.ToString();
                    }

                    SIMAPResponseDataStr += "\r\n";
                    SIMAPResponseData.Add(SIMAPResponseDataStr);
                }

                SIMAPResponseData.Add(tag + " OK SEARCH completed\r\n");
                SendData(SIMAPResponseData);
            } else {
                SendData(string.Format("{0} {1} SEARCH {2}\r\n", tag, searchCommandResult, rejectionInfo));
            }
        }
        #endregion

        #region FETCH
        /// <summary>
        /// Callback handed to ImapMessageWrapper: each chunk of fetched data goes straight to the
        /// socket and refreshes lastCommandTime, so a long fetch never trips the inactivity
        /// timeout.
        /// </summary>
        private void FetchReceiver(byte[] bytes) {            
            SendData(bytes);   
            lastCommandTime = Environment.TickCount;
        }

        

        /// <summary>
        /// Returns message data items for a sequence set of positions; the untagged replies are
        /// streamed out by FetchDataItems before the tagged OK.
        /// </summary>
        private void FETCH(string tag, string argsText) {
            ArrayList tempArr = new ArrayList();
            MessageID[] messageIDArr;
            string[] commandArgs;
            string[] fetchItems;


            bool parseSuccessful = ParseArgumentsLine(argsText, out commandArgs);

            if (serverState != IMAP.ServerStateType.Selected) {
                BadCommand(string.Format("{0} BAD FETCH not allowed in {1} state\r\n", tag, serverState));
                return;
            }

            if (parseSuccessful == false || commandArgs.Length != 2) {
                BadCommand(string.Format("{0} BAD FETCH invalid arguments\r\n", tag));
                return;
            }

            try {
                // false selects sequence positions rather than UIDs; a malformed set throws and is
                // answered with BAD without counting as a bad command.
                messageIDArr = selectedMailbox.GetMessageSet(commandArgs[0], false);
            } catch {
                SendData(string.Format("{0} BAD FETCH invalid arguments\r\n", tag));
                return;
            }

            //Determine which items the client wants from the message
            if (commandArgs[1].Length >= 2 && commandArgs[1][0] == '(') {
                parseSuccessful = ParseFetchItems(commandArgs[1].Substring(1, commandArgs[1].Length - 2), out fetchItems);
            } else {
                // The macros FAST, FULL and ALL expand into fixed item lists, and any other single
                // item is passed through as written.
                switch (commandArgs[1].ToUpperInvariant()) {
                    case "FAST":
                        fetchItems = new string[] { "FLAGS", "INTERNALDATE", "RFC822.SIZE", "ENVELOPE" };
                        break;

                    case "FULL":
                        fetchItems = new string[] { "FLAGS", "INTERNALDATE", "RFC822.SIZE", "ENVELOPE", "BODY" };
                        break;

                    case "ALL":
                        fetchItems = new string[] { "FLAGS", "INTERNALDATE", "RFC822.SIZE", "ENVELOPE" };
                        break;

                    default:
                        fetchItems = new string[] { commandArgs[1] };
                        break;
                }
            }

            if (parseSuccessful == true && fetchItems.Length > 0) {
                FetchDataItems(messageIDArr, fetchItems, out tempArr);
                SendData(tag + " OK FETCH completed\r\n");
            } else {
                SendData(string.Format("{0} BAD FETCH invalid arguments\r\n", tag));
            }
        }
        #endregion

        #region FETCHAsync
        /// <summary>
        /// Variant of FETCH that moves large requests to a background thread; the accounting of
        /// size and thread hand-off is below.
        /// </summary>
        private void FETCHAsync(string tag, string argsText) {
            ArrayList tempArr = new ArrayList();
            MessageID[] messageIDArr;
            string[] commandArgs;
            string[] fetchItems;


            bool parseSuccessful = ParseArgumentsLine(argsText, out commandArgs);

            if (serverState != IMAP.ServerStateType.Selected) {
                BadCommand(string.Format("{0} BAD FETCH not allowed in {1} state\r\n", tag, serverState));
                return;
            }

            if (parseSuccessful == false || commandArgs.Length != 2) {
                BadCommand(string.Format("{0} BAD FETCH invalid arguments\r\n", tag));
                return;
            }

            try {
                messageIDArr = selectedMailbox.GetMessageSet(commandArgs[0], false);
            } catch {
                tempArr.Add(string.Format("{0} BAD FETCH invalid arguments\r\n", tag));
                return;
            }

            //Determine which items the client wants from the message
            if (commandArgs[1].Length >= 2 && commandArgs[1][0] == '(') {
                parseSuccessful = ParseFetchItems(commandArgs[1].Substring(1, commandArgs[1].Length - 2), out fetchItems);
            } else {
                switch (commandArgs[1].ToUpperInvariant()) {
                    case "FAST":
                        fetchItems = new string[] { "FLAGS", "INTERNALDATE", "RFC822.SIZE", "ENVELOPE" };
                        break;

                    case "FULL":
                        fetchItems = new string[] { "FLAGS", "INTERNALDATE", "RFC822.SIZE", "ENVELOPE", "BODY" };
                        break;

                    case "ALL":
                        fetchItems = new string[] { "FLAGS", "INTERNALDATE", "RFC822.SIZE", "ENVELOPE" };
                        break;

                    default:
                        fetchItems = new string[] { commandArgs[1] };
                        break;
                }
            }

            if (parseSuccessful == true && fetchItems.Length > 0) {
                //Decide whether this should be an asynchronous operation
                int bytesToFetch = 0;
                // Sizes are summed only until they pass 25,600, e.g. messages of 10,000 and 20,000
                // reach 30,000 and stop the loop early.
                foreach (MessageID message in messageIDArr) {
                    bytesToFetch += ((MimeReader)selectedMailbox.GetMessage(uint.MaxValue, message.Uid)).Size;

                    if (bytesToFetch > 25600) {
                        break;
                    }
                }

                // Above the threshold the request is stored in the async fields and answered later
                // by FetchDataItemsThread; at or below it, it is answered inline.
                if (bytesToFetch > 25600) {
                    asyncIdList = messageIDArr;
                    asyncItemList = fetchItems;
                    asyncTag = tag;

                    Thread thread = new Thread(new ThreadStart(this.FetchDataItemsThread));
                    thread.Start();

                } else {
                    FetchDataItems(messageIDArr, fetchItems, out tempArr);
                    SendData(tag + " OK FETCH completed\r\n");
                }
            } else {
                BadCommand(string.Format("{0} BAD FETCH invalid arguments\r\n", tag));
            }
        }
        #endregion

        /// <summary>
        /// Single hand-off slots for the background fetch; a second hand-off before the thread
        /// reads them would overwrite them.
        /// </summary>
        MessageID[] asyncIdList;
        string[] asyncItemList;

        #region FetchDataItemsThread
        /// <summary>
        /// Performs a handed-off FETCH under AsyncLockObj so it cannot interleave with commands
        /// from ProcessAsyncData.
        /// </summary>
        private void FetchDataItemsThread() {
            ArrayList tempArr;
            lock (AsyncLockObj) {
                try {
                    tempArr = new ArrayList();
                    FetchDataItems(asyncIdList, asyncItemList, out tempArr);
                    SendData(asyncTag + " OK FETCH completed\r\n");
                } catch {
                    // If even the error reply fails, for example because the socket is gone, quit
                    // is set so the next timeout poll closes the session.
                    try {
                        BadCommand(asyncTag + " BAD FETCH invalid arguments\r\n");
                    } catch {
                        quit = true;
                    }
                }
            }
        }
        #endregion

        #region STORE
        /// <summary>
        /// Changes message flags; the arguments are a sequence set, an operation such as FLAGS,
        /// +FLAGS or -FLAGS.SILENT, and a flag list.
        /// </summary>
        private void STORE(string tag, string argsText) {
            string rejectionInfo;
            IMAP.CommandReplyType storeFlagsResult;
            ArrayList SIMAPResponseData = new ArrayList();
            string[] commandArgs;
            bool parseSuccessful = ParseArgumentsLine(argsText, out commandArgs);

            if (serverState != IMAP.ServerStateType.Selected) {
                BadCommand(string.Format("{0} BAD STORE not allowed in {1} state\r\n", tag, serverState));
                return;
            }

            if (parseSuccessful == false || commandArgs.Length != 3) {
                BadCommand(string.Format("{0} BAD STORE invalid arguments\r\n", tag));
                return;
            }

            // false means the set contains sequence positions; the untagged FETCH lines come back
            // in SIMAPResponseData and are sent before the tagged OK.
            storeFlagsResult = StoreMessageFlags(commandArgs[0], commandArgs[1], commandArgs[2], false, out SIMAPResponseData, out rejectionInfo);

            if (storeFlagsResult == IMAP.CommandReplyType.OK) {
                SIMAPResponseData.Add(tag + " OK STORE completed\r\n");
                SendData(SIMAPResponseData);
            } else {
                SendData(string.Format("{0} {1} STORE {2}\r\n", tag, storeFlagsResult, rejectionInfo));
            }
        }
        #endregion

        #region COPY
        /// <summary>
        /// Copies messages by sequence position into another mailbox, with the same size limits as
        /// APPEND.
        /// </summary>
        private void COPY(string tag, string argsText) {
            string rejectionInfo;
            IMAP.CommandReplyType copyCommandResult;

            string[] commandArgs;
            ParseArgumentsLine(argsText, out commandArgs);

            if (serverState != IMAP.ServerStateType.Selected) {
                BadCommand(string.Format("{0} BAD COPY not allowed in {1} state\r\n", tag, serverState));
                return;
            }

            if (commandArgs.Length != 2 || commandArgs[0][0] == '(' || commandArgs[1][0] == '(') {
                BadCommand(string.Format("{0} BAD COPY invalid arguments\r\n", tag));
                return;
            }
            //Check the size of the mailbox.   Don't allow the upload if
            //it exceeds the maximum size of the mailbox.
            if ((User.maxMailboxSize > 0) && ((mailboxManager.Size / 1048576) >= User.maxMailboxSize)) {
                SendData(string.Format("{0} BAD COPY mailbox size limit exceeded\r\n", tag));
                return;
            }

            //Check the size of the domain.   Don't allow the upload if
            //it exceeds the maximum size of the domain.
            if ((Domain.settings.maxSize > 0) && ((Domain.Size / 1024) > Domain.settings.maxSize)) {
                SendData(string.Format("{0} BAD COPY domain size limit exceeded\r\n", tag));
                return;
            }

            string messageSetStr = commandArgs[0];
            // Only the destination name is unquoted here; the message set is passed on as written.
            string mailboxName = CleanQuotedString(commandArgs[1]);

            copyCommandResult = CopyMessagesToMailbox(messageSetStr, mailboxName, false, out rejectionInfo);

            if (copyCommandResult == IMAP.CommandReplyType.OK) {
                SendData(tag + " OK COPY completed\r\n");
            } else {
                SendData(string.Format("{0} {1} COPY {2}\r\n", tag, copyCommandResult, rejectionInfo));
            }
        }
        #endregion

        #region UID
        /// <summary>
        /// Runs UID FETCH, STORE, COPY or SEARCH, where message sets contain UIDs instead of
        /// positions; the work is done in ProcessUIDCommand.
        /// </summary>
        private void UID(string tag, string argsText) {
            string rejectionInfo;
            ArrayList tempArr = new ArrayList();
            IMAP.CommandReplyType uidCommandResult;

            if (serverState != IMAP.ServerStateType.Selected) {
                BadCommand(string.Format("{0} BAD UID not allowed in {1} state\r\n", tag, serverState));
                return;
            }

            uidCommandResult = ProcessUIDCommand(argsText, out tempArr, out rejectionInfo);

            if (uidCommandResult == IMAP.CommandReplyType.OK) {
                tempArr.Add(tag + " OK UID completed\r\n");
                SendData(tempArr);
            } else {
                SendData(string.Format("{0} {1} UID {2}\r\n", tag, uidCommandResult, rejectionInfo));
            }
        }

        /// <summary>
        /// Hand-off fields read by the background threads; asyncTag is shared by the fetch and UID
        /// threads.
        /// </summary>
        string asyncTag = "";
        string asyncArgsText = "";

        /// <summary>
        /// Starts UID processing on a new thread and returns at once; the reply comes from
        /// ProcessUIDCommandThread.
        /// </summary>
        private void UIDAsync(string tag, string argsText) {
            if (serverState != IMAP.ServerStateType.Selected) {
                BadCommand(string.Format("{0} BAD UID not allowed in {1} state\r\n", tag, serverState));
                return;
            }
            asyncTag = tag;
            asyncArgsText = argsText;

            Thread thread = new Thread(new ThreadStart(this.ProcessUIDCommandThread));
            thread.Start();
        }

        /// <summary>
        /// Runs a handed-off UID command under AsyncLockObj; any exception is swallowed, so the
        /// client may get no tagged reply.
        /// </summary>
        private void ProcessUIDCommandThread() {
            ArrayList tempArr;
            string rejectionInfo;
            IMAP.CommandReplyType uidCommandResult;
            lock (AsyncLockObj) {
                try {
                    tempArr = new ArrayList();
                    uidCommandResult = ProcessUIDCommand(asyncArgsText, out tempArr, out rejectionInfo);

                    if (uidCommandResult == IMAP.CommandReplyType.OK) {
                        tempArr.Add(asyncTag + " OK UID completed\r\n");
                        SendData(tempArr);
                    } else {
                        SendData(string.Format("{0} {1} UID {2}\r\n", asyncTag, uidCommandResult, rejectionInfo));
                    }
                } catch { }
            }
        }
        #endregion

        #region GetLiteral
        /// <summary>
        /// Sends a continuation request and collects the literal that follows, one line at a time,
        /// until at least size characters have arrived; false means 16 seconds passed without new
        /// data.
        /// </summary>
        private bool GetLiteral(int size, out string literalStr) {
            const int literalTimeout = 16000;
            long pingTimer;
            int readSize = 0;
            StringBuilder aBuilder = new StringBuilder();
            string msgLiteralPart;

            bool reachedNewLine = false;

            literalStr = "";

            SendData("+ Ready for additional command text\r\n");

            pingTimer = Environment.TickCount;

            while (readSize < size) {
                if (clientSocket.Available > 0) {
                    // Line reads can overshoot size when the last line is longer than what
                    // remains; the whole line is kept.
                    ReadLineFromSocket(commandTimeout, out msgLiteralPart);

                    readSize += msgLiteralPart.Length;

                    aBuilder.Append(msgLiteralPart);
                    pingTimer = Environment.TickCount;

                    // For observers the chunk is split on LF and every complete line gets CRLF
                    // back, e.g. "Subject: x\r\nBody" is reported as "Subject: x\r\n" and then
                    // "Body".
                    if (clientCommandEvent != null) {
                        if (msgLiteralPart.EndsWith("\r\n")) {
                            msgLiteralPart = msgLiteralPart.Substring(0, msgLiteralPart.Length - 2);
                            reachedNewLine = true;
                        } else {
                            reachedNewLine = false;
                        }

                        msgLiteralPart = msgLiteralPart.Replace("\r", "");

                        string[] msgParts = msgLiteralPart.Split('\n');
                        for (int partIndex = 0; partIndex < msgParts.Length; partIndex++) {
                            if (partIndex == msgParts.Length - 1 && reachedNewLine == false)
                                clientCommandEvent(sessionID, msgParts[partIndex]);
                            else
                                clientCommandEvent(sessionID, msgParts[partIndex] + "\r\n");
                        }
                    }
                } else {
                    // The literal timeout restarts whenever data arrives, so only a 16-second
                    // silence ends the read, returning what was collected so far.
                    if (Environment.TickCount > pingTimer + literalTimeout) {

                        literalStr = aBuilder.ToString();
                        return false;
                    }

                    Thread.Sleep(30);
                }
            }

            literalStr = aBuilder.ToString();
            return true;
        }




        #endregion

        #region ProcessUIDCommand Member
        /// <summary>
        /// Executes the subcommand after UID; the first argument names it, and message sets are
        /// read as UIDs.
        /// </summary>
        private IMAP.CommandReplyType ProcessUIDCommand(string argsText, out ArrayList responseArr, out string rejectionInfo) {
            bool parseSuccessful;
            string[] commandArgs;
            string messageSetStr, destMailboxName;
            string[] fetchItems;
            string uidCommand = "";

            responseArr = new ArrayList();
            rejectionInfo = "";
            parseSuccessful = ParseArgumentsLine(argsText, out commandArgs);

            if (parseSuccessful == false || commandArgs.Length < 2) {
                rejectionInfo = "Bad Arguments";
                return IMAP.CommandReplyType.BAD;
            }

            uidCommand = commandArgs[0].ToUpperInvariant();
            switch (uidCommand) {
                case "FETCH":
                    if (commandArgs.Length != 3) {
                        rejectionInfo = "Bad Arguments";
                        return IMAP.CommandReplyType.BAD;
                    }

                    MessageID[] messageIDArr;

                    try {
                        // true selects UID interpretation of the message set; a malformed set
                        // throws and becomes BAD "Bad Arguments".
                        messageIDArr = selectedMailbox.GetMessageSet(commandArgs[1], true);
                    } catch {
                        rejectionInfo = "Bad Arguments";
                        return IMAP.CommandReplyType.BAD;
                    }

                    if (commandArgs[2].Length >= 2 && commandArgs[2][0] == '(') {
                        parseSuccessful = ParseFetchItems(commandArgs[2].Substring(1, commandArgs[2].Length - 2), out fetchItems);

                        if (parseSuccessful == false || fetchItems.Length == 0) {
                            rejectionInfo = "Bad Arguments";
                            return IMAP.CommandReplyType.BAD;
                        }

                        // The local UID flag means "UID not requested yet": UID responses must
                        // include the UID item, so it is appended when missing, e.g. "(FLAGS)"
                        // becomes ["FLAGS", "UID"].
                        bool UID = true;
                        for (int fetchItemCount = 0; fetchItemCount < fetchItems.Length; fetchItemCount++) {
                            if (fetchItems[fetchItemCount].ToLowerInvariant() == "uid") {
                                UID = false;
                                break;
                            }
                        }
                        if (UID) {
                            string[] fetchItemsTemp = new string[fetchItems.Length + 1];

                            for (int i = 0; i < fetchItems.Length; i++) {
                                fetchItemsTemp[i] = fetchItems[i];
                            }
                            fetchItemsTemp[fetchItems.Length] = "UID";

                            fetchItems = fetchItemsTemp;
                        }


                    } else {
                        // The macro expansions here always include UID, and the FAST list here has
                        // no ENVELOPE.
                        switch (commandArgs[2].ToUpperInvariant()) {
                            case "FAST":
                                fetchItems = new string[] { "FLAGS", "INTERNALDATE", "RFC822.SIZE", "UID" };
                                break;

                            case "FULL":
                                fetchItems = new string[] { "FLAGS", "INTERNALDATE", "RFC822.SIZE", "ENVELOPE", "BODY", "UID" };
                                break;

                            case "ALL":
                                fetchItems = new string[] { "FLAGS", "INTERNALDATE", "RFC822.SIZE", "ENVELOPE", "UID" };
                                break;

                            default:
                                fetchItems = new string[] { commandArgs[2], "UID" };
                                break;
                        }
                    }

                    FetchDataItems(messageIDArr, fetchItems, out responseArr);
                    break;

                case "STORE":
                    if (commandArgs.Length != 4) {
                        rejectionInfo = "Bad Arguments";
                        return IMAP.CommandReplyType.BAD;
                    }

                    // true makes StoreMessageFlags resolve the set by UID; the FETCH lines it
                    // produces still show sequence positions.
                    IMAP.CommandReplyType storeResult = StoreMessageFlags(commandArgs[1], commandArgs[2], commandArgs[3], true, out responseArr, out rejectionInfo);
                    if (storeResult != IMAP.CommandReplyType.OK) {
                        return storeResult;
                    }
                    break;

                case "COPY":
                    if (commandArgs.Length != 3 || commandArgs[1][0] == '(' || commandArgs[2][0] == '(') {
                        rejectionInfo = "invalid arguments";
                        return IMAP.CommandReplyType.BAD;
                    }

                    //Check the size of the mailbox.   Don't allow the upload if
                    //it exceeds the maximum size of the mailbox.
                    if ((User.maxMailboxSize > 0) && ((mailboxManager.Size / 1048576) >= User.maxMailboxSize)) {
                        rejectionInfo = "max mailbox size exceeded";
                        return IMAP.CommandReplyType.BAD;
                    }

                    //Check the size of the domain.   Don't allow the upload if
                    //it exceeds the maximum size of the domain.
                    if ((Domain.settings.maxSize > 0) && ((Domain.Size / 1024) > Domain.settings.maxSize)) {
                        rejectionInfo = "max domain size exceeded";
                        return IMAP.CommandReplyType.BAD;
                    }

                    messageSetStr = commandArgs[1];
                    destMailboxName = commandArgs[2];

                    // The destination is unquoted here with the same unescaping as
                    // CleanQuotedString, e.g. "\"Sent Items\"" becomes Sent Items.
                    if (destMailboxName[0] == '"') {
                        destMailboxName = destMailboxName.Substring(1, destMailboxName.Length - 2).Replace("\\\\", "\\").Replace("\\\"", "\"");
                    }

                    return CopyMessagesToMailbox(messageSetStr, destMailboxName, true, out rejectionInfo);

                case "SEARCH":
                    ArrayList searchResults = null;
                    IMAP.CommandReplyType searchCommandResult;
                    // The first argument, "SEARCH", is replaced with "ALL", so "UID SEARCH UNSEEN"
                    // searches with ["ALL", "UNSEEN"].
                    commandArgs[0] = "ALL";
                    MailboxAnalyzer analyzer = new MailboxAnalyzer();
                    if (analyzer.DoSearch(selectedMailbox, commandArgs, -1, -1, ref searchResults, ref rejectionInfo)) {
                        searchCommandResult = IMAP.CommandReplyType.OK;
                    } else {
                        searchCommandResult = IMAP.CommandReplyType.BAD;
                    }

                    // Matches are reported by UID, e.g. "* SEARCH 101 107", and nothing is added
                    // when there are no matches.
                    if (searchCommandResult == IMAP.CommandReplyType.OK && searchResults.Count > 0) {
                        string searchResponseStr = "* SEARCH";
                        foreach (MessageID messageID in searchResults) {
                            searchResponseStr += " " + messageID.Uid.ToString();
                        }

                        searchResponseStr += "\r\n";
                        responseArr.Add(searchResponseStr);
                    }

                    return searchCommandResult;


                default:
                    rejectionInfo = "invalid arguments";
                    return IMAP.CommandReplyType.BAD;
            }

            return IMAP.CommandReplyType.OK;
        }
        #endregion

        #region FETCHDataItems
        /// <summary>
        /// Streams untagged FETCH responses for each message straight to the socket; replyArr is
        /// always returned empty.
        /// </summary>
        private void FetchDataItems(MessageID[] idList, string[] itemList, out ArrayList replyArr) {
            MailMessage message = null;
            ImapMessageWrapper wrapper;
            bool haveWritten = false;

            replyArr = new ArrayList();

            foreach (MessageID messageID in idList) {

                // A UID that no longer resolves to a message yields null, and that message is
                // skipped without any response line.
                message = selectedMailbox.GetMessage(uint.MaxValue, messageID.Uid);
                if (message != null) {
                    wrapper = new ImapMessageWrapper(message, FetchReceiver);  
                    haveWritten = false;

                    // The response is written piece by piece, e.g. for position 3 with FLAGS and
                    // UID: "* 3 FETCH (", the FLAGS part, a space, the UID part, then ")\r\n".
                    SendData(string.Format("* {0} FETCH (", messageID.Position));

                    foreach (string item in itemList) {
                        // Refreshing the clock per item keeps a long multi-message fetch alive
                        // under the inactivity timeout.
                        lastCommandTime = Environment.TickCount;

                        if (haveWritten) {
                            SendData(new byte[] { (byte)' ' });
                        } else {
                            haveWritten = true;
                        }


                        try {
                            // The wrapper writes the item through FetchReceiver; a failed item is
                            // logged and skipped, but the separator before it has already been
                            // sent.
                            wrapper.GetPart(item);
                        } catch (Exception exp) {
                            if (log != null) log.Add(string.Format("[{0}][{1}] Failed to fetch data item '{2}'.\r\n{3}", connectedIP, sessionID, item, exp.ToString()), LogLevels.Exceptions);
                        }


                    }

                    SendData(")\r\n");

                    replyArr.Clear();
                }
            }
        }


        #endregion

        #region CopyMessagesToMailbox
        /// <summary>
        /// Copies the messages in a set from the selected mailbox into another mailbox, then
        /// registers the destination with the mailbox cleaner if an auto-clean rule applies.
        /// </summary>
        private IMAP.CommandReplyType CopyMessagesToMailbox(string messageSetStr, string destMailboxName, bool byUID, out string rejectionInfo) {
            MessageID[] messageSet;
            bool prevMailboxReadMode = isMailboxReadOnly;
            // The flag is cleared first so that GetMailbox's shared-mailbox lookup alone decides
            // whether the destination is read-only.
            isMailboxReadOnly = false; //so we can fetch destination mailbox entitles
            Mailbox destMailbox = GetMailbox(destMailboxName);
            MailMessage mimeReader = null;
            rejectionInfo = "";

            if (isMailboxReadOnly) {
                rejectionInfo = "destination mailbox is readonly";
                return IMAP.CommandReplyType.BAD;
            }

            isMailboxReadOnly = prevMailboxReadMode;

            try {
                messageSet = selectedMailbox.GetMessageSet(messageSetStr, byUID);
            } catch {
                rejectionInfo = "invalid arguments";
                return IMAP.CommandReplyType.BAD;
            }

            // The destination is checked only after the message set has been parsed, so a
            // malformed set reports BAD before a missing destination reports NO.
            if (destMailbox == null) {
                rejectionInfo = "[TRYCREATE] destination mailbox does not exist";
                return IMAP.CommandReplyType.NO;
            }

            foreach (MessageID messageID in messageSet) {
                // Messages whose UID no longer resolves are skipped without error.
                mimeReader = selectedMailbox.GetMessage(uint.MaxValue, messageID.Uid);

                if (mimeReader != null)
                    destMailbox.AddMessageCopy(mimeReader); 
            }

            //Begin mailbox cleaner for auto clean settings
            AutoCleanSetting setting = default(AutoCleanSetting);
            try {
                long mailboxSize = destMailbox.Size;
                Domain domain = null;
                User user = null;

                //Get the origin domain and user since only those can change the auto clean settings.
                if (mailman.GetDomain(EvbeDex.Common.Parser.StripDomain(this.userName), out domain) && mailman.GetUser(this.userName, ref user) &&
                    MailboxCleaner.GetAutoCleanSetting(domain, user, destMailboxName, mailboxSize, ref setting)) {

                    mailman.mailboxCleaner.Add(this.userName, destMailboxName, setting);
                }
            } catch { }
            //End

            return IMAP.CommandReplyType.OK;
        }
        #endregion

        #region StoreMessageFlags
        /// <summary>
        /// Applies a flag change to each message in the set and builds one untagged FETCH line per
        /// message unless the operation ends in .SILENT.
        /// </summary>
        private IMAP.CommandReplyType StoreMessageFlags(string messageSetStr, string commandType, string flagsListStr, bool byUID, out ArrayList responseArr, out string rejectionInfo) {
            MessageID[] messageSet;
            IMAP.FlagStoreType flagOperationType = IMAP.FlagStoreType.Replace;
            bool silentOperation = false;
            bool parseSuccessful;
            string[] flagsArr = null;
            MailMessage message = null;
            bool markedAnswered, markedDeleted, markedDraft, markedFlagged, markedSeen;
            // Only a capacity hint for the reused response buffer.
            StringBuilder responseStr = new StringBuilder(8 * 8 + 1);

            rejectionInfo = "";
            responseArr = new ArrayList();

            // Refused when the selected mailbox was opened read-only by EXAMINE or via a shared
            // mailbox without write permission.
            if (isMailboxReadOnly) {
                rejectionInfo = "mailbox is readonly";
                return IMAP.CommandReplyType.BAD;
            }

            try {
                messageSet = selectedMailbox.GetMessageSet(messageSetStr, byUID);
            } catch {
                rejectionInfo = "Bad Arguments";
                return IMAP.CommandReplyType.BAD;
            }

            // A parenthesised list is tokenized, e.g. "(\Seen \Flagged)" gives two flags; a bare
            // value is treated as a single flag.
            if (flagsListStr.Length >= 2 && flagsListStr[0] == '(') {
                parseSuccessful = ParseArgumentsLine(flagsListStr.Substring(1, flagsListStr.Length - 2), out flagsArr);

                if (parseSuccessful == false || flagsArr.Length == 0) {
                    rejectionInfo = "Bad Arguments";
                    return IMAP.CommandReplyType.BAD;
                }
            } else {
                flagsArr = new string[] { flagsListStr };
            }

            // The operation comes from the item name: "+FLAGS" adds, "-FLAGS" removes, and
            // anything else replaces the whole set.
            if (commandType.IndexOf("+") != -1) {
                flagOperationType = IMAP.FlagStoreType.Add;
            } else if (commandType.IndexOf("-") != -1) {
                flagOperationType = IMAP.FlagStoreType.Remove;
            }

            if (commandType.ToUpperInvariant().IndexOf(".SILENT") != -1) {
                silentOperation = true;
            }

            foreach (MessageID messageID in messageSet) {
                message = selectedMailbox.GetMessage(uint.MaxValue, messageID.Uid);

                if (message != null) {
                    // Replace starts from all flags cleared, so "FLAGS (\Seen)" leaves only \Seen
                    // set.
                    if (flagOperationType == IMAP.FlagStoreType.Replace) {
                        markedAnswered = markedDeleted = markedDraft = markedFlagged = markedSeen = false;

                        foreach (string flagStr in flagsArr) {
                            switch (flagStr.ToUpperInvariant()) {
                                case "\\DELETED":
                                    markedDeleted = true;
                                    break;

                                case "\\SEEN":
                                    markedSeen = true;
                                    break;

                                case "\\ANSWERED":
                                    markedAnswered = true;
                                    break;

                                case "\\FLAGGED":
                                    markedFlagged = true;
                                    break;

                                case "\\DRAFT":
                                    markedDraft = true;
                                    break;

                                // Only the five system flags are accepted, compared
                                // case-insensitively; any other keyword returns BAD.
                                default:
                                    rejectionInfo = "invalid arguments";
                                    return IMAP.CommandReplyType.BAD;
                            }
                        }
                    } else if (flagOperationType == IMAP.FlagStoreType.Add) {
                        markedAnswered = message.Flags.isAnswered;
                        markedDeleted = message.Flags.isDeleted;
                        markedDraft = message.Flags.isDraft;
                        markedFlagged = message.Flags.isFlagged;
                        markedSeen = message.Flags.isSeen;

                        foreach (string flagStr in flagsArr) {
                            switch (flagStr.ToUpperInvariant()) {
                                case "\\DELETED":
                                    markedDeleted = true;
                                    break;

                                case "\\SEEN":
                                    markedSeen = true;
                                    break;

                                case "\\ANSWERED":
                                    markedAnswered = true;
                                    break;

                                case "\\FLAGGED":
                                    markedFlagged = true;
                                    break;

                                case "\\DRAFT":
                                    markedDraft = true;
                                    break;

                                default:
                                    rejectionInfo = "invalid arguments";
                                    return IMAP.CommandReplyType.BAD;
                            }
                        }
                    } else {
                        markedAnswered = message.Flags.isAnswered;
                        markedDeleted = message.Flags.isDeleted;
                        markedDraft = message.Flags.isDraft;
                        markedFlagged = message.Flags.isFlagged;
                        markedSeen = message.Flags.isSeen;

                        foreach (string flagStr in flagsArr) {
                            switch (flagStr.ToUpperInvariant()) {
                                case "\\DELETED":
                                    markedDeleted = false;
                                    break;

                                case "\\SEEN":
                                    markedSeen = false;
                                    break;

                                case "\\ANSWERED":
                                    markedAnswered = false;
                                    break;

                                case "\\FLAGGED":
                                    markedFlagged = false;
                                    break;

                                case "\\DRAFT":
                                    markedDraft = false;
                                    break;

                                default:
                                    rejectionInfo = "invalid arguments";
                                    return IMAP.CommandReplyType.BAD;
                            }
                        }
                    }

                    message.Flags.isAnswered = markedAnswered;
                    message.Flags.isDeleted = markedDeleted;
                    message.Flags.isDraft = markedDraft;
                    message.Flags.isFlagged =  markedFlagged;
                    message.Flags.isSeen = markedSeen;

                    bool firstFlagSet = false;

                    if (silentOperation == false) {
                        responseStr.Length = 0;
                        // Flags are written in upper case in a fixed order, e.g. "* 4 FETCH (FLAGS
                        // (\SEEN \FLAGGED))"; firstFlagSet decides whether a separating space goes
                        // before each one.
                        responseStr.AppendFormat("* {0} FETCH (FLAGS (", messageID.Position);

                        if (markedAnswered) {
                            responseStr.Append(" \\ANSWERED");
                            firstFlagSet = true;
                        }

                        if (markedDeleted) {
                            if (!firstFlagSet) {
                                responseStr.Append("\\DELETED");
                                firstFlagSet = true;
                            }
                            else {
                                responseStr.Append(" \\DELETED");
                            }
                        }

                        if (markedSeen) {
                            if (!firstFlagSet) {
                                responseStr.Append("\\SEEN");
                                firstFlagSet = true;
                            } else {
                                responseStr.Append(" \\SEEN");
                            }
                        }

                        if (markedDraft) {
                            if (!firstFlagSet) {
                                responseStr.Append("\\DRAFT");
                                firstFlagSet = true;
                            } else {
                                responseStr.Append(" \\DRAFT");
                            }
                        }

                        if (markedFlagged) {
                            if (!firstFlagSet) {
                                responseStr.Append("\\FLAGGED");
                                firstFlagSet = true;
                            } else {
                                responseStr.Append(" \\FLAGGED");
                            }
                        }

                        responseStr.Append("))\r\n");
                        responseArr.Add(responseStr.ToString());
                    }
                }
            }

            // The status event tells other sessions' IDLE delegates which messages changed, after
            // which the state is saved with false passed to SaveState.
            if (selectedMailbox.statusEvent != null)
                selectedMailbox.statusEvent(messageSet);

            selectedMailbox.SaveState(false);

            return IMAP.CommandReplyType.OK;
        }
        #endregion

        #region DoExpunge
        /// <summary>
        /// Removes deleted messages via Mailbox.Expunge, which fills the list with their sequence
        /// numbers, and turns each into an "* n EXPUNGE" line in the order returned.
        /// </summary>
        private ArrayList DoExpunge() {
            ArrayList resultsArr = new ArrayList();
            ArrayList expungedArr = new ArrayList();

            selectedMailbox.Expunge(expungedArr);

            for (int messageCount = 0; messageCount < expungedArr.Count; messageCount++)
                resultsArr.Add(string.Format("* {0} EXPUNGE\r\n", expungedArr[messageCount]));

            return resultsArr;
        }
        #endregion

        #region GetMailboxStatus
        /// <summary>
        /// Builds the untagged STATUS reply for any mailbox, own or shared, without changing the
        /// selection.
        /// </summary>
        private IMAP.CommandReplyType GetMailboxStatus(string mailboxName, string dataItemList, out string statusResponse, out string rejectionInfo) {
            string[] dataItemArr = null;
            string itemName;
            bool firstParam = true;

            // The lookup is only a probe, so the selected mailbox's read-only flag is restored
            // afterwards.
            bool prevMailboxReadMode = isMailboxReadOnly;
            Mailbox mailbox = GetMailbox(mailboxName);
            isMailboxReadOnly = prevMailboxReadMode;

            // A name containing a space is sent as a literal, e.g. "My Box" becomes "{6}\r\nMy
            // Box".
            if (mailboxName.IndexOf(" ") != -1) {
                mailboxName = string.Format("{{{0}}}\r\n{1}", mailboxName.Length, mailboxName);
            }

            statusResponse = "* STATUS " + mailboxName + " ";
            rejectionInfo = "";

            if (mailbox == null) {
                rejectionInfo = "mailbox does not exist";
                return IMAP.CommandReplyType.BAD;
            }

            // Item names are matched case-sensitively and must be upper case; an empty list splits
            // into one empty item, which the default case rejects.
            dataItemArr = dataItemList.Split(' ');

            if (dataItemArr.Length == 0) {
                rejectionInfo = "invalid arguments";
                return IMAP.CommandReplyType.BAD;
            }

            // Items are appended in request order, e.g. "MESSAGES UNSEEN" gives "* STATUS INBOX
            // (MESSAGES 10 UNSEEN 3)".
            foreach (string itemParam in dataItemArr) {
                switch (itemName = itemParam) {
                    case "MESSAGES":
                        statusResponse += (!firstParam ? " MESSAGES " : "(MESSAGES ");
                        statusResponse += mailbox.MessageArr.Count;
                        firstParam = false;
                        break;

                    case "RECENT":
                        statusResponse += (!firstParam ? " RECENT " : "(RECENT ");
                        statusResponse += mailbox.GetRecentCount();
                        firstParam = false;
                        break;

                    case "UIDNEXT":
                        statusResponse += (!firstParam ? " UIDNEXT " : "(UIDNEXT ");
                        statusResponse += mailbox.NextUid;
                        firstParam = false;
                        break;

                    case "UIDVALIDITY":
                        statusResponse += (!firstParam ? " UIDVALIDITY " : "(UIDVALIDITY ");
                        statusResponse += mailbox.UidValidityValue;
                        firstParam = false;
                        break;

                    case "UNSEEN":
                        statusResponse += (!firstParam ? " UNSEEN " : "(UNSEEN ");
                        statusResponse += mailbox.GetUnseenCount();
                        firstParam = false;
                        break;

                    default:
                        rejectionInfo = "invalid argument: " + itemName;
                        return IMAP.CommandReplyType.BAD;
                }
            }

            statusResponse = statusResponse + ")";

            return IMAP.CommandReplyType.OK;
        }
        #endregion

        #region SubscribeToMailbox
        /// <summary>
        /// Subscribes to one of the user's own mailboxes via the manager, or otherwise to a shared
        /// mailbox by flagging its connector.
        /// </summary>
        private IMAP.CommandReplyType SubscribeToMailbox(string mailboxName, out string rejectionInfo) {
            rejectionInfo = "";

            // No manager means no successful login yet.
            if (mailboxManager == null) {
                rejectionInfo = "mailbox not selected";
                return IMAP.CommandReplyType.BAD;
            }

            Mailbox mailbox = mailboxManager.GetMailbox(mailboxName);

            if (mailbox != null) {
                if (mailboxManager.Subscribe(mailboxName, ref rejectionInfo) == false) {
                    return IMAP.CommandReplyType.BAD;
                }
            } else if (SetSharedMailboxSubscription(mailboxName, true) == false) {
                return IMAP.CommandReplyType.BAD;
            }

            return IMAP.CommandReplyType.OK;
        }
        #endregion

        #region UnsubscribeToMailbox
        private IMAP.CommandReplyType UnsubscribeToMailbox(string mailboxName, out string rejectionInfo) {
            rejectionInfo = "";

            if (mailboxManager == null) {
                rejectionInfo = "mailbox not selected";
                return IMAP.CommandReplyType.BAD;
            }

            Mailbox mailbox = mailboxManager.GetMailbox(mailboxName);

            if (mailbox != null) {
                if (mailboxManager.Unsubscribe(mailboxName, ref rejectionInfo) == false) {
                    return IMAP.CommandReplyType.BAD;
                }
            } else if (SetSharedMailboxSubscription(mailboxName, false) == false) {
                return IMAP.CommandReplyType.BAD;
            }

            return IMAP.CommandReplyType.OK;
        }
        #endregion

        #region RenameMailbox
        /// <summary>
        /// Own mailboxes are renamed in the store; for a shared mailbox only the connector's
        /// display name changes, and the owner's mailbox keeps its name.
        /// </summary>
        private IMAP.CommandReplyType RenameMailbox(string existingMailboxName, string newMailboxName, out string rejectionInfo) {
            rejectionInfo = "";

            Mailbox existingMailbox = mailboxManager.GetMailbox(existingMailboxName);

            if (existingMailbox != null) {
                if (mailboxManager.RenameMailbox(existingMailboxName, newMailboxName, ref rejectionInfo) == false) {
                    return IMAP.CommandReplyType.NO;
                }
            } else if (RenameSharedMailbox(existingMailboxName, newMailboxName) == false) {
                rejectionInfo = string.Format("Could not find mailbox '{0}' to rename", existingMailboxName);
                return IMAP.CommandReplyType.NO;
            }

            return IMAP.CommandReplyType.OK;
        }

        #endregion

        #region CreateMailbox
        /// <summary>
        /// Creates a mailbox, first creating any missing parent levels of a "/"-separated path.
        /// </summary>
        private IMAP.CommandReplyType CreateMailbox(string newMailbox, out string rejectionInfo) {
            bool mailboxExists;
            string currentCreateMailbox;

            // Any of these characters rejects the name before anything is created.
            char[] invalidChars = new char[] { '\\', '\"', ':', '*', '?', '<', '>', '|' };
            foreach (char invalidChar in invalidChars) {
                if (newMailbox.IndexOf(invalidChar) != -1) {

                    rejectionInfo = "The characters \\/\":*?<>| are not allowed in a folder name.";
                    return IMAP.CommandReplyType.NO;
                }
            }

            rejectionInfo = "";
            
            // For "A/B/C", the levels "A" and "A/B" are created if no existing name matches them
            // case-insensitively; the results of these parent creations are not checked.
            if (newMailbox.IndexOf('/') != -1) {
                string[] tokens = newMailbox.Split('/');

                for (int i = 0; i < tokens.Length - 1; i++) {
                    currentCreateMailbox = string.Join("/", tokens, 0, i + 1);

                    mailboxExists = false;
                    foreach (MailboxInfo mailboxName in mailboxManager.MailboxNames) {
                        if (string.Compare(mailboxName.name, currentCreateMailbox, true) == 0) {
                            mailboxExists = true;
                        }
                    }

                    if (mailboxExists == false) {
                        mailboxManager.CreateMailbox(currentCreateMailbox);
                    }
                }
            }

            // A false result from the manager is reported as an existing mailbox.
            if (mailboxManager.CreateMailbox(newMailbox) == false) {
                rejectionInfo = "Mailbox already exists";
                return IMAP.CommandReplyType.NO;
            }

            return IMAP.CommandReplyType.OK;
        }
        #endregion

        #region DeleteMailbox
        /// <summary>
        /// Deletes an own mailbox via the manager; for a shared mailbox only this user's connector
        /// is removed, and the owner's mailbox is untouched.
        /// </summary>
        private IMAP.CommandReplyType DeleteMailbox(string mailboxName, out string rejectionInfo) {
            rejectionInfo = "";

            if (mailboxManager == null) {
                return IMAP.CommandReplyType.BAD;
            }

            Mailbox existingMailbox = mailboxManager.GetMailbox(mailboxName);

            if (existingMailbox != null) {
                if (mailboxManager.DeleteMailbox(mailboxName, ref rejectionInfo) == false) {
                    return IMAP.CommandReplyType.BAD;
                }
            } else if (DeleteSharedMailbox(mailboxName) == false) {
                rejectionInfo = string.Format("Could not find mailbox '{0}' to delete", mailboxName);
                return IMAP.CommandReplyType.BAD;
            }

            return IMAP.CommandReplyType.OK;
        }
        #endregion

        #region Local Private Properties
        /// <summary>
        /// Looked up lazily from DomainName; a failed lookup leaves it null, and the lookup is
        /// tried again on the next access.
        /// </summary>
        Domain Domain {
            get {
                if (domain == null) {
                    mailman.GetDomain(DomainName, out domain);
                }
                return domain;
            }
        }

        /// <summary>
        /// Looked up lazily from userName with the same retry-on-null behaviour; the quota checks
        /// and shared-mailbox helpers use it.
        /// </summary>
        User User {
            get {
                if (user == null) {
                    mailman.GetUser(userName, ref user);
                }
                return user;
            }
        }

        #endregion

        #region Local IMAP User info
        /// <summary>
        /// Gets the user name for the session
        /// </summary>
        public string UserName {
            // Empty until LOGIN succeeds.
            get { return userName; }
        }

        /// <summary>
        /// Cached once non-empty; it is derived by StripDomain from the login name, so it should be
        /// read only after LOGIN.
        /// </summary>
        string DomainName {
            get {
                if (this.domainName.Length == 0) {
                    this.domainName = EvbeDex.Common.Parser.StripDomain(this.userName);
                }
                return this.domainName;
            }
        }
        #endregion



        #region SelectMailbox
        /// <summary>
        /// Resolves and selects a mailbox and gathers the counts SELECT and EXAMINE report.
        /// </summary>
        private IMAP.CommandReplyType SelectMailbox(string mailbox, bool readOnly, out IMAP.MailboxInfo mailboxInfo, out string rejectionInfo) {
            // Path separators are normalised, e.g. "Inbox/Sub" becomes "Inbox\Sub".
            mailbox = mailbox.Replace("/", "\\");

            rejectionInfo = "";
            mailboxInfo = new IMAP.MailboxInfo();

            // GetMailbox resets the flag and a shared lookup may set it, so readOnly is applied
            // again afterwards; EXAMINE is therefore always read-only, while SELECT becomes
            // read-only only when the shared-mailbox permission check says so.
            isMailboxReadOnly = readOnly;
            // Assigning through the property also moves the IDLE delegates to the new mailbox, or
            // only detaches them when the lookup returns null.
            selectedMailbox = GetMailbox(mailbox);
            if (readOnly)
                isMailboxReadOnly = true;

            if (selectedMailbox == null) {
                rejectionInfo = "mailbox does not exist";
                return IMAP.CommandReplyType.BAD;
            }

            mailboxInfo.numExists = selectedMailbox.MessageArr.Count;
            mailboxInfo.numRecent = selectedMailbox.GetRecentCount();
            mailboxInfo.firstUnseen = selectedMailbox.GetFirstUnseenPosition();
            mailboxInfo.flagsStr = "\\Answered \\Flagged \\Deleted \\Seen \\Draft";
            mailboxInfo.permanentFlagsStr = "\\Answered \\Flagged \\Deleted \\Seen \\Draft";
            mailboxInfo.uidValidityStr = selectedMailbox.UidValidityValue.ToString();

            return IMAP.CommandReplyType.OK;
        }
        #endregion

        #region ValidateUser
        /// <summary>
        /// Checks credentials and, on success, opens the user's mailbox manager for this session.
        /// </summary>
        private IMAP.CommandReplyType ValidateUser(string userName, string password, out string rejectionInfo) {
            rejectionInfo = "";

            List list = null;
            User user = null;
            Domain dom = null;

            // A name that resolves to a mailing list authenticates with the list moderator's
            // password.
            if (mailman.GetList(userName, out list)) {
                if (mailman.Login(list.moderator, password) == false) {
                    rejectionInfo = "bad username or password";
                    return IMAP.CommandReplyType.NO;
                }
            } else {
                // For ordinary users the password, the domain record, the user record and both
                // enabled flags must all pass, and every failure returns the same NO text.
                if (mailman.Login(userName, password) == false ||
                mailman.GetDomain(EvbeDex.Common.Parser.StripDomain(userName), out dom) == false ||
                mailman.GetUser(userName, ref user) == false) {
                    rejectionInfo = "bad username or password";
                    return IMAP.CommandReplyType.NO;
                }

                if (dom.settings.isEnabled == false || user.Settings.isEnabled == false) {
                    rejectionInfo = "bad username or password";
                    return IMAP.CommandReplyType.NO;
                }
            }

            // Access to the mailbox store is requested per session ID; ReleaseAccess at the end of
            // the session returns it.
            if (mailman.RequestMailbox(userName, sessionID, false, out mailboxManager) != MailboxAccessReplyType.OK) {
                rejectionInfo = "bad username or password";
                return IMAP.CommandReplyType.NO;
            }            
            // The ping handler answers the manager's session pings; EndAsyncProcessing removes it
            // again.
            mailboxManager.sessionPingEvent += new SessionPingDelegate(this.MailboxPingHandler);

            mailman.LastLoginTimes.UpdateUser(userName);

            return IMAP.CommandReplyType.OK;
        }
        #endregion

        #region GetMailbox
        /// <summary>
        /// Looks up a mailbox by name, the user's own mailboxes first and shared connectors second,
        /// so an own mailbox hides a shared one with the same display name.
        /// </summary>
        private Mailbox GetMailbox(string mailboxName) {
            isMailboxReadOnly = false;
            Mailbox mailbox = null;

            if (mailboxManager != null) {
                mailbox = mailboxManager.GetMailbox(mailboxName);
            }

            if (mailbox == null) {
                mailbox = GetSharedMailbox(mailboxName);
            }

            return mailbox;
        }

        /// <summary>
        /// Returns a shared Mailbox object that is in the user's shared connectors which was
        /// shared by another user.
        /// </summary>
        /// <param name="mailboxName"></param>
        /// <returns></returns>
        private Mailbox GetSharedMailbox(string mailboxName) {
            // Shared mailboxes are matched by display name, trimmed and compared
            // case-insensitively, among connectors of the Mailbox type; the first match wins.
            string ciMailboxName = mailboxName.Trim().ToLowerInvariant();
            Mailbox sharedMailbox = null;
            MailboxManager manager = null;
            string ownerUsername;

            foreach (ShareConnector shareConnector in User.ShareConnectors) {
                if (shareConnector.Type == ShareType.Mailbox &&
                    shareConnector.ItemFriendlyName.Trim().ToLowerInvariant() == ciMailboxName) {
                    //Found it
                    ownerUsername = String.Format("{0}@{1}", shareConnector.OwnerUsername, this.DomainName);
                    mailman.GetMailboxManager(ownerUsername, out manager);
                    sharedMailbox = manager.GetMailbox(shareConnector.ItemOriginalName);

                    if (isMailboxReadOnly) {
                        break; //Readonly trumps
                    }

                    // Sets the session-wide read-only flag from the share permission, which is why
                    // callers that only probe save and restore it.
                    isMailboxReadOnly = IsSharedMailboxReadOnly(shareConnector, sharedMailbox);

                    break;
                }
            }

            return sharedMailbox;
        }

        /// <summary>
        /// Sets the subscription status of the shared mailbox.
        /// </summary>
        /// <param name="mailboxName"></param>
        /// <param name="subscribe"></param>
        /// <returns></returns>
        private bool SetSharedMailboxSubscription(string mailboxName, bool subscribe) {
            // Updates the subscription flag on the first matching shared connector and saves the
            // user; false means there is no such connector.
            string ciMailboxName = mailboxName.Trim().ToLowerInvariant();

            foreach (ShareConnector shareConnector in User.ShareConnectors) {
                if (shareConnector.Type == ShareType.Mailbox &&
                    shareConnector.ItemFriendlyName.Trim().ToLowerInvariant() == ciMailboxName) {
                    //Found it
                    shareConnector.Subscribed = subscribe;
                    User.Save();

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Renames the shared mailbox.
        /// </summary>
        /// <param name="existingMailboxName"></param>
        /// <param name="newMailboxName"></param>
        /// <returns></returns>
        private bool RenameSharedMailbox(string existingMailboxName, string newMailboxName) {
            // Only the connector's display name changes, and it is stored exactly as supplied.
            string ciMailboxName = existingMailboxName.Trim().ToLowerInvariant();

            foreach (ShareConnector shareConnector in User.ShareConnectors) {
                if (shareConnector.Type == ShareType.Mailbox &&
                    shareConnector.ItemFriendlyName.Trim().ToLowerInvariant() == ciMailboxName) {
                    //Found it
                    shareConnector.ItemFriendlyName = newMailboxName;
                    User.Save();

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Removes the connector from the client's sharing list
        /// </summary>
        /// <param name="mailboxName"></param>
        /// <returns></returns>
        private bool DeleteSharedMailbox(string mailboxName) {
            // Removes the first matching connector by key and saves the user.
            string ciMailboxName = mailboxName.Trim().ToLowerInvariant();

            foreach (ShareConnector shareConnector in User.ShareConnectors) {
                if (shareConnector.Type == ShareType.Mailbox &&
                    shareConnector.ItemFriendlyName.Trim().ToLowerInvariant() == ciMailboxName) {
                    //Found it
                    User.RemoveShareConnector(shareConnector.Key);
                    User.Save();
                    
                    return true;
                }
            }

            return false;
        }
        #endregion

        #region IsSharedMailboxReadOnly
        /// <summary>
        /// Only ReadWrite permission makes a shared mailbox writable; every other permission value
        /// is treated as read-only.
        /// </summary>
        private bool IsSharedMailboxReadOnly(ShareConnector sharedItem, Mailbox sharedMailbox) {
            try {
                SharingPermission permissions =
            this.mailman.GetMailboxSharePermission(this.UserName, sharedItem, sharedMailbox);
                switch (permissions) {
                    case SharingPermission.ReadWrite:
                        return false;
                    default:
                        return true;
                }
            } catch {
                return false;
            }
        }
        #endregion

        #region MailboxPingHandler
        /// <summary>
        /// Answers the manager's session ping by checking this session ID in with it.
        /// </summary>
        private void MailboxPingHandler(object sender, SessionPingEventArgs args) {
            mailboxManager.SessionCheckIn(this.sessionID);
        }
        #endregion

        #region ParseCommand
        /// <summary>
        /// Splits a command line into tag, command and arguments at its first two spaces.
        /// </summary>
        private void ParseCommand(string commandLine, out string tag, out string command, out string argsText) {
            int index = 0;
            tag = "";
            command = "";
            argsText = "";

            commandLine = commandLine.Trim();

            // Runs of spaces are collapsed, e.g. "a1  LOGIN  bob pw" becomes "a1 LOGIN bob pw",
            // giving tag "a1", command "LOGIN" and arguments "bob pw".
            while (commandLine.IndexOf("  ") != -1)
                commandLine = commandLine.Replace("  ", " ");

            int spaceIndex = commandLine.IndexOf(" ");
            // A line without any space, such as "DONE", leaves all three parts empty.
            if (spaceIndex != -1) {
                tag = commandLine.Substring(index, spaceIndex);
            } else return;

            if (commandLine.Length > spaceIndex) {
                index = spaceIndex + 1;
                spaceIndex = commandLine.IndexOf(" ", index);
                if (spaceIndex != -1) {
                    command = commandLine.Substring(index, spaceIndex - index);
                } else {
                    command = commandLine.Substring(index);
                }
            } else return;

            // With no space after the command, e.g. "a2 NOOP", the arguments stay empty.
            if (commandLine.Length > spaceIndex && spaceIndex != -1) {
                argsText = commandLine.Substring(spaceIndex + 1);
            }

        }
        #endregion

        #region ParseArgumentsLine

        /// <summary>
        /// Tokenizes IMAP arguments into parenthesised groups (nesting allowed, parentheses kept),
        /// quoted strings (quotes kept) and atoms whose bracketed sections may contain spaces; an
        /// empty line gives an empty array and true.
        /// </summary>
        public bool ParseArgumentsLine(string argsLine, out string[] parsedArguments) {
            // Escaped backslashes and quotes are replaced by two placeholder characters of the
            // same length, so indices still match argsLine while the closing-quote scan skips
            // escaped quotes.
            string maskedArgs = argsLine.Replace("\\\\", "**").Replace("\\\"", "**");

            ArrayList tempArr = new ArrayList();
            int startIndex = 0;
            int endIndex = 0;
            int nestCount = 0;

            parsedArguments = null;

            while (endIndex < argsLine.Length) {
                switch (argsLine[endIndex]) {
                    case '(':
                        startIndex = endIndex;

                        // An opening parenthesis at the very end of the line fails the whole
                        // parse.
                        if (++endIndex == argsLine.Length) {
                            return false;
                        }

                        // "()" becomes its own token.
                        if (argsLine[endIndex] == ')') {
                            tempArr.Add("()");
                            endIndex++;
                        } else {
                            nestCount = 1;

                            while (nestCount > 0) {
                                if (++endIndex == argsLine.Length) {
                                    break;
                                }

                                switch (argsLine[endIndex]) {
                                    case ')':
                                        nestCount--;
                                        break;

                                    case '(':
                                        nestCount++;
                                        break;
                                }
                            }

                            // The group must be closed and followed by a space or the end of the
                            // line, e.g. "(A)B" fails, while "(X (Y)) Z" gives "(X (Y))" and "Z".
                            if (endIndex < argsLine.Length) {
                                if (endIndex + 1 < argsLine.Length && argsLine[endIndex + 1] != ' ') {
                                    return false;
                                }
                                tempArr.Add(argsLine.Substring(startIndex, endIndex + 1 - startIndex));
                            } else {
                                return false;
                            }

                            endIndex++;
                        }

                        break;

                    case '\"':
                        startIndex = endIndex;

                        if (++endIndex == argsLine.Length) {
                            return false;
                        }

                        // "\"\"" is kept as a two-character token, so callers can still test its
                        // first character.
                        if (argsLine[endIndex] == '\"') {
                            tempArr.Add("\"\"");
                            endIndex++;
                        } else {
                            do {
                                endIndex++;
                            }
                            while (endIndex < argsLine.Length && maskedArgs[endIndex] != '\"');

                            // An unterminated quote, or a closing quote followed by anything but a
                            // space, fails the parse.
                            if (endIndex < argsLine.Length) {
                                if (endIndex + 1 < argsLine.Length && argsLine[endIndex + 1] != ' ') {
                                    return false;
                                }
                                tempArr.Add(argsLine.Substring(startIndex, endIndex + 1 - startIndex));
                            } else {
                                return false;
                            }

                            endIndex++;
                        }

                        break;

                    case ' ':
                        endIndex++;
                        break;

                    default:
                        startIndex = endIndex;

                        // Inside an atom, a "[" swallows everything up to the matching "]", spaces
                        // included, e.g. "BODY[HEADER.FIELDS (FROM TO)]" stays one token.
                        while (++endIndex < argsLine.Length && argsLine[endIndex] != ' ') {
                            if (argsLine[endIndex] == '[') {
                                do {
                                    endIndex++;
                                }
                                while (endIndex < argsLine.Length && argsLine[endIndex] != ']');

                                if (endIndex >= argsLine.Length) {
                                    break;
                                }
                            }
                        }

                        tempArr.Add(argsLine.Substring(startIndex, endIndex - startIndex));
                        endIndex++;
                        break;
                }
            }

            parsedArguments = new string[tempArr.Count];
            tempArr.CopyTo(parsedArguments);

            return true;
        }
        #endregion

        #region ParseFetchItems
        /// <summary>
        /// Same tokenizer as ParseArgumentsLine, applied to the inside of a FETCH item list, e.g.
        /// "FLAGS BODY.PEEK[HEADER.FIELDS (DATE FROM)] UID" gives three items.
        /// </summary>
        static public bool ParseFetchItems(string argsLine, out string[] fetchItems) {
            string maskedArgs = argsLine.Replace("\\\\", "**").Replace("\\\"", "**");

            ArrayList tempArr = new ArrayList();
            int startIndex = 0;
            int endIndex = 0;
            int nestCount = 0;

            fetchItems = null;

            while (endIndex < argsLine.Length) {
                switch (argsLine[endIndex]) {
                    case '(':
                        startIndex = endIndex;

                        if (++endIndex == argsLine.Length) {
                            return false;
                        }

                        if (argsLine[endIndex] == ')') {
                            tempArr.Add("()");
                            endIndex++;
                        } else {
                            nestCount = 1;

                            while (nestCount > 0) {
                                if (++endIndex == argsLine.Length) {
                                    break;
                                }

                                switch (argsLine[endIndex]) {
                                    case ')':
                                        nestCount--;
                                        break;

                                    case '(':
                                        nestCount++;
                                        break;
                                }
                            }

                            if (endIndex < argsLine.Length) {
                                if (endIndex + 1 < argsLine.Length && argsLine[endIndex + 1] != ' ') {
                                    return false;
                                }
                                tempArr.Add(argsLine.Substring(startIndex, endIndex + 1 - startIndex));
                            } else {
                                return false;
                            }

                            endIndex++;
                        }

                        break;

                    case '\"':
                        startIndex = endIndex;

                        if (++endIndex == argsLine.Length) {
                            return false;
                        }

                        if (argsLine[endIndex] == '\"') {
                            tempArr.Add("\"\"");
                            endIndex++;
                        } else {
                            do {
                                endIndex++;
                            }
                            while (endIndex < argsLine.Length && maskedArgs[endIndex] != '\"');

                            if (endIndex < argsLine.Length) {
                                if (endIndex + 1 < argsLine.Length && argsLine[endIndex + 1] != ' ') {
                                    return false;
                                }
                                tempArr.Add(argsLine.Substring(startIndex, endIndex + 1 - startIndex));
                            } else {
                                return false;
                            }

                            endIndex++;
                        }

                        break;

                    case ' ':
                        endIndex++;
                        break;

                    default:
                        startIndex = endIndex;

                        // Here an unterminated "[" simply runs to the end of the line, and the
                        // rest becomes one item.
                        while (++endIndex < argsLine.Length && argsLine[endIndex] != ' ') {
                            if (argsLine[endIndex] == '[') {

                                do {
                                    endIndex++;
                                }
                                while (endIndex < argsLine.Length && argsLine[endIndex] != ']');
                            }
                        }

                        tempArr.Add(argsLine.Substring(startIndex, endIndex - startIndex));
                        endIndex++;
                        break;
                }
            }

            fetchItems = new string[tempArr.Count];
            tempArr.CopyTo(fetchItems);

            return true;
        }
        #endregion

        #region CleanQuotedString
        /// <summary>
        /// Removes the surrounding quotes of a quoted argument and unescapes \\ and \", e.g. "\"My
        /// \\\"Box\\\"\"" becomes My "Box"; unquoted input and a lone quote are returned unchanged.
        /// </summary>
        private string CleanQuotedString(string quotedString) {
            var result = quotedString;

            if (quotedString.Length > 1 && quotedString[0] == '"') {
                result = quotedString.Substring(1, quotedString.Length - 2).Replace("\\\\", "\\").Replace("\\\"", "\"");
            }

            return result;
        }
        #endregion

        #region SendData
        /// <summary>
        /// Sends each string separately and in order, so each line also raises serverResponseEvent
        /// on its own.
        /// </summary>
        private void SendData(ArrayList dataLines) {

            foreach (string data in dataLines)
                SendData(data);
        }

        /// <summary>
        /// Every string reply goes through here and is mirrored to serverResponseEvent; byte-array
        /// sends, such as streamed FETCH data, use the base overload directly and skip the event.
        /// </summary>
        private void SendData(string dataStr) 
        {
            base.SendData(dataStr);
            if (serverResponseEvent != null) serverResponseEvent(sessionID, dataStr);
        }
        #endregion

    }
    #endregion
}
