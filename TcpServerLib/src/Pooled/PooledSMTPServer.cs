using System;
using System.Net.Sockets;
using System.Collections.Generic;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.Utilities;


namespace TcpServerLib.Pooled
{
    /// <summary>
    /// SMTP server with lightweight pooling
    /// </summary>
    public class PooledSMTPServer : PooledTcpServer
    {
        public DomainSizeLimitExceededDelegate domainSizeLimitExceededEvent;
        public UserSizeLimitExceededDelegate userSizeLimitExceededEvent;

        private Mailman mailman                     = null;
        private int     spamBlockedConnectionCount  = 0;
        private int     greyListBlockedConnectionCount = 0;
        private int     greyListAllowedConnectionCount = 0;
        private long    messagesReceived            = 0;
        private long    whiteListedConnectionCount  = 0;
        private long    totalBandwidth              = 0;
        private long    badCommandCount             = 0;
        private long    terminationCount            = 0;

        #region public properties
        public int GreyListAllowedConnectionCount {
            get { return greyListAllowedConnectionCount; }
        }

        public int GreyListBlockedConnectionCount {
            get { return greyListBlockedConnectionCount;}
        }

        public int SpamBlockedConnectionCount
        {
            get { return spamBlockedConnectionCount; }
        }

        public long MessagesReceived
        {
            get { return messagesReceived; }
        }

        public long WhiteListedConnectionCount
        {
            get { return whiteListedConnectionCount; }
        }

        public long TotalBandwidth
        {
            get { return totalBandwidth; }
        }

        public long BadCommandCount
        {
            get { return badCommandCount; }
        }

        public long TerminationCount
        {
            get { return terminationCount; }
        }
        #endregion



        //Make one object to lock for the bandwidth so we don't smash it
        private object bandwidthLockObj     = new object();
        private object badCommandLockObj    = new object();
        private object terminationLockObj   = new object();

