using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using EvbeDex.ZallaLio.MailStore;

namespace TcpServerLib
{
	/// <summary>
	/// One client connection of a TcpServer or PooledTcpServer. A plain server calls StartProcessing on
	/// a thread of its own; a pooled server calls StartAsyncProcessing, then ProcessAsyncData for the
	/// data that arrives and CheckAndPerformTimeOut between reads, and EndAsyncProcessing at the end.
	/// </summary>
	public abstract class TcpSession
	{
		public ClientCommandDelegate clientCommandEvent;
		public ClientCommandDelegate serverResponseEvent;
		public SessionErrorDelegate errorEvent;
		public SessionIDDelegate clientConnectionOpenedEvent;
		public SessionIDDelegate clientConnectionClosedEvent;
		public ClientConnectionLoginDelegate clientConnectionLoginEvent;

		protected Socket clientSocket;
		protected string sessionID;
		protected Log log;
		public string connectedIP = "";
		public string localIP = "";
		public int localPort;
		public bool isSSL;
		protected SSLSetting sslSetting;

		private SslStream sslStream;
		// Decrypted bytes read from an SSL client and not yet handed out.
		private MemoryStream pending = new MemoryStream();

		protected TcpSession(TcpSessionSettings sessionSettings)
		{
			clientSocket = sessionSettings.ClientSocket;
			sessionID = sessionSettings.SessionID;
			log = sessionSettings.Log;

			IPEndPoint remote = clientSocket.RemoteEndPoint as IPEndPoint;
			if (remote != null)
				connectedIP = remote.Address.ToString();
			IPEndPoint local = clientSocket.LocalEndPoint as IPEndPoint;
			if (local != null)
			{
				localIP = local.Address.ToString();
				localPort = local.Port;
			}

			if (sessionSettings.tcpItem != null)
				sslSetting = sessionSettings.tcpItem.sslSetting;
			// An endpoint bound for SSL (rather than STARTTLS) is encrypted before the greeting.
			if (sslSetting != null && sslSetting.Type != "TLS")
			{
				convertToSSL(sslSetting);
				isSSL = true;
			}
		}

		/// <summary>
		/// Called with the number of bytes sent or received
		/// </summary>
		protected abstract void ReportBandwidth(int bandwidthUsage);

		/// <summary>
		/// Serves the whole connection on the calling thread
		/// </summary>
		public abstract void StartProcessing();

		public virtual void StartAsyncProcessing()
		{
		}

		/// <summary>
		/// Handles data read from the client; returns true when the session should end
		/// </summary>
		public virtual bool ProcessAsyncData(byte[] data)
		{
			return true;
		}

		/// <summary>
		/// Returns true when the session has timed out and should end
		/// </summary>
		public virtual bool CheckAndPerformTimeOut()
		{
			return false;
		}

		/// <summary>
		/// True while the session takes client data in whole lines only
		/// </summary>
		public virtual bool WaitForCRLF()
		{
			return true;
		}

		public virtual void EndAsyncProcessing()
		{
			if (clientConnectionClosedEvent != null)
				clientConnectionClosedEvent(sessionID);
			clientSocket.Close();
		}

		/// <summary>
		/// Encrypts the connection with the certificate the setting names (a certificate file)
		/// </summary>
		protected void convertToSSL(SSLSetting setting)
		{
			X509Certificate2 certificate = new X509Certificate2(setting.Certificate);
			SslStream stream = new SslStream(new NetworkStream(clientSocket, false), false);
			stream.AuthenticateAsServer(certificate);
			sslStream = stream;
		}

		internal void CloseSocket()
		{
			clientSocket.Close();
		}

		internal Socket ClientSocket
		{
			get { return clientSocket; }
		}

		internal string SessionIDValue
		{
			get { return sessionID; }
		}

		/// <summary>
		/// True when client data waits to be read
		/// </summary>
		internal bool DataAvailable
		{
			get { return pending.Length > 0 || clientSocket.Available > 0; }
		}

