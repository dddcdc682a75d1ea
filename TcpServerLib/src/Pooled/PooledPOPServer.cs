using System.Collections.Generic;
using System.Net.Sockets;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.Utilities;

namespace TcpServerLib.Pooled
{
	/// <summary>
	/// POP3 server with lightweight pooling
	/// </summary>
	public class PooledPOPServer : PooledTcpServer
	{
		private Mailman mailman;

		private long totalBandwidth = 0;
		private long badCommandCount = 0;
		private long terminationCount = 0;
		private object statLockObj = new object();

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

		/// <summary>
		/// When the mail store cannot be had, mailman stays null and every connection is taken
		/// </summary>
		public PooledPOPServer(PooledTcpServerSettings tcpSettings)
			: base(tcpSettings)
		{
			try
			{
				mailman = Mailman.Get();
				Log = new Log(tcpSettings.logFilePath, mailman.settings.popLogLevel);
			}
			catch { }
		}

		/// <summary>
		/// The address and user of each open POP connection, for the status screen
		/// </summary>
		public MailSessionInfo[] GetConnectionInfo()
		{
			List<MailSessionInfo> list = new List<MailSessionInfo>();
			lock (sessionsHashLockObj)
			{
				foreach (PooledTcpItem item in sessionsHash.Values)
				{
					MailSessionInfo info = new MailSessionInfo();
					info.connectedIP = item.session.connectedIP;
					info.port = item.session.localPort;
					info.isSSL = item.session.isSSL;
					info.connectedUser = ((POPSession)item.session).UserName;
					list.Add(info);
				}
			}
			return list.ToArray();
		}

		protected override TcpSession TcpSessionClassFactory(TcpSessionSettings sessionSettings)
		{
			POPSession session = new POPSession(sessionSettings);
			session.bandwidthStat.statReportEvent += new TcpSessionStatReportDelegate(BandwidthReportHandler);
			session.badCommandStat.statReportEvent += new TcpSessionStatReportDelegate(BadCommandReportHandler);
			session.terminationStat.statReportEvent += new TcpSessionStatReportDelegate(TerminationsReportHandler);
			return session;
		}

		/// <summary>
		/// Refuses addresses on the POP black list
		/// </summary>
		protected override bool AcceptSocket(Socket socket)
		{
			if (mailman != null)
			{
				string remoteIP = socket.RemoteEndPoint.ToString();
				int portIndex = remoteIP.IndexOf(":");
				if (portIndex > -1)
					remoteIP = remoteIP.Substring(0, portIndex);

				if (mailman.settings.AccessManagers_Pop.IsBlackListed(remoteIP))
				{
					mailman.settings.AccessManagers_Pop.BlockedConnections++;
					ReportBlackListedConnection();
					ReportBlockedConnection();
					PerfCounterHelper.IncrementCounter("POP Blocked Connections");
					return false;
				}
			}
			return true;
		}

		private void BandwidthReportHandler(long bandwidth)
		{
			lock (statLockObj)
				totalBandwidth += bandwidth;
		}

		private void BadCommandReportHandler(long badCommands)
		{
			lock (statLockObj)
				badCommandCount += badCommands;
		}

		private void TerminationsReportHandler(long terminations)
		{
			lock (statLockObj)
				terminationCount += terminations;
		}
	}
}
