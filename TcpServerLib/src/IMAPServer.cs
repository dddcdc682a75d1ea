using System;
using System.Collections;
using System.Net.Sockets;

using EvbeDex.ZallaLio.MailStore;


namespace TcpServerLib
{
	/// <summary>
	/// Server for the IMAP event
	/// </summary>
	public class IMAPServer : TcpServer
	{
		private Mailman mailman;
		/// <summary>
		/// Constructor for the IMAPServer class
		/// </summary>
		/// <param name="tcpSettings">The Settings that are used with the overall TCP server</param>
		public IMAPServer(TcpServerSettings tcpSettings)
			: base(tcpSettings)
		{
			// Any failure here is swallowed, leaving mailman and Log unset; AcceptSocket then refuses
			// every connection.
			try
			{
				mailman = Mailman.Get();
				Log = new Log(tcpSettings.LogFilePath, mailman.settings.imapLogLevel);
			}
			catch
			{	// don't leave constructor in bad state
			}
		}

		/// <summary>
		/// Returns a list of MailSessionInfo objects that each contain information about a user connected to an IMAP session
		/// </summary>
		/// <returns>An array of MailSessionInfo objects</returns>
		public MailSessionInfo[] GetConnectionInfo()
		{
			// A copy of the session table is walked so sessions added or removed meanwhile do not
			// break the enumeration.
			Hashtable sessionslist = (Hashtable) sessionsHash.Clone();
			MailSessionInfo info = null;
			ArrayList infoArray = new ArrayList();
			foreach (IMAPSession ses in sessionslist.Values)
			{
				info = new MailSessionInfo();
				// A session that throws while being read is left out of the result instead of
				// failing the whole list.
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
			return new IMAPSession(sessionSettings);
		}

		/// <summary>
		/// Method to check to see if the connected user is on the global black list
		/// </summary>
		/// <param name="socket">The socket opened</param>
		/// <returns>True if allowed in the system, false if the user is blocked and not allowed in the system</returns>
		override protected bool AcceptSocket(Socket socket)
		{
			// If the constructor failed to get the mailman, the block list cannot be checked and
			// every connection is refused.
			if (mailman == null)
				return false;
			if (mailman != null)
			{
                string remoteip = "";
                remoteip = socket.RemoteEndPoint.ToString();
                int num = remoteip.IndexOf(":");
                if (num > -1)
                    remoteip = remoteip.Substring(0, num);
                if (mailman.settings.AccessManagers_Imap.IsBlackListed(remoteip))
                {
					// Unsynchronised increment, so concurrent rejections can lose counts.
					mailman.settings.AccessManagers_Imap.BlockedConnections++;
					return false;
				}
			}
			return true;
		}
	}
}
