/*
 * Runs IMAP sessions on a pooled TCP server. Each session the factory creates has its bandwidth,
 * bad-command and termination statistics wired to handlers that add reported amounts to
 * server-wide totals, each guarded by its own lock. Incoming sockets are refused when the IMAP
 * access manager blacklists the remote address, which also raises the blocked-connection counters.
 * GetConnectionInfo snapshots address, port, user and SSL flag of the current sessions while
 * holding the sessions lock.
 */
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.Utilities;
using TcpServerLib.Pooled;

namespace TcpServerLib.Pooled
{
	public class PooledIMAPServer : PooledTcpServer
	{
		Mailman mailman;

		long totalBandwidth = 0;
		public long TotalBandwidth
		{
			get { return totalBandwidth; }
		}

		long badCommandCount = 0;
		public long BadCommandCount
		{
			get { return badCommandCount; }
		}
		
		long terminationCount = 0;
		public long TerminationCount
		{
			get { return terminationCount; }
		}

		object bandwidthLockObj = new object();
		object badCommandLockObj = new object();
		object terminationLockObj = new object();

		public PooledIMAPServer(PooledTcpServerSettings tcpSettings)
			: base(tcpSettings)
		{
			// Any failure here is swallowed, leaving mailman null, and AcceptSocket then lets
			// every connection through.
			try
			{
				mailman = Mailman.Get();
				Log = new Log(tcpSettings.logFilePath, mailman.settings.imapLogLevel);
			}
			catch { }
		}

		public MailSessionInfo[] GetConnectionInfo()
		{
			MailSessionInfo msInfo = null;
			System.Collections.Generic.List<MailSessionInfo> connList = new System.Collections.Generic.List<MailSessionInfo>();

			lock (sessionsHashLockObj)
			{
				foreach (PooledTcpItem item in sessionsHash.Values)
				{
					msInfo = new MailSessionInfo();
					// An entry whose fields throw, such as a session that is not an IMAPSession
					// and so has a null cast, is left out instead of failing the whole snapshot.
					try
					{
						msInfo.connectedIP = item.session.connectedIP;
						msInfo.port = item.session.localPort;
						msInfo.connectedUser = (item.session as IMAPSession).UserName;
						msInfo.isSSL = item.session.isSSL;
						connList.Add(msInfo);
					}
					catch { }
				}
			}
			return connList.ToArray();
		}

		private void KillSession(IMAPSession imapSession)
		{
		}

		protected override TcpSession TcpSessionClassFactory(TcpSessionSettings sessionSettings)
		{
			IMAPSession session = new IMAPSession(sessionSettings);
			// Reports can arrive from many sessions, which is why each handler updates its total
			// under a separate lock.
			session.bandwidthStat.statReportEvent += new TcpSessionStatReportDelegate(BandwidthReportHandler);
			session.badCommandStat.statReportEvent += new TcpSessionStatReportDelegate(BadCommandReportHandler);
			session.terminationStat.statReportEvent += new TcpSessionStatReportDelegate(TerminationsReportHandler);
			return session;
		}

		protected override bool AcceptSocket(System.Net.Sockets.Socket socket)
		{
			if (mailman != null)
			{
				string addr = "";
				addr = socket.RemoteEndPoint.ToString();
				// The endpoint text "host:port" is cut at the first colon, leaving only the host
				// for the blacklist lookup.
				int portIndex = addr.IndexOf(":");
				if (portIndex > -1)
				{
					addr = addr.Substring(0, portIndex);
				}

				if (mailman.settings.AccessManagers_Imap.IsBlackListed(addr))
				{
					mailman.settings.AccessManagers_Imap.BlockedConnections++;

					ReportBlackListedConnection();
					
					ReportBlockedConnection();
					PerfCounterHelper.IncrementCounter("IMAP Blocked Connections");
					return false;
				}
			}
			return true;
		}

		private void BandwidthReportHandler(long bandwidth)
		{
			lock (bandwidthLockObj)
			{
				totalBandwidth += bandwidth;
			}
		}
		private void BadCommandReportHandler(long badCommands)
		{
			lock (badCommandLockObj)
			{
				badCommandCount += badCommands;
			}
		}
		private void TerminationsReportHandler(long terminations)
		{
			lock (terminationLockObj)
			{
				terminationCount += terminations;
			}
		}
	}
}
