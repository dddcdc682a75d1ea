using System.Net;
using System.Net.Sockets;
using System.Text;
using TcpServerLib;
using TcpServerLib.LDAP;
using Xunit;

namespace Tests.Tcp
{
	public class TcpServerTests
	{
		internal static int FreePort()
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		internal static string Read(NetworkStream stream, string until)
		{
			StringBuilder text = new StringBuilder();
			byte[] buffer = new byte[4096];
			stream.ReadTimeout = 5000;
			while (!text.ToString().Contains(until))
			{
				int read = stream.Read(buffer, 0, buffer.Length);
				if (read == 0)
					break;
				text.Append(Encoding.ASCII.GetString(buffer, 0, read));
			}
			return text.ToString();
		}

		[Fact]
		public void TestServerAcceptsASessionAndEchoesItsCommands()
		{
			int port = FreePort();
			TestServer server = new TestServer(new TcpServerSettings());
			server.AddEndPoint(new IPEndPoint(IPAddress.Loopback, port));
			server.Start();
			try
			{
				using (TcpClient client = new TcpClient("127.0.0.1", port))
				{
					NetworkStream stream = client.GetStream();
					Assert.Equal("TCP Test Server Says Hello.", Read(stream, "Hello."));
					byte[] command = Encoding.ASCII.GetBytes("PING\r\n");
					stream.Write(command, 0, command.Length);
					Assert.Equal("Command received: PING\r\n", Read(stream, "\r\n"));
					Assert.Equal(1, server.ThreadCount);
				}
			}
			finally
			{
				server.Stop();
				server.KillSessions();
			}
		}

		[Fact]
		public void LdapRefusesAnAnonymousBindAndASearchBeforeBinding()
		{
			int port = FreePort();
			ServerSettings settings = new ServerSettings();
			LDAPServer server = new LDAPServer(settings);
			server.AddEndPoint(new IPEndPoint(IPAddress.Loopback, port));
			server.Start();
			try
			{
				using (TcpClient client = new TcpClient("127.0.0.1", port))
				{
					NetworkStream stream = client.GetStream();
					stream.ReadTimeout = 5000;
					// bind, message 1, version 3, empty name and password
					byte[] bind = { 0x30, 0x0C, 0x02, 0x01, 0x01, 0x60, 0x07, 0x02, 0x01, 0x03, 0x04, 0x00, 0x80, 0x00 };
					stream.Write(bind, 0, bind.Length);
					byte[] reply = new byte[14];
					int read = 0;
					while (read < reply.Length)
						read += stream.Read(reply, read, reply.Length - read);
					// bindResponse, inappropriateAuthentication (48)
					Assert.Equal(new byte[] { 0x30, 0x0C, 0x02, 0x01, 0x01, 0x61, 0x07, 0x0A, 0x01, 0x30, 0x04, 0x00, 0x04, 0x00 }, reply);

					// search, message 2, base "", scope base, filter (objectClass=*)
					byte[] search = { 0x30, 0x25, 0x02, 0x01, 0x02, 0x63, 0x20, 0x04, 0x00, 0x0A, 0x01, 0x00, 0x0A, 0x01, 0x00,
						0x02, 0x01, 0x00, 0x02, 0x01, 0x00, 0x01, 0x01, 0x00, 0x87, 0x0B,
						(byte)'o', (byte)'b', (byte)'j', (byte)'e', (byte)'c', (byte)'t', (byte)'C', (byte)'l', (byte)'a', (byte)'s', (byte)'s', 0x30, 0x00 };
					stream.Write(search, 0, search.Length);
					Assert.Equal(0, stream.Read(reply, 0, reply.Length));
				}
			}
			finally
			{
				server.Stop();
				server.KillSessions();
			}
		}
	}
}
