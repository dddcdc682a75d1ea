using System.Collections;
using System.Net;
using System.Threading;
using EvbeDex.ZallaLio.MailStore;

namespace TcpServerLib.LDAP
{
	/// <summary>
	/// Serves the address books over LDAP: binds, searches and unbinds
	/// </summary>
	public class LDAPServer : TcpServer
	{
		private ServerSettings ldapSettings;
		private Timer logFlushTimer;

		public LDAPServer(ServerSettings settings)
			: base(settings)
		{
			ldapSettings = settings;
			Log = settings.Logger;
			foreach (IPEndPoint endPoint in settings.EndPoints)
				AddEndPoint(endPoint);
			if (Log != null && settings.MaintainsOwnLogFlushing)
			{
				int interval = settings.LogFlushInterval * 1000;
				logFlushTimer = new Timer(new TimerCallback(FlushLog), null, interval, interval);
			}
		}

		private void FlushLog(object state)
		{
			try
			{
				if (Log != null)
					Log.Flush();
			}
			catch
			{
			}
		}

		/// <summary>
		/// The address of each client connected
		/// </summary>
		public MailSessionInfo[] GetConnectionInfo()
		{
			ArrayList infoArray = new ArrayList();
			foreach (TcpSession session in ((Hashtable)sessionsHash.Clone()).Values)
			{
				MailSessionInfo info = new MailSessionInfo();
				info.connectedIP = session.connectedIP;
				info.port = session.localPort;
				infoArray.Add(info);
			}
			return (MailSessionInfo[])infoArray.ToArray(typeof(MailSessionInfo));
		}

		protected override TcpSession TcpSessionClassFactory(TcpSessionSettings sessionSettings)
		{
			ExtraSessionSettings extra = new ExtraSessionSettings();
			extra.msCommandTimeout = ldapSettings.CommandTimeoutInSeconds * 1000;
			extra.msSessionTimeout = ldapSettings.SessionTimeoutInSeconds * 1000;
			Session session = new Session(sessionSettings, extra);
			session.clientCommandEvent += new ClientCommandDelegate(LogEvent);
			session.serverResponseEvent += new ClientCommandDelegate(LogEvent);
			session.clientConnectionClosedEvent += new SessionIDDelegate(SessionClosed);
			return session;
		}

		private void LogEvent(string sessionID, string text)
		{
			if (Log != null)
				Log.Add("[" + sessionID + "] " + text, LogLevels.Debug);
		}

		private void SessionClosed(string sessionID)
		{
			if (Log != null)
				Log.Add("[" + sessionID + "] disconnected", LogLevels.Debug);
		}
	}
}
