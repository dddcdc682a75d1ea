using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Tests.Relay
{
	/// <summary>
	/// Tiny servers on 127.0.0.1 for the relay tests: a DNS server answering TXT/MX/A from a table,
	/// and a line-based TCP server whose replies a test function gives.
	/// </summary>
	public static class LocalServers
	{
		/// <summary>
		/// table: "name/type" -> rdata list; other names get NXDOMAIN. Returns "127.0.0.1:port".
		/// </summary>
		public static string StartDns(Dictionary<string, List<byte[]>> table, out UdpClient udp)
		{
			UdpClient server = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
			udp = server;
			Thread t = new Thread(delegate()
			{
				try
				{
					while (true)
					{
						IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
						byte[] q = server.Receive(ref from);
						int p = 12;
						StringBuilder name = new StringBuilder();
						while (q[p] != 0) { if (name.Length > 0) name.Append('.'); name.Append(Encoding.ASCII.GetString(q, p + 1, q[p])); p += q[p] + 1; }
						int type = (q[p + 1] << 8) | q[p + 2];
						List<byte[]> rdatas;
						table.TryGetValue(name.ToString().ToLowerInvariant() + "/" + type, out rdatas);
						MemoryStream ms = new MemoryStream();
						ms.Write(q, 0, 2);
						ms.WriteByte(0x81); ms.WriteByte((byte)(rdatas == null ? 0x83 : 0x80));
						ms.Write(new byte[] { 0, 1, 0, (byte)(rdatas == null ? 0 : rdatas.Count), 0, 0, 0, 0 }, 0, 8);
						ms.Write(q, 12, p + 5 - 12);
						if (rdatas != null)
							foreach (byte[] rd in rdatas)
							{
								ms.Write(new byte[] { 0xC0, 12, 0, (byte)type, 0, 1, 0, 0, 0, 60, (byte)(rd.Length >> 8), (byte)rd.Length }, 0, 12);
								ms.Write(rd, 0, rd.Length);
							}
						byte[] reply = ms.ToArray();
						server.Send(reply, reply.Length, from);
					}
				}
				catch { }
			});
			t.IsBackground = true;
			t.Start();
			return "127.0.0.1:" + ((IPEndPoint)server.Client.LocalEndPoint).Port;
		}

		public static byte[] Txt(string s)
		{
			byte[] r = new byte[s.Length + 1];
			r[0] = (byte)s.Length;
			Encoding.ASCII.GetBytes(s, 0, s.Length, r, 1);
			return r;
		}

		/// <summary>
		/// Accepts connections one after another; sends greeting, then for each line read calls
		/// respond(line, session) and writes what it returns (null sends nothing). The log holds
		/// every line read.
		/// </summary>
		public static int StartLineServer(string greeting, Func<string, StreamReader, string> respond, List<string> log, out TcpListener listener)
		{
			TcpListener l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			listener = l;
			Thread t = new Thread(delegate()
			{
				try
				{
					while (true)
					{
						using (TcpClient c = l.AcceptTcpClient())
						{
							NetworkStream s = c.GetStream();
							StreamReader r = new StreamReader(s, Encoding.ASCII);
							StreamWriter w = new StreamWriter(s, Encoding.ASCII);
							w.NewLine = "\r\n";
							w.Write(greeting + "\r\n");
							w.Flush();
							string line;
							while ((line = r.ReadLine()) != null)
							{
								lock (log) log.Add(line);
								string reply = respond(line, r);
								if (reply != null)
								{
									w.Write(reply);
									w.Flush();
								}
								if (line.ToUpperInvariant() == "QUIT")
									break;
							}
						}
					}
				}
				catch { }
			});
			t.IsBackground = true;
			t.Start();
			return ((IPEndPoint)l.LocalEndpoint).Port;
		}
	}
}
