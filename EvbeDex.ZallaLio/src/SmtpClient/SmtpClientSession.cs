using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace EvbeDex.ZallaLio.SmtpClient
{
	/// <summary>
	/// One SMTP connection to a mail host: connects (optionally from a local IP), sends commands,
	/// reads multi-line replies and sends the message data dot-stuffed.
	/// </summary>
	public class SmtpClientSession
	{
		/// <summary>
		/// Name announced in EHLO/HELO when no name is found for the local binding.
		/// </summary>
		public static string hostName = "";

		/// <summary>
		/// Command timeout in milliseconds.
		/// </summary>
		public static int timeout = 60000;

		/// <summary>
		/// Local IP the older SmtpSend client binds to; "" is the primary IP.
		/// </summary>
		public static string localIPBindingOld = "";

		public event LookupDelegate lookupDelegate;
		public event LogDelegate logEvent;

		private TcpClient client;
		private NetworkStream stream;
		private string remoteHost = "";
		private string localIp = "";

		public bool IsConnected
		{
			get { return client != null && client.Connected; }
		}

		/// <summary>
		/// Connects to ip:port, bound to localIp when it is not empty.
		/// </summary>
		public bool Connect(string ip, int port, string localIp)
		{
			Close();
			this.remoteHost = ip;
			this.localIp = localIp == null ? "" : localIp;
			try
			{
				IPAddress address = IPAddress.Parse(ip);
				if (this.localIp.Length > 0)
					client = new TcpClient(new IPEndPoint(IPAddress.Parse(this.localIp), 0));
				else
					client = new TcpClient(address.AddressFamily);
				client.ReceiveTimeout = timeout;
				client.SendTimeout = timeout;
				client.Connect(address, port);
				stream = client.GetStream();
				return true;
			}
			catch (Exception ex)
			{
				Log(string.Format("[{0}] Connection failed: {1}", ip, ex.Message));
				Close();
				return false;
			}
		}

		/// <summary>
		/// The name for EHLO/HELO: what lookupDelegate gives for the bound local IP ("" for the
		/// primary one), else hostName, else the machine's name.
		/// </summary>
		public string HeloName
		{
			get
			{
				string name = "";
				if (lookupDelegate != null)
					name = lookupDelegate(localIp);
				if (name == null || name.Trim().Length == 0)
					name = hostName;
				if (name == null || name.Trim().Length == 0)
					name = Dns.GetHostName();
				return name.Trim();
			}
		}

		/// <summary>
		/// Sends one command line and returns the reply code (0 when the connection failed).
		/// </summary>
		public int Command(string command, out string replyText)
		{
			try
			{
				Log(string.Format("[{0}] >>> {1}", remoteHost, command));
				byte[] data = Encoding.ASCII.GetBytes(command + "\r\n");
				stream.Write(data, 0, data.Length);
			}
			catch (Exception ex)
			{
				replyText = ex.Message;
				Close();
				return 0;
			}
			return ReadReply(out replyText);
		}

		/// <summary>
		/// Reads a reply, joining continuation lines ("250-..."); returns its code or 0 on failure.
		/// </summary>
		public int ReadReply(out string replyText)
		{
			StringBuilder text = new StringBuilder();
			replyText = "";
			try
			{
				while (true)
				{
					string line = ReadLine();
					if (line == null)
					{
						replyText = "Connection closed by the remote host";
						Close();
						return 0;
					}
					Log(string.Format("[{0}] <<< {1}", remoteHost, line));
					int code;
					if (line.Length < 3 || !int.TryParse(line.Substring(0, 3), out code))
					{
						replyText = line;
						return 0;
					}
					if (text.Length > 0)
						text.Append("\r\n");
					text.Append(line.Length > 4 ? line.Substring(4) : "");
					if (line.Length == 3 || line[3] != '-')
					{
						replyText = text.ToString();
						return code;
					}
				}
			}
			catch (Exception ex)
			{
				replyText = ex.Message;
				Close();
				return 0;
			}
		}

		private string ReadLine()
		{
			MemoryStream line = new MemoryStream();
			int b;
			while ((b = stream.ReadByte()) != -1)
			{
				if (b == '\n')
					return Encoding.ASCII.GetString(line.ToArray()).TrimEnd('\r');
				line.WriteByte((byte)b);
			}
			return null;
		}

		/// <summary>
		/// Sends the prefix text, then the message from the stream with lines starting with a dot
		/// doubled, then the terminating dot line. Returns the number of bytes sent.
		/// </summary>
		public long SendData(string prefix, Stream message)
		{
			long sent = 0;
			BufferedStream output = new BufferedStream(stream, 65536);
			bool lineStart = true;
			int last = -1;

			byte[] prefixBytes = Encoding.ASCII.GetBytes(prefix == null ? "" : prefix);
			MemoryStream all = new MemoryStream(prefixBytes);
			Stream[] parts = new Stream[] { all, message };
			foreach (Stream part in parts)
			{
				int b;
				while ((b = part.ReadByte()) != -1)
				{
					if (lineStart && b == '.')
					{
						output.WriteByte((byte)'.');
						sent++;
					}
					output.WriteByte((byte)b);
					sent++;
					lineStart = b == '\n';
					last = b;
				}
			}
			byte[] end = Encoding.ASCII.GetBytes(last == '\n' || last == -1 ? ".\r\n" : "\r\n.\r\n");
			output.Write(end, 0, end.Length);
			output.Flush();
			return sent + end.Length;
		}

		public void Close()
		{
			try
			{
				if (client != null)
					client.Close();
			}
			catch { }
			client = null;
			stream = null;
		}

		private void Log(string line)
		{
			if (logEvent != null)
				logEvent(line);
		}
	}
}
