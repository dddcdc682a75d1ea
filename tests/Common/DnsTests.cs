using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using EvbeDex.DNS;
using Xunit;

namespace Tests.Common
{
	public class DnsTests
	{
		// A tiny DNS server on 127.0.0.1: answers from a table of (name, type) -> records; unknown names get NXDOMAIN.
		private static UdpClient StartServer(Dictionary<string, List<byte[]>> table, out int port)
		{
			UdpClient udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
			port = ((IPEndPoint)udp.Client.LocalEndPoint).Port;
			Thread t = new Thread(delegate()
			{
				try
				{
					while (true)
					{
						IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
						byte[] q = udp.Receive(ref from);
						int p = 12;
						StringBuilder name = new StringBuilder();
						while (q[p] != 0) { if (name.Length > 0) name.Append('.'); name.Append(Encoding.ASCII.GetString(q, p + 1, q[p])); p += q[p] + 1; }
						int type = (q[p + 1] << 8) | q[p + 2];
						int qEnd = p + 5;
						List<byte[]> rdatas;
						table.TryGetValue(name.ToString().ToLowerInvariant() + "/" + type, out rdatas);
						MemoryStream ms = new MemoryStream();
						ms.Write(q, 0, 2);
						ms.WriteByte(0x81); ms.WriteByte((byte)(rdatas == null ? 0x83 : 0x80));
						ms.Write(new byte[] { 0, 1, 0, (byte)(rdatas == null ? 0 : rdatas.Count), 0, 0, 0, 0 }, 0, 8);
						ms.Write(q, 12, qEnd - 12);
						if (rdatas != null)
						{
							foreach (byte[] rd in rdatas)
							{
								// The owner name points back at the question (offset 12).
								ms.Write(new byte[] { 0xC0, 12, 0, (byte)type, 0, 1, 0, 0, 0x0E, 0x10, (byte)(rd.Length >> 8), (byte)rd.Length }, 0, 12);
								ms.Write(rd, 0, rd.Length);
							}
						}
						byte[] reply = ms.ToArray();
						udp.Send(reply, reply.Length, from);
					}
				}
				catch { }
			});
			t.IsBackground = true;
			t.Start();
			return udp;
		}

		private static byte[] Name(string n)
		{
			MemoryStream ms = new MemoryStream();
			foreach (string l in n.Split('.')) { ms.WriteByte((byte)l.Length); ms.Write(Encoding.ASCII.GetBytes(l), 0, l.Length); }
			ms.WriteByte(0);
			return ms.ToArray();
		}

		private static byte[] Mx(int pref, string host)
		{
			byte[] n = Name(host);
			byte[] r = new byte[n.Length + 2];
			r[1] = (byte)pref;
			Array.Copy(n, 0, r, 2, n.Length);
			return r;
		}

		private static byte[] Txt(string s)
		{
			byte[] r = new byte[s.Length + 1];
			r[0] = (byte)s.Length;
			Encoding.ASCII.GetBytes(s, 0, s.Length, r, 1);
			return r;
		}

		[Fact]
		public void MxLookupOrdersByPreferenceAndResolvesHostsFromTheConfiguredServer()
		{
			Dictionary<string, List<byte[]>> table = new Dictionary<string, List<byte[]>>();
			table["mail.test/15"] = new List<byte[]> { Mx(20, "b.mail.test"), Mx(10, "a.mail.test") };
			table["a.mail.test/1"] = new List<byte[]> { new byte[] { 10, 0, 0, 1 } };
			table["b.mail.test/1"] = new List<byte[]> { new byte[] { 10, 0, 0, 2 }, new byte[] { 10, 0, 0, 3 } };
			table["mail.test/16"] = new List<byte[]> { Txt("google-site-verification=x"), Txt("v=spf1 ip4:10.0.0.0/8 -all") };
			table["4.3.2.1.in-addr.arpa/12"] = new List<byte[]> { Name("host.mail.test") };
			int port;
			using (UdpClient server = StartServer(table, out port))
			{
				// As the delivery manager sets the servers from the settings.
				DnsManager.DnsServers = new string[] { "127.0.0.1:" + port };
				DnsManager.ClearCache();
				MXLookup.dnsLookupType = DnsLookupOption.byPassHostFile;

				MXRecord[] mx = MXLookup.Lookup("mail.test");
				Assert.Equal(2, mx.Length);
				Assert.Equal("a.mail.test", mx[0].Host);
				Assert.Equal("10.0.0.1", mx[0].IP);
				Assert.Equal(new string[] { "10.0.0.2", "10.0.0.3" }, mx[1].IPs);

				Assert.Equal("v=spf1 ip4:10.0.0.0/8 -all", SPFLookup.Lookup("mail.test"));
				Assert.Equal("host.mail.test", PTRLookup.ReverseLookup("1.2.3.4"));
				// No PTR: the address comes back, which the spam checks read as "no reverse DNS".
				Assert.Equal("5.6.7.8", PTRLookup.ReverseLookup("5.6.7.8"));
				// A name without MX falls back to its own address unless only MX records may count.
				Assert.Equal("", ALookup.LookupSingle("nothing.test"));
				Assert.Empty(MXLookup.Lookup("nothing.test"));
			}
		}
	}
}
