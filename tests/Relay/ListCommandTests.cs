using System;
using System.Net;
using System.Threading;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.RelayServer;
using TcpServerLib.Pooled;
using Tests.Tcp;
using Xunit;

namespace Tests.Relay
{
	public class ListCommandTests
	{
		/// <summary>
		/// SMTP takes a message for the domain's list command address, and delivery subscribes its
		/// sender to the list the body names.
		/// </summary>
		[Fact]
		public void SubscribeSentByMailToTheCommandAddressSubscribesTheSender()
		{
			Mailman mailman = TcpTestStore.Get();
			Domain domain;
			mailman.GetDomain(TcpTestStore.Domain, out domain);
			List list = null;
			if (!domain.GetList("club", ref list))
			{
				mailman.AddList(TcpTestStore.Domain, "club", "alice@" + TcpTestStore.Domain, "Club");
				domain.GetList("club", ref list);
			}
			mailman.UpdateListCommandAddressHash(domain.name, "stserv", domain.settings.listCommandAddress);
			domain.settings.listCommandAddress = "stserv";
			mailman.settings.relayInterval = 100;
			DeliveryManager2.Get().Start();
			string sender = "s" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@remote.test";

			int port = TcpServerTests.FreePort();
			PooledSMTPServer server = new PooledSMTPServer(PopServerTests.Settings("smtp"));
			server.AddEndPoint(new IPEndPoint(IPAddress.Loopback, port));
			server.Start();
			try
			{
				using (LineClient client = new LineClient(port))
				{
					client.ReadLine();
					client.Send("EHLO client.remote.test");
					client.ReadUntil("250 ");
					Assert.StartsWith("250", client.Send("MAIL FROM:<" + sender + ">"));
					Assert.StartsWith("250", client.Send("RCPT TO:<stserv@" + TcpTestStore.Domain + ">"));
					Assert.StartsWith("354", client.Send("DATA"));
					client.Write("From: " + sender + "\r\nTo: stserv@" + TcpTestStore.Domain + "\r\nSubject: command\r\n\r\nsubscribe club\r\n.\r\n");
					Assert.StartsWith("250", client.ReadLine());
					client.Send("QUIT");
				}
			}
			finally
			{
				server.Stop();
				server.KillSessions();
			}
			for (int i = 0; i < 60 && !list.IsSubscriber(sender); i++)
				Thread.Sleep(500);
			Assert.True(list.IsSubscriber(sender));
		}
	}
}
