using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using EvbeDex.ZallaLio.MailStore;

namespace TcpServerLib
{
	/// <summary>
	/// Listens on its endpoints and serves each accepted connection with a session of its own on a
	/// thread of its own. Subclasses make the sessions and may refuse a connection.
	/// </summary>
	public abstract class TcpServer
	{
		protected TcpServerSettings settings;
		/// <summary>
		/// Session ID to TcpSession of the open connections
		/// </summary>
		protected Hashtable sessionsHash = Hashtable.Synchronized(new Hashtable());

		private ArrayList endPoints = new ArrayList();
		private ArrayList listeners = new ArrayList();
		private Thread acceptThread;
		private volatile bool isRunning;
		private long connectionsSinceStart;

		public Log Log;
		public Log MessageIDLog;

		protected TcpServer(TcpServerSettings tcpSettings)
		{
			settings = tcpSettings;
		}

		/// <summary>
		/// Makes the session that serves one connection
		/// </summary>
		protected abstract TcpSession TcpSessionClassFactory(TcpSessionSettings sessionSettings);

		/// <summary>
		/// Returns false to close a new connection at once
		/// </summary>
		protected virtual bool AcceptSocket(Socket socket)
		{
			return true;
		}

		public bool IsRunning
		{
			get { return isRunning; }
		}

		/// <summary>
		/// The number of open connections
		/// </summary>
		public int ThreadCount
		{
			get { return sessionsHash.Count; }
		}

		public long ConnectionsSinceStart
		{
			get { return Interlocked.Read(ref connectionsSinceStart); }
		}

		public void AddEndPoint(IPEndPoint endPoint)
		{
			lock (listeners)
			{
				endPoints.Add(endPoint);
				if (isRunning)
					listeners.Add(new SmarterTcpListener(endPoint));
			}
		}

		public void Start()
		{
			lock (listeners)
			{
				if (isRunning)
					return;
				listeners.Clear();
				foreach (IPEndPoint endPoint in endPoints)
					listeners.Add(new SmarterTcpListener(endPoint));
				// The first Pending call starts each listener.
				foreach (SmarterTcpListener listener in listeners)
					listener.Pending();
				isRunning = true;
				connectionsSinceStart = 0;
			}
			acceptThread = new Thread(new ThreadStart(AcceptLoop));
			acceptThread.IsBackground = true;
			acceptThread.Name = settings.Name + " accept";
			acceptThread.Start();
		}

		/// <summary>
		/// Stops listening; open sessions go on until KillSessions
		/// </summary>
		public void Stop()
		{
			lock (listeners)
			{
				isRunning = false;
				foreach (SmarterTcpListener listener in listeners)
				{
					try { listener.Stop(); }
					catch { }
				}
				listeners.Clear();
			}
		}

		/// <summary>
		/// Closes every open connection
		/// </summary>
		public void KillSessions()
		{
			foreach (TcpSession session in ((Hashtable)sessionsHash.Clone()).Values)
			{
				try { session.CloseSocket(); }
				catch { }
			}
		}

		private void AcceptLoop()
		{
			while (isRunning)
			{
				bool accepted = false;
				SmarterTcpListener[] current;
				lock (listeners)
					current = (SmarterTcpListener[])listeners.ToArray(typeof(SmarterTcpListener));
				foreach (SmarterTcpListener listener in current)
				{
					if (!isRunning || !listener.Pending())
						continue;
					Socket socket;
					try { socket = listener.AcceptSocket(); }
					catch { continue; }
					accepted = true;
					HandleNewSocket(socket);
				}
				if (!accepted)
					Thread.Sleep(20);
			}
		}

		private void HandleNewSocket(Socket socket)
		{
			try
			{
				if ((settings.MaxSockets >= 0 && sessionsHash.Count >= settings.MaxSockets) || !AcceptSocket(socket))
				{
					socket.Close();
					return;
				}
				Interlocked.Increment(ref connectionsSinceStart);

				TcpSessionSettings sessionSettings = new TcpSessionSettings();
				sessionSettings.ClientSocket = socket;
				sessionSettings.SessionID = Guid.NewGuid().ToString("N");
				sessionSettings.Log = Log;
				sessionSettings.MessageIDLog = MessageIDLog;

				TcpSession session = TcpSessionClassFactory(sessionSettings);
				sessionsHash[sessionSettings.SessionID] = session;
				Thread thread = new Thread(new ThreadStart(delegate
				{
					try { session.StartProcessing(); }
					catch { }
					finally { sessionsHash.Remove(sessionSettings.SessionID); }
				}));
				thread.IsBackground = true;
				thread.Start();
			}
			catch (Exception ex)
			{
				try { socket.Close(); }
				catch { }
				if (Log != null)
					Log.Add("[" + settings.Name + "] Exception accepting a connection: " + ex.Message, LogLevels.Debug);
			}
		}
	}
}
