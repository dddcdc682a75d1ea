using System;
using System.IO;
using System.Net;
using EvbeDex.ZallaLio.MailStore;
using TcpServerLib.Pooled;
using Xunit;

namespace Tests.Tcp
{
	public class SmtpServerTests
	{
		[Fact]
		public void SmtpTakesAMessageForALocalUserAndRefusesUnknownUsersAndRelay()
		{
			Mailman mailman = TcpTestStore.Get();
			string subject = "smtp " + Guid.NewGuid().ToString("N");
			int port = TcpServerTests.FreePort();
			PooledSMTPServer server = new PooledSMTPServer(PopServerTests.Settings("smtp"));
			server.AddEndPoint(new IPEndPoint(IPAddress.Loopback, port));
			server.Start();
			try
			{
				using (LineClient client = new LineClient(port))
				{
					Assert.StartsWith("220 ", client.ReadLine());
					Assert.StartsWith("250", client.Send("EHLO client.remote.test") + client.ReadUntil("250 "));
					Assert.StartsWith("250", client.Send("MAIL FROM:<sender@remote.test>"));
					Assert.StartsWith("5", client.Send("RCPT TO:<nobody@" + TcpTestStore.Domain + ">"));
					Assert.StartsWith("5", client.Send("RCPT TO:<someone@elsewhere.test>"));
					Assert.StartsWith("250", client.Send("RCPT TO:<dave@" + TcpTestStore.Domain + ">"));
					Assert.StartsWith("354", client.Send("DATA"));
					client.Write("From: sender@remote.test\r\nTo: dave@" + TcpTestStore.Domain + "\r\nSubject: " + subject + "\r\n\r\nhello\r\n.\r\n");
					Assert.StartsWith("250", client.ReadLine());
					Assert.StartsWith("221", client.Send("QUIT"));
				}
			}
			finally
			{
				server.Stop();
				server.KillSessions();
			}
			bool spooled = false;
			foreach (string file in Directory.GetFiles(mailman.settings.spoolPath, "*.eml", SearchOption.AllDirectories))
				spooled |= File.ReadAllText(file).Contains("Subject: " + subject);
			// Once the delivery test has started delivery, the message may have left the spool already.
			Assert.True(spooled || Tests.Relay.DeliveryTests.InboxHas(mailman, "dave@" + TcpTestStore.Domain, subject));
		}
	}
}
