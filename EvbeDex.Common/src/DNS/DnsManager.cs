using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace EvbeDex.DNS
{
	/// <summary>
	/// Sends DNS queries over UDP to the configured servers and caches the answers for their TTL.
	/// A server may be given as "address" or "address:port".
	/// </summary>
	public static class DnsManager
	{
		public const int TypeA = 1;
		public const int TypeCNAME = 5;
		public const int TypePTR = 12;
		public const int TypeMX = 15;
		public const int TypeTXT = 16;

		private static string[] dnsServers = null;
		private static readonly Dictionary<string, KeyValuePair<DateTime, List<DnsAnswer>>> cache = new Dictionary<string, KeyValuePair<DateTime, List<DnsAnswer>>>();
		private static readonly object cacheLock = new object();
		private static readonly Random random = new Random();

		public static long totalCacheHits = 0;
		public static long totalCacheMisses = 0;
		public static int totalItemsInCache = 0;
		/// <summary>
		/// Milliseconds to wait for each server's answer.
		/// </summary>
		public static int Timeout = 5000;

		/// <summary>
		/// The servers queried in turn; when none are set, those of the system's resolver configuration.
		/// </summary>
		public static string[] DnsServers
		{
			get
			{
				if (dnsServers == null || dnsServers.Length == 0)
					dnsServers = SystemServers();
				return dnsServers;
			}
			set { dnsServers = value; }
		}

		public static void ClearCache()
		{
			lock (cacheLock)
			{
				cache.Clear();
				totalItemsInCache = 0;
			}
		}

		/// <summary>
		/// The answers of the given type for name (CNAMEs followed); an empty list when the name has none.
		/// Throws when no server answers.
		/// </summary>
		public static List<DnsAnswer> Query(string name, int type)
		{
			name = (name ?? "").Trim().TrimEnd('.');
			string key = type + ":" + name.ToLowerInvariant();
			lock (cacheLock)
			{
				KeyValuePair<DateTime, List<DnsAnswer>> hit;
				if (cache.TryGetValue(key, out hit))
				{
					if (hit.Key > DateTime.UtcNow)
					{
						totalCacheHits++;
						return hit.Value;
					}
					cache.Remove(key);
				}
				totalCacheMisses++;
			}
			List<DnsAnswer> all = Send(name, type);
			List<DnsAnswer> answers = new List<DnsAnswer>();
			int ttl = 3600;
			foreach (DnsAnswer a in all)
			{
				if (a.Type == type)
				{
					answers.Add(a);
					ttl = Math.Min(ttl, Math.Max(a.Ttl, 0));
				}
			}
			if (answers.Count == 0 && type != TypeCNAME)
			{
				// A CNAME without the wanted record in the same answer is followed once.
				foreach (DnsAnswer a in all)
				{
					if (a.Type == TypeCNAME && string.Compare(a.Name, name, StringComparison.OrdinalIgnoreCase) == 0)
						return Query(a.Data, type);
				}
				ttl = 300;
			}
			lock (cacheLock)
			{
				cache[key] = new KeyValuePair<DateTime, List<DnsAnswer>>(DateTime.UtcNow.AddSeconds(ttl), answers);
				totalItemsInCache = cache.Count;
			}
			return answers;
		}

		private static List<DnsAnswer> Send(string name, int type)
		{
			byte[] query = BuildQuery(name, type, (ushort)random.Next(0, 65536));
			Exception last = null;
			foreach (string server in DnsServers)
			{
				try
				{
					IPEndPoint ep = ParseServer(server);
					using (UdpClient udp = new UdpClient(ep.AddressFamily))
					{
						udp.Client.ReceiveTimeout = Timeout;
						udp.Send(query, query.Length, ep);
						IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
						byte[] reply = udp.Receive(ref from);
						if (reply.Length < 12 || reply[0] != query[0] || reply[1] != query[1])
							throw new Exception("DNS reply does not match the query");
						return ParseReply(reply);
					}
				}
				catch (Exception ex)
				{
					last = ex;
				}
			}
			throw new Exception("No DNS server answered for " + name, last);
		}

		private static IPEndPoint ParseServer(string server)
		{
			server = server.Trim();
			int port = 53;
			int colon = server.LastIndexOf(':');
			if (colon > 0 && server.IndexOf(':') == colon)
			{
				port = int.Parse(server.Substring(colon + 1));
				server = server.Substring(0, colon);
			}
			return new IPEndPoint(IPAddress.Parse(server.Trim('[', ']')), port);
		}

		/// <summary>
		/// A standard recursive query for one name.
		/// </summary>
		public static byte[] BuildQuery(string name, int type, ushort id)
		{
			MemoryStream ms = new MemoryStream();
			ms.WriteByte((byte)(id >> 8));
			ms.WriteByte((byte)id);
			ms.WriteByte(0x01); // recursion desired
			ms.WriteByte(0x00);
			ms.Write(new byte[] { 0, 1, 0, 0, 0, 0, 0, 0 }, 0, 8);
			foreach (string label in name.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries))
			{
				byte[] b = Encoding.ASCII.GetBytes(label);
				ms.WriteByte((byte)b.Length);
				ms.Write(b, 0, b.Length);
			}
			ms.WriteByte(0);
			ms.WriteByte((byte)(type >> 8));
			ms.WriteByte((byte)type);
			ms.WriteByte(0);
			ms.WriteByte(1); // class IN
			return ms.ToArray();
		}

		/// <summary>
		/// The answer section of a reply; a name error gives an empty list.
		/// </summary>
		public static List<DnsAnswer> ParseReply(byte[] msg)
		{
			List<DnsAnswer> list = new List<DnsAnswer>();
			int rcode = msg[3] & 0x0f;
			if (rcode != 0 && rcode != 3)
				throw new Exception("DNS server failure, rcode " + rcode);
			int qd = (msg[4] << 8) | msg[5];
			int an = (msg[6] << 8) | msg[7];
			int pos = 12;
			for (int i = 0; i < qd; i++)
			{
				ReadName(msg, ref pos);
				pos += 4;
			}
			for (int i = 0; i < an; i++)
			{
				DnsAnswer a = new DnsAnswer();
				a.Name = ReadName(msg, ref pos);
				a.Type = (msg[pos] << 8) | msg[pos + 1];
				a.Ttl = (msg[pos + 4] << 24) | (msg[pos + 5] << 16) | (msg[pos + 6] << 8) | msg[pos + 7];
				int len = (msg[pos + 8] << 8) | msg[pos + 9];
				pos += 10;
				int data = pos;
				switch (a.Type)
				{
					case TypeA:
						if (len == 4)
							a.Data = string.Format("{0}.{1}.{2}.{3}", msg[data], msg[data + 1], msg[data + 2], msg[data + 3]);
						break;
					case TypeMX:
						a.Preference = (msg[data] << 8) | msg[data + 1];
						int p = data + 2;
						a.Data = ReadName(msg, ref p);
						break;
					case TypePTR:
					case TypeCNAME:
						int q = data;
						a.Data = ReadName(msg, ref q);
						break;
					case TypeTXT:
						StringBuilder sb = new StringBuilder();
						int t = data;
						while (t < data + len)
						{
							int sl = msg[t];
							sb.Append(Encoding.ASCII.GetString(msg, t + 1, sl));
							t += 1 + sl;
						}
						a.Data = sb.ToString();
						break;
				}
				pos = data + len;
				list.Add(a);
			}
			return list;
		}

		private static string ReadName(byte[] msg, ref int pos)
		{
			StringBuilder sb = new StringBuilder();
			int p = pos;
			bool jumped = false;
			for (int guard = 0; guard < 128; guard++)
			{
				int len = msg[p];
				if (len == 0)
				{
					p++;
					break;
				}
				if ((len & 0xC0) == 0xC0)
				{
					int target = ((len & 0x3F) << 8) | msg[p + 1];
					if (!jumped)
						pos = p + 2;
					jumped = true;
					p = target;
					continue;
				}
				if (sb.Length > 0)
					sb.Append('.');
				sb.Append(Encoding.ASCII.GetString(msg, p + 1, len));
				p += 1 + len;
			}
			if (!jumped)
				pos = p;
			return sb.ToString();
		}

		private static string[] SystemServers()
		{
			List<string> list = new List<string>();
			try
			{
				if (File.Exists("/etc/resolv.conf"))
				{
					foreach (string line in File.ReadAllLines("/etc/resolv.conf"))
					{
						string[] parts = line.Trim().Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
						if (parts.Length >= 2 && parts[0] == "nameserver")
							list.Add(parts[1]);
					}
				}
				if (list.Count == 0)
				{
					foreach (System.Net.NetworkInformation.NetworkInterface ni in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
					{
						foreach (IPAddress ip in ni.GetIPProperties().DnsAddresses)
						{
							if (ip.AddressFamily == AddressFamily.InterNetwork && !list.Contains(ip.ToString()))
								list.Add(ip.ToString());
						}
					}
				}
			}
			catch
			{
			}
			return list.ToArray();
		}

		/// <summary>
		/// The address the hosts file gives the name, or null.
		/// </summary>
		internal static string HostsFileLookup(string name)
		{
			try
			{
				string path = Environment.OSVersion.Platform == PlatformID.Win32NT
					? Path.Combine(Environment.SystemDirectory, @"drivers\etc\hosts")
					: "/etc/hosts";
				if (!File.Exists(path))
					return null;
				foreach (string line in File.ReadAllLines(path))
				{
					string l = line;
					int hash = l.IndexOf('#');
					if (hash >= 0) l = l.Substring(0, hash);
					string[] parts = l.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
					IPAddress ip;
					if (parts.Length < 2 || !IPAddress.TryParse(parts[0], out ip) || ip.AddressFamily != AddressFamily.InterNetwork)
						continue;
					for (int i = 1; i < parts.Length; i++)
					{
						if (string.Compare(parts[i], name, StringComparison.OrdinalIgnoreCase) == 0)
							return parts[0];
					}
				}
			}
			catch
			{
			}
			return null;
		}
	}
}