        /// <summary>
        /// If Mailman or either log cannot be created, the exception is swallowed and mailman may
        /// stay null; AcceptSocket then accepts every connection.
        /// </summary>
        public PooledSMTPServer(PooledTcpServerSettings tcpSettings) : base(tcpSettings)
        {
            //Open the log files
            try
            {
                mailman = Mailman.Get();
                Log = new Log(tcpSettings.logFilePath, mailman.settings.smtpLogLevel);
                MessageIDLog = new Log(tcpSettings.msgIDLog, mailman.settings.messageIDLogLevel);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Gets info on each active smtp connection for the status screen.
        /// </summary>
        /// <returns>An array of stats objects.</returns>
        public MailSessionInfo[] GetConnectionInfo()
        {
			MailSessionInfo sessionInfo = null;
			List<MailSessionInfo> list = new List<MailSessionInfo>();
            
            // Holds the sessions lock so the table cannot change while it is enumerated.
            lock (sessionsHashLockObj)
            {
                foreach (PooledTcpItem ptItem in sessionsHash.Values)
                {
                    sessionInfo = new MailSessionInfo();
                    // A session whose details cannot be read is left out instead of failing the
                    // whole status list.
                    try
                    {
                        sessionInfo.connectedIP = ptItem.session.connectedIP;
                        sessionInfo.isSSL = ptItem.session.isSSL;
                        sessionInfo.port = ptItem.session.localPort;
						list.Add(sessionInfo);
                    }
                    catch
                    {
                    }
                }
            }

            return list.ToArray();
        }
        


        /// <summary>
        /// Instantiates the session that handles an incoming connection.
        /// </summary>
        /// <param name="sessionSettings"></param>
        /// <returns>The new session</returns>
		protected override TcpSession TcpSessionClassFactory(TcpSessionSettings sessionSettings)
        {
            // Every handler is wired before the session is returned, so no event or stat report
            // raised by the session is missed.
            SMTPSession session = new SMTPSession(sessionSettings);
            session.userSizeLimitExceededEvent += new UserSizeLimitExceededDelegate(UserSizeLimitExceeded);
            session.domainSizeLimitExceededEvent += new DomainSizeLimitExceededDelegate(DomainSizeLimitExceeded);

            //Spam accounting handler
            session.spamBlockEvent              +=  new SpamBlockHandler(SpamBlockedConnection);
            session.greyListBlockEvent          +=  new SpamBlockHandler(GreyListBlockedConnection);
            session.greyListAllowEvent          +=  new SpamBlockHandler(GreyListAllowedConnection);

            session.messageReceivedEvent        +=  new MessageReceivedDelegate(MessageReceivedHandler);
            session.whiteListedIpEvent          +=  new WhiteListedIpDelegate(WhiteListedConnection);


            session.bandwidthStat.statReportEvent   +=  new TcpSessionStatReportDelegate(BandwidthReportHandler);
            session.badCommandStat.statReportEvent  +=  new TcpSessionStatReportDelegate(BadCommandReportHandler);
            session.terminationStat.statReportEvent +=  new TcpSessionStatReportDelegate(TerminationsReportHandler);

            return session;
        }

        /// <summary>
        /// Writes the "server too busy message to the client"
        /// </summary>
        /// <param name="clientSocket"></param>
        protected override bool RejectSocket(Socket clientSocket)
        {
            //Get the remote IP of the connection
			string remoteIP = "";
			remoteIP = clientSocket.RemoteEndPoint.ToString();
            
            // Might be better to do reverse or avoid IP lookup
            int iPos = remoteIP.IndexOf(":");
            if (iPos > -1)
                remoteIP = remoteIP.Substring(0, iPos);

			//Log it to the log file if they want log level 100
			LogLine("[" + remoteIP + "][" + clientSocket.GetHashCode().ToString() + "] connected at " + System.DateTime.Now, LogLevels.logTransactions);

            //Send them a message and close the connection
            byte[] sendBytes = System.Text.Encoding.Default.GetBytes("421 Server is busy, try again later.");
            // Sends the busy reply and closes at once; the return value is always true.
            clientSocket.Send(sendBytes);
            clientSocket.Close();

            LogLine("[" + remoteIP + "][" + clientSocket.GetHashCode().ToString() + "] disconnected at " + System.DateTime.Now, LogLevels.logTransactions);

            return true;
        }

        /// <summary>
        /// Check connecting ip addresses
        /// </summary>
        /// <param name="socket"></param>
        /// <returns></returns>
        protected override bool AcceptSocket(Socket socket)
        {
            // Without Mailman settings no list can be checked, so the connection is accepted.
            if( mailman != null )
            {
                //Get the remote IP of the connection
                string remoteIP = "";
                remoteIP = socket.RemoteEndPoint.ToString();

                // Might be better to do reverse or avoid IP lookup
                int iPos = remoteIP.IndexOf(":");
                if (iPos > -1)
                    remoteIP = remoteIP.Substring(0, iPos);

                // Dont check connections on the enabled submission port
                if( socket.LocalEndPoint.ToString() != mailman.settings.SubPortIP + ":" + mailman.settings.SubPort.ToString() || !mailman.settings.SubEnabled )
                {
                    if( mailman.settings.AccessManagers_Smtp.IsBlackListed( remoteIP ) )
                    {
                        // The SMTP blacklist is checked first; a match counts as both blacklisted
                        // and blocked.
                        mailman.settings.AccessManagers_Smtp.BlockedConnections++;
                        ReportBlackListedConnection();
                        ReportBlockedConnection();
                        PerfCounterHelper.IncrementCounter( "SMTP In Blocked Connections" );
                        //Deny the TCP connection
                        return false;
                    }
                    else if( mailman.settings.AccessManagers_EmailHarvesting.IsBlackListedNoIncrement( remoteIP ) && !mailman.settings.AccessManagers_Smtp.IsPermanentlyWhiteListed(remoteIP) )
                    {
                        mailman.settings.AccessManagers_EmailHarvesting.BlockedConnections++;
                        ReportBlockedConnection();
                        PerfCounterHelper.IncrementCounter( "SMTP In Blocked Connections" );
                        //Deny the TCP connection
                        return false;
                    }
                }
            }

            //Accept the TCP connection
            return true;
        }


        /// <summary>
        /// Report to the server stats that somebody connected who exceeded the quota
        /// </summary>
        /// <param name="userName"></param>
        private void UserSizeLimitExceeded(string userName)
        {
            // Copying the delegate to a local is not done here, so a handler removed on another
            // thread between check and call could leave it null.
            if (userSizeLimitExceededEvent != null)
                userSizeLimitExceededEvent(userName);
        }

        /// <summary>
        /// Report to the server stats that somebody connected who exceeded the quota
        /// </summary>
        /// <param name="domainName"></param>
        private void DomainSizeLimitExceeded(string domainName)
        {
            if (domainSizeLimitExceededEvent != null)
                domainSizeLimitExceededEvent(domainName);
        }

        /// <summary>
        /// Report to the server stats that somebody connected who was greylist blocked
        /// </summary>
        /// <param name="sessionID"></param>
        private void GreyListBlockedConnection(string sessionID)
        {
            // Tracks the number of spam filtered out of the system
            System.Threading.Interlocked.Increment(ref greyListBlockedConnectionCount);
        }

        /// <summary>
        /// Report to the server stats that somebody connected who was greylist allowed
        /// </summary>
        /// <param name="sessionID"></param>
        private void GreyListAllowedConnection(string sessionID)
        {
            // Tracks the number of clean messages allowed
            System.Threading.Interlocked.Increment(ref greyListAllowedConnectionCount);
        }


        /// <summary>
        /// Report to the server stats that somebody connected who was blacklisted
        /// </summary>
        /// <param name="sessionID"></param>
        private void SpamBlockedConnection(string sessionID)
        {
            // Tracks the number of spam filtered out of the system
            System.Threading.Interlocked.Increment(ref spamBlockedConnectionCount);
        }

        /// <summary>
        /// Report to the server stats that somebody sent a message
        /// </summary>
        private void MessageReceivedHandler()
        {
            // Interlocked is used because sessions report from their own threads; these handlers
            // also use mailman without a null check.
            System.Threading.Interlocked.Increment(ref messagesReceived);
            if (mailman.IsEnterprise)
                PerfCounterHelper.IncrementCounter("Incoming Messages");
        }

        /// <summary>
        /// Report to the server stats that somebody connected from a whitelisted address
        /// </summary>
        private void WhiteListedConnection()
        {
            System.Threading.Interlocked.Increment(ref whiteListedConnectionCount);
            if (mailman.IsEnterprise)
                PerfCounterHelper.IncrementCounter("Connections From WhiteListed IP addresses");
        }

        #region Stat Handlers
        /// <summary>
        /// Simple bandwidth accounting handler.
        /// </summary>
        /// <param name="bandwidth"></param>
        private void BandwidthReportHandler(long bandwidth)
        {
            // A long add is not atomic, so each total has its own lock and the three totals do not
            // contend.
            lock (bandwidthLockObj)
                totalBandwidth += bandwidth;
        }

        /// <summary>
        /// Simple bad command accounting handler
        /// </summary>
        /// <param name="badCommands"></param>
        private void BadCommandReportHandler(long badCommands)
        {
            lock (badCommandLockObj)
                badCommandCount += badCommands;
        }

        /// <summary>
        /// Simple terminations accounting handler.
        /// </summary>
        /// <param name="terminations"></param>
        private void TerminationsReportHandler(long terminations)
        {
            lock (terminationLockObj)
                terminationCount += terminations;
        }
        #endregion
    }
}
