using System;
using System.Collections;
using System.Net.Sockets;
using System.Threading;

using EvbeDex.ZallaLio.MailStore;


namespace TcpServerLib
{
	/// <summary>
	/// Server for the SMTP protocol
	/// </summary>
	public class SMTPServer : TcpServer
	{
		public DomainSizeLimitExceededDelegate domainSizeLimitExceededEvent;
		public UserSizeLimitExceededDelegate userSizeLimitExceededEvent;
		private Mailman mailman;

		/// <summary>
		/// These counters must only be changed through Interlocked.Increment, since session events
		/// raise them from many threads at once.
		/// </summary>
		private int spamBlockedConnectionCount = 0;	// this value is thread safe as long as we increment it with Interlocked.Increment!!!!!
		private int greyListBlockedConnectionCount = 0;	// this value is thread safe as long as we increment it with Interlocked.Increment!!!!!
		private int greyListAllowedConnectionCount = 0;	// this value is thread safe as long as we increment it with Interlocked.Increment!!!!!

        public int GreyListAllowedConnectionCount { get { return greyListAllowedConnectionCount; } }
        public int GreyListBlockedConnectionCount { get { return greyListBlockedConnectionCount; } }
        public int SpamBlockedConnectionCount { get { return spamBlockedConnectionCount; } }

		/// <summary>
		/// Constructor for the SMTPServer class
		/// </summary>
		/// <param name="tcpSettings">The Settings that are used with the overall TCP server</param>
		public SMTPServer(TcpServerSettings tcpSettings)
			: base(tcpSettings)
		{
			// Failures are swallowed so construction still completes; mailman, Log and
			// MessageIDLog may then be unset.
			try
			{
				mailman = Mailman.Get();
				Log = new Log(tcpSettings.LogFilePath, mailman.settings.smtpLogLevel);
				MessageIDLog = new Log(tcpSettings.MessageIDLogFilePath, mailman.settings.messageIDLogLevel);
			}
			catch
			{	// don't leave constructor in bad state
			}
		}

		/// <summary>
		/// Returns a list of MailSessionInfo objects that each contain the address of a client connected to an SMTP session
		/// </summary>
		/// <returns>An array of MailSessionInfo objects</returns>
		public MailSessionInfo[] GetConnectionInfo()
		{
			// Walks a copy of the session table so changes during enumeration do not throw.
			Hashtable sessionslist = (Hashtable) sessionsHash.Clone();
			MailSessionInfo info = null;
			ArrayList infoArray = new ArrayList();
			foreach (SMTPSession ses in sessionslist.Values)
			{
				info = new MailSessionInfo();
				try
				{
					// Only the address is reported for SMTP sessions; connectedUser stays unset.
					info.connectedIP = ses.connectedIP;
					infoArray.Add(info);
				}
				catch
				{
				}
			}
			return (MailSessionInfo[]) infoArray.ToArray(typeof(MailSessionInfo));
		}

		/// <summary>
		/// Abstract method to create new TcpSession classes for the TcpServer
		/// </summary>
		/// <param name="sessionSettings">The settings that can be passed from the TcpServer to the TcpSession</param>
		/// <returns>The new TcpSession class that was created with these settings</returns>
		override protected TcpSession TcpSessionClassFactory(TcpSessionSettings sessionSettings)
		{
			SMTPSession newSession = new SMTPSession(sessionSettings);
			// Every new session is wired to this server, so quota notices and spam and grey-list
			// counts from all sessions reach one place.
			newSession.userSizeLimitExceededEvent += new UserSizeLimitExceededDelegate(UserSizeLimitExceeded);
			newSession.domainSizeLimitExceededEvent += new DomainSizeLimitExceededDelegate(DomainSizeLimitExceeded);
			newSession.spamBlockEvent += new SpamBlockHandler(this.SpamBlockedConnection);
			newSession.greyListBlockEvent += new SpamBlockHandler(this.GreyListBlockedConnection);
			newSession.greyListAllowEvent += new SpamBlockHandler(this.GreyListAllowedConnection);
			return newSession;
		}

		/// <summary>
		/// Method to check to see if the connected user is on the global black list
		/// </summary>
		/// <param name="socket">The socket opened</param>
		/// <returns>True if allowed in the system, false if the user is blocked and not allowed in the system</returns>
		override protected bool AcceptSocket(Socket socket)
		{
			if (mailman == null)
				return false;
			if (mailman != null)
			{
                string remoteip = "";
                remoteip = socket.RemoteEndPoint.ToString();
                // Keeps only the address before the first colon so it matches block list entries
                // without a port.
                int num = remoteip.IndexOf(":");
                if (num > -1)
                    remoteip = remoteip.Substring(0, num);
				if (socket.LocalEndPoint.ToString() != mailman.settings.SubPortIP + ":" + mailman.settings.SubPort.ToString() || !mailman.settings.SubEnabled)
				{
					if (mailman.settings.AccessManagers_Smtp.IsBlackListed(remoteip))
					{
						mailman.settings.AccessManagers_Smtp.BlockedConnections++;
						return false;
					}
					// The harvesting check uses the no-increment lookup and counts the block
					// itself, so each rejected connection is counted once here.
					if (mailman.settings.AccessManagers_EmailHarvesting.IsBlackListedNoIncrement(remoteip))
					{
						mailman.settings.AccessManagers_EmailHarvesting.BlockedConnections++;
						return false;
					}
				}
			}
			return true;
		}

		private void UserSizeLimitExceeded(string userName)
		{
			// Handlers are optional; with none attached, a quota notice is dropped.
			if (userSizeLimitExceededEvent != null)
				userSizeLimitExceededEvent(userName);
		}

		private void DomainSizeLimitExceeded(string domainName)
		{
			if (domainSizeLimitExceededEvent != null)
				domainSizeLimitExceededEvent(domainName);
		}

		private void GreyListBlockedConnection(string sessionID)
		{
			// The session ID is not used; only the total is kept.
			Interlocked.Increment(ref greyListBlockedConnectionCount);
		}

		private void GreyListAllowedConnection(string sessionID)
		{
			Interlocked.Increment(ref greyListAllowedConnectionCount);
		}

		private void SpamBlockedConnection(string sessionID)
		{
			Interlocked.Increment(ref spamBlockedConnectionCount);
		}
	}
}
