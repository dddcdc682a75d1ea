using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using TcpServerLib.LDAP;
using TcpServerLib.LDAP.BER;
using Xunit;

namespace Tests.Tcp
{
	public class LdapServerTests
	{
		internal static byte[] Tlv(byte tag, params byte[][] parts)
		{
			MemoryStream content = new MemoryStream();
			foreach (byte[] part in parts)
				content.Write(part, 0, part.Length);
			MemoryStream element = new MemoryStream();
			element.WriteByte(tag);
			byte[] length = new DataLength((int)content.Length).Bytes;
			element.Write(length, 0, length.Length);
			content.WriteTo(element);
			return element.ToArray();
		}

		internal static byte[] Str(string text, byte tag = 0x04)
		{
			return Tlv(tag, System.Text.Encoding.UTF8.GetBytes(text));
		}

		internal static byte[] Int(byte value, byte tag = 0x02)
		{
			return Tlv(tag, new byte[] { value });
		}

		// Reads LDAP messages until one of the application given comes.
		internal static List<ClientMessage> ReadUntil(NetworkStream stream, LdapApplication last)
		{
			MemoryStream received = new MemoryStream();
			byte[] buffer = new byte[4096];
			stream.ReadTimeout = 5000;
			while (true)
			{
				int read = stream.Read(buffer, 0, buffer.Length);
				Assert.True(read > 0, "connection closed");
				received.Write(buffer, 0, read);
				List<ClientMessage> messages = new List<ClientMessage>();
				try
				{
					ClientMessageQueue queue = new ClientMessageQueue(received.ToArray());
					while (!queue.Empty)
						messages.Add(queue.GetNext());
				}
				catch (BadDataException)
				{
					continue;
				}
				if (messages[messages.Count - 1].AppID.Application == last)
					return messages;
			}
		}

		internal static int ResultCode(ClientMessage message)
		{
			return new Integer(message.Content, message.LdapDataIndex, true).Value;
		}

		[Fact]
		public void BindsAUserAndSearchesTheDomainsAddressBook()
		{
			TcpTestStore.Get();
			int port = TcpServerTests.FreePort();
			LDAPServer server = new LDAPServer(new ServerSettings());
			server.AddEndPoint(new IPEndPoint(IPAddress.Loopback, port));
			server.Start();
			try
			{
				using (TcpClient client = new TcpClient("127.0.0.1", port))
				{
					NetworkStream stream = client.GetStream();
					byte[] bind = Tlv(0x30, Int(1), Tlv(0x60, Int(3), Str("alice@" + TcpTestStore.Domain), Str("pw1", 0x80)));
					stream.Write(bind, 0, bind.Length);
					List<ClientMessage> bound = ReadUntil(stream, LdapApplication.BindResponse);
					Assert.Equal(0, ResultCode(bound[0]));

					// (cn=ali*), attributes mail and cn
					byte[] search = Tlv(0x30, Int(2), Tlv(0x63, Str("dc=" + TcpTestStore.Domain), Int(2, 0x0A), Int(0, 0x0A), Int(0), Int(0), Int(0, 0x01),
						Tlv(0xA4, Str("cn"), Tlv(0x30, Str("ali", 0x80))), Tlv(0x30, Str("mail"), Str("cn"))));
					stream.Write(search, 0, search.Length);
					List<ClientMessage> found = ReadUntil(stream, LdapApplication.SearchResultDone);
					Assert.Equal(2, found.Count);
					Assert.Equal(LdapApplication.SearchResultEntry, found[0].AppID.Application);
					string entry = System.Text.Encoding.UTF8.GetString(found[0].Content);
					Assert.Contains("alice@" + TcpTestStore.Domain, entry);
					Assert.Contains("Alice Smith", entry);
					Assert.Equal(0, ResultCode(found[1]));
				}
			}
			finally
			{
				server.Stop();
				server.KillSessions();
			}
		}

		[Fact]
		public void BindRequestArrivingInTwoPiecesIsAnswered()
		{
			TcpTestStore.Get();
			int port = TcpServerTests.FreePort();
			LDAPServer server = new LDAPServer(new ServerSettings());
			server.AddEndPoint(new IPEndPoint(IPAddress.Loopback, port));
			server.Start();
			try
			{
				using (TcpClient client = new TcpClient("127.0.0.1", port))
				{
					client.NoDelay = true;
					NetworkStream stream = client.GetStream();
					byte[] bind = Tlv(0x30, Int(1), Tlv(0x60, Int(3), Str("alice@" + TcpTestStore.Domain), Str("pw1", 0x80)));
					stream.Write(bind, 0, 10);
					System.Threading.Thread.Sleep(300);
					stream.Write(bind, 10, bind.Length - 10);
					List<ClientMessage> bound = ReadUntil(stream, LdapApplication.BindResponse);
					Assert.Equal(0, ResultCode(bound[0]));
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
