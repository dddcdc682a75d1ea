using System;
using System.IO;
using System.Net;
using EvbeDex.ZallaLio.MailStore;
using TcpServerLib.Pooled;
using Xunit;

namespace Tests.Tcp
{
	public class PopServerTests
	{
		internal static PooledTcpServerSettings Settings(string name)
		{
			PooledTcpServerSettings settings = new PooledTcpServerSettings();
			settings.name = name;
			settings.processingThreads = 2;
			settings.logFilePath = Path.Combine(Path.GetTempPath(), name + "Log.log");
			settings.msgIDLog = Path.Combine(Path.GetTempPath(), "messageid.log");
			return settings;
		}

		[Fact]
		public void PopLogsInListsRetrievesAndDeletes()
		{
			Mailman mailman = TcpTestStore.Get();
			string subject = "pop " + Guid.NewGuid().ToString("N");
			string text = "From: a@remote.test\r\nTo: bob@" + TcpTestStore.Domain + "\r\nSubject: " + subject + "\r\n\r\nhello\r\n";
			MailboxManager manager;
			Assert.True(mailman.GetMailboxManager("bob@" + TcpTestStore.Domain, out manager));
			Assert.True(manager.AddMessage(ref text, "Inbox", false));

			int port = TcpServerTests.FreePort();
			PooledPOPServer server = new PooledPOPServer(Settings("pop"));
			server.AddEndPoint(new IPEndPoint(IPAddress.Loopback, port));
			server.Start();
			try
			{
				using (LineClient client = new LineClient(port))
				{
					Assert.StartsWith("+OK", client.ReadLine());
					Assert.StartsWith("+OK", client.Send("USER bob@" + TcpTestStore.Domain));
					Assert.StartsWith("-ERR", client.Send("PASS wrong"));
					client.Send("USER bob@" + TcpTestStore.Domain);
					Assert.StartsWith("+OK", client.Send("PASS pw2"));
					Assert.Equal("+OK 1 " + text.Length, client.Send("STAT"));
					Assert.StartsWith("+OK", client.Send("LIST"));
					Assert.Equal("1 " + text.Length + "\n.\n", client.ReadUntil("."));
					Assert.StartsWith("+OK", client.Send("RETR 1"));
					Assert.Contains("Subject: " + subject, client.ReadUntil("."));
					Assert.StartsWith("+OK", client.Send("DELE 1"));
					Assert.StartsWith("+OK", client.Send("QUIT"));
				}
				using (LineClient client = new LineClient(port))
				{
					client.ReadLine();
					client.Send("USER bob@" + TcpTestStore.Domain);
					client.Send("PASS pw2");
					Assert.Equal("+OK 0 0", client.Send("STAT"));
					client.Send("QUIT");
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
