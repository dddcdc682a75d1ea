/*
 * Carries what a session needs: its pooled item, client socket, session ID and two logs, one of
 * them for message IDs. The properties store values without any checks.
 */
using System.Net.Sockets;
using EvbeDex.ZallaLio.MailStore;

namespace TcpServerLib
{
	public class TcpSessionSettings
	{
		public TcpServerLib.Pooled.PooledTcpItem tcpItem;
		private Socket clientSocket;
		private Log log;
		private Log msgIDLog;
		private string sessionID = "";

		public TcpSessionSettings()
		{
		}

		public string SessionID
		{
			get {return sessionID;}
			set {sessionID = value;}
		}

		public Socket ClientSocket
		{
			get {return clientSocket;}
			set {clientSocket = value;}
		}

		public Log MessageIDLog
		{
			get {return msgIDLog;}
			set {msgIDLog = value;}
		}

		public Log Log
		{
			get {return log;}
			set {log = value;}
		}
	}
}
