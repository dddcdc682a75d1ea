using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using EvbeDex.ZallaLio.MailStore;

namespace TcpServerLib.Pooled
{
	/// <summary>
	/// Listens on its endpoints and serves every open connection from a fixed pool of threads
	/// (settings.processingThreads): a session gets the client data through ProcessAsyncData, a line or
	/// more at a time, and is asked between reads whether it has timed out.
	/// </summary>
	public abstract class PooledTcpServer
	{
		protected PooledTcpServerSettings settings;
		/// <summary>
		/// Session ID to PooledTcpItem of the open connections; lock sessionsHashLockObj to use it
		/// </summary>
		protected Dictionary<string, PooledTcpItem> sessionsHash = new Dictionary<string, PooledTcpItem>();
		protected object sessionsHashLockObj = new object();

		public Log Log;
		public Log MessageIDLog;

		private List<IPEndPoint> endPoints = new List<IPEndPoint>();
		private Dictionary<IPEndPoint, SSLSetting> endPointSsl = new Dictionary<IPEndPoint, SSLSetting>();
		private List<SmarterTcpListener> listeners = new List<SmarterTcpListener>();
		private Dictionary<SmarterTcpListener, SSLSetting> listenerSsl = new Dictionary<SmarterTcpListener, SSLSetting>();
		private List<Thread> threads = new List<Thread>();
		private object idleLock = new object();
		private volatile bool isRunning;
		private long connectionsSinceStart;
		private long blackListedConnectionCount;
		private long blockedConnectionCount;
		// Session ID to the user who logged in on it, from the sessions' login events.
		private Dictionary<string, LoggedInUserInfo> loggedInUsers = new Dictionary<string, LoggedInUserInfo>();

		protected PooledTcpServer(PooledTcpServerSettings tcpSettings)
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

		/// <summary>
		/// Called instead of making a session when the server holds its most connections; closes it
		/// </summary>
		protected virtual bool RejectSocket(Socket clientSocket)
		{
			clientSocket.Close();
			return true;
		}

		protected void LogLine(string text, LogLevels level)
		{
			if (Log != null)
				Log.Add(text, level);
		}

		protected void ReportBlackListedConnection()
		{
			Interlocked.Increment(ref blackListedConnectionCount);
		}

		protected void ReportBlockedConnection()
		{
			Interlocked.Increment(ref blockedConnectionCount);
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
			get { lock (sessionsHashLockObj) return sessionsHash.Count; }
		}

		public long ConnectionsSinceStart
		{
			get { return Interlocked.Read(ref connectionsSinceStart); }
		}

		public long BlackListedConnectionCount
		{
			get { return Interlocked.Read(ref blackListedConnectionCount); }
		}

		public long BlockedConnectionCount
		{
			get { return Interlocked.Read(ref blockedConnectionCount); }
		}

		public void AddEndPoint(IPEndPoint endPoint)
		{
			AddEndPoint(endPoint, null);
		}

		/// <summary>
		/// Listens on the endpoint too (at once when running); connections on it use the SSL setting
		/// </summary>
		public void AddEndPoint(IPEndPoint endPoint, SSLSetting sslSetting)
		{
			lock (listeners)
			{
				endPoints.Add(endPoint);
				endPointSsl[endPoint] = sslSetting;
				if (isRunning)
					AddListener(endPoint);
			}
		}

		private void AddListener(IPEndPoint endPoint)
		{
			SmarterTcpListener listener = new SmarterTcpListener(endPoint);
			listeners.Add(listener);
			listenerSsl[listener] = endPointSsl[endPoint];
			// The first Pending call starts the listener.
			listener.Pending();
		}

		public void Start()
		{
			lock (listeners)
			{
				if (isRunning)
					return;
				listeners.Clear();
				listenerSsl.Clear();
				foreach (IPEndPoint endPoint in endPoints)
					AddListener(endPoint);
				isRunning = true;
				connectionsSinceStart = 0;
			}
			threads.Clear();
			StartThread(new ThreadStart(AcceptLoop), settings.name + " accept");
			for (int i = 0; i < Math.Max(1, settings.processingThreads); i++)
			{
				int index = i;
				StartThread(delegate { ProcessLoop(index); }, settings.name + " processing " + i);
			}
		}

		private void StartThread(ThreadStart start, string name)
		{
			Thread thread = new Thread(start);
			thread.IsBackground = true;
			thread.Name = name;
			threads.Add(thread);
			thread.Start();
		}

		/// <summary>
		/// Stops listening and serving; the open connections stay until KillSessions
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
		/// Ends every open connection
		/// </summary>
		public void KillSessions()
		{
			foreach (PooledTcpItem item in SnapShot())
				EndItem(item);
		}

		/// <summary>
		/// Ends the connection with this session ID
		/// </summary>
		public void KillSession(string sessionID)
		{
			PooledTcpItem item;
			lock (sessionsHashLockObj)
				sessionsHash.TryGetValue(sessionID, out item);
			if (item != null)
				EndItem(item);
		}

		/// <summary>
		/// The users logged in on the open connections
		/// </summary>
		public List<LoggedInUserInfo> GetLoggedInUsers()
		{
			lock (sessionsHashLockObj)
				return new List<LoggedInUserInfo>(loggedInUsers.Values);
		}

		private void SessionLogin(string sessionID, string userName, string clientIP)
		{
			lock (sessionsHashLockObj)
				if (sessionsHash.ContainsKey(sessionID))
					loggedInUsers[sessionID] = new LoggedInUserInfo(userName, clientIP, sessionID);
		}

