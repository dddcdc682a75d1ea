using System;
using System.Collections;
using System.Net.Sockets;

using EvbeDex.ZallaLio.MailStore;


namespace TcpServerLib
{
	/// <summary>
	/// Server for the POP event
	/// </summary>
	public class POPServer : TcpServer
	{
		private Mailman mailman;
		/// <summary>
		/// Constructor for the POPServer class
		/// </summary>
		/// <param name="tcpSettings">The Settings that are used with the overall TCP server</param>
		public POPServer(TcpServerSettings tcpSettings)
			: base(tcpSettings)
		{
			// Construction never fails here; on error mailman and Log are left unset.
			try
			{
				mailman = Mailman.Get();
				Log = new Log(tcpSettings.LogFilePath, mailman.settings.popLogLevel);
			}
			catch
			{	// don't leave constructor in bad state
			}
		}

		/// <summary>
		/// Returns a list of MailSessionInfo objects that each contain information about a user connected to a POP session
		/// </summary>
		/// <returns>An array of MailSessionInfo objects</returns>
		public MailSessionInfo[] GetConnectionInfo()
		{
			// A copy of the session table is enumerated so concurrent connects and disconnects do
			// not break the loop.
			Hashtable sessionslist = (Hashtable) sessionsHash.Clone();
			MailSessionInfo info = null;
			ArrayList infoArray = new ArrayList();
			foreach (POPSession ses in sessionslist.Values)
			{
				info = new MailSessionInfo();
				// Sessions that throw while being read are skipped rather than failing the whole
				// result.
				try
				{
					info.connectedIP = ses.connectedIP;
					info.connectedUser = ses.UserName;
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
			return new POPSession(sessionSettings);
		}

		/// <summary>
		/// Method to check to see if the connected user is on the global black list
		/// </summary>
		/// <param name="socket">The socket opened</param>
		/// <returns>True if allowed in the system, false if the user is blocked and not allowed in the system</returns>
		override protected bool AcceptSocket(Socket socket)
		{
			// Without a mailman the block list cannot be checked, so every connection is refused.
			if (mailman == null)
				return false;
			if (mailman != null)
			{
                string remoteip = "";
                remoteip = socket.RemoteEndPoint.ToString();
                // Strips the port after the first colon so the address alone is checked against
                // the POP block list.
                int num = remoteip.IndexOf(":");
                if (num > -1)
                    remoteip = remoteip.Substring(0, num);
                if (mailman.settings.AccessManagers_Pop.IsBlackListed(remoteip))
                {
					// Not atomic; simultaneous rejections may undercount.
					mailman.settings.AccessManagers_Pop.BlockedConnections++;
					return false;
				}
			}
			return true;
		}
	}
}