		/// <summary>
		/// Reads what the client has sent (blocks until some data comes); returns an empty array at
		/// the end of the connection
		/// </summary>
		internal byte[] ReadAvailable()
		{
			if (pending.Length > 0)
			{
				byte[] held = pending.ToArray();
				pending.SetLength(0);
				return held;
			}
			byte[] buffer = new byte[Math.Max(clientSocket.Available, 32768)];
			int read = sslStream != null ? sslStream.Read(buffer, 0, buffer.Length) : clientSocket.Receive(buffer);
			if (read > 0)
				ReportBandwidth(read);
			byte[] data = new byte[read];
			Array.Copy(buffer, data, read);
			return data;
		}

		/// <summary>
		/// Reads one line, ending CRLF included, taking nothing past it from the socket (so
		/// clientSocket.Available still shows what follows). Gives null when nothing came within the
		/// timeout (milliseconds) or the client closed; a part line is given when the timeout ends it.
		/// </summary>
		protected bool ReadLineFromSocket(int timeout, out string line)
		{
			MemoryStream read = new MemoryStream();
			int start = Environment.TickCount;
			bool complete = false;
			while (!complete)
			{
				if (sslStream != null)
					complete = ReadSslLine(read, timeout);
				else if (clientSocket.Available > 0)
				{
					byte[] peek = new byte[clientSocket.Available];
					int count = clientSocket.Receive(peek, 0, peek.Length, SocketFlags.Peek);
					int lf = Array.IndexOf(peek, (byte)'\n', 0, count);
					int take = lf >= 0 ? lf + 1 : count;
					byte[] data = new byte[take];
					int got = 0;
					while (got < take)
						got += clientSocket.Receive(data, got, take - got, SocketFlags.None);
					read.Write(data, 0, take);
					ReportBandwidth(take);
					complete = lf >= 0;
					continue;
				}
				if (complete || !clientSocket.Connected || unchecked(Environment.TickCount - start) > timeout)
					break;
				if (sslStream != null || (clientSocket.Poll(0, SelectMode.SelectRead) && clientSocket.Available == 0))
					break;	// the client closed the connection
				Thread.Sleep(10);
			}
			line = read.Length > 0 ? System.Text.Encoding.Default.GetString(read.ToArray()) : null;
			return line != null;
		}

		/// <summary>
		/// Moves bytes from the encrypted stream (what an earlier read left first) into the line up to
		/// and with LF; returns true when the LF came
		/// </summary>
		private bool ReadSslLine(MemoryStream line, int timeout)
		{
			while (true)
			{
				byte[] held = pending.ToArray();
				int lf = Array.IndexOf(held, (byte)'\n');
				if (lf >= 0)
				{
					line.Write(held, 0, lf + 1);
					pending.SetLength(0);
					pending.Write(held, lf + 1, held.Length - lf - 1);
					return true;
				}
				line.Write(held, 0, held.Length);
				pending.SetLength(0);
				byte[] data;
				try
				{
					sslStream.ReadTimeout = timeout;
					data = ReadAvailable();
				}
				catch (IOException)
				{
					return false;	// nothing came within the timeout
				}
				if (data.Length == 0)
					return false;
				pending.Write(data, 0, data.Length);
			}
		}

		protected void SendData(string data)
		{
			SendData(System.Text.Encoding.Default.GetBytes(data));
		}

		/// <summary>
		/// Sends each string of the list in turn
		/// </summary>
		protected void SendData(ArrayList dataLines)
		{
			foreach (string data in dataLines)
				SendData(data);
		}

		protected void SendData(byte[] data)
		{
			if (data.Length == 0)
				return;
			if (sslStream != null)
				sslStream.Write(data, 0, data.Length);
			else
			{
				int sent = 0;
				while (sent < data.Length)
					sent += clientSocket.Send(data, sent, data.Length - sent, SocketFlags.None);
			}
			ReportBandwidth(data.Length);
		}
	}
}