		private PooledTcpItem[] SnapShot()
		{
			lock (sessionsHashLockObj)
			{
				PooledTcpItem[] items = new PooledTcpItem[sessionsHash.Count];
				sessionsHash.Values.CopyTo(items, 0);
				return items;
			}
		}

		private void AcceptLoop()
		{
			while (isRunning)
			{
				bool accepted = false;
				SmarterTcpListener[] current;
				lock (listeners)
					current = listeners.ToArray();
				foreach (SmarterTcpListener listener in current)
				{
					if (!isRunning || !listener.Pending())
						continue;
					Socket socket;
					try { socket = listener.AcceptSocket(); }
					catch { continue; }
					accepted = true;
					SSLSetting sslSetting;
					lock (listeners)
						listenerSsl.TryGetValue(listener, out sslSetting);
					// A session's greeting (and SSL handshake) must not hold up the next accept.
					ThreadPool.QueueUserWorkItem(delegate { HandleNewSocket(socket, sslSetting); });
				}
				if (!accepted)
					Thread.Sleep(20);
			}
		}

		private void HandleNewSocket(Socket socket, SSLSetting sslSetting)
		{
			try
			{
				if (settings.maxConnections >= 0 && ThreadCount >= settings.maxConnections)
				{
					RejectSocket(socket);
					return;
				}
				if (!AcceptSocket(socket))
				{
					socket.Close();
					return;
				}
				Interlocked.Increment(ref connectionsSinceStart);

				PooledTcpItem item = new PooledTcpItem(sslSetting);
				TcpSessionSettings sessionSettings = new TcpSessionSettings();
				sessionSettings.tcpItem = item;
				sessionSettings.ClientSocket = socket;
				sessionSettings.SessionID = Guid.NewGuid().ToString("N");
				sessionSettings.Log = Log;
				sessionSettings.MessageIDLog = MessageIDLog;

				item.session = TcpSessionClassFactory(sessionSettings);
				item.session.clientConnectionLoginEvent += new ClientConnectionLoginDelegate(SessionLogin);
				item.session.StartAsyncProcessing();
				lock (sessionsHashLockObj)
					sessionsHash[sessionSettings.SessionID] = item;
			}
			catch (Exception ex)
			{
				try { socket.Close(); }
				catch { }
				LogLine("[" + settings.name + "] Exception accepting a connection: " + ex.Message, LogLevels.Debug);
			}
		}

		/// <summary>
		/// Thread 0 looks for client data every 10 ms; the others wait until a thread that found data
		/// wakes one of them (or five seconds have passed), so an idle pool of many threads costs little.
		/// </summary>
		private void ProcessLoop(int index)
		{
			while (isRunning)
			{
				bool worked = false;
				foreach (PooledTcpItem item in SnapShot())
				{
					if (Interlocked.CompareExchange(ref item.busy, 1, 0) != 0)
						continue;
					try
					{
						worked |= ServeItem(item);
					}
					finally
					{
						Interlocked.Exchange(ref item.busy, 0);
					}
				}
				if (worked)
					continue;
				if (index == 0)
					Thread.Sleep(10);
				else
					lock (idleLock)
						Monitor.Wait(idleLock, 5000);
			}
		}

		/// <summary>
		/// Hands the item's waiting data to its session; returns true when there was data
		/// </summary>
		private bool ServeItem(PooledTcpItem item)
		{
			TcpSession session = item.session;
			bool worked = false;
			bool end = false;
			try
			{
				Socket socket = session.ClientSocket;
				if (session.DataAvailable)
				{
					worked = true;
					// Another thread looks for more data while this one serves.
					lock (idleLock)
						Monitor.Pulse(idleLock);
					byte[] data = session.ReadAvailable();
					if (data.Length == 0)
						end = true;
					else
					{
						item.unprocessed.Write(data, 0, data.Length);
						byte[] held = item.unprocessed.ToArray();
						// Whole lines go to the session; a part line waits for the rest.
						int count = session.WaitForCRLF() ? Array.LastIndexOf(held, (byte)'\n') + 1 : held.Length;
						if (count == 0 && held.Length > 65536)
							count = held.Length;
						if (count > 0)
						{
							byte[] chunk = new byte[count];
							Array.Copy(held, chunk, count);
							item.unprocessed.SetLength(0);
							item.unprocessed.Write(held, count, held.Length - count);
							end = session.ProcessAsyncData(chunk);
						}
					}
				}
				else if (socket.Poll(0, SelectMode.SelectRead) && socket.Available == 0)
					end = true;	// the client closed the connection

				if (!end)
					end = session.CheckAndPerformTimeOut();
			}
			catch (Exception ex)
			{
				end = true;
				if (!(ex is ObjectDisposedException) && !(ex is SocketException) && !(ex is IOException))
					LogLine("[" + settings.name + "][" + session.SessionIDValue + "] Exception: " + ex.Message, LogLevels.Debug);
			}
			if (end)
				EndItem(item);
			return worked;
		}

		private void EndItem(PooledTcpItem item)
		{
			bool removed;
			lock (sessionsHashLockObj)
			{
				removed = sessionsHash.Remove(item.session.SessionIDValue);
				loggedInUsers.Remove(item.session.SessionIDValue);
			}
			if (!removed)
				return;
			try
			{
				item.session.EndAsyncProcessing();
			}
			catch
			{
				try { item.session.CloseSocket(); }
				catch { }
			}
		}
	}
}
