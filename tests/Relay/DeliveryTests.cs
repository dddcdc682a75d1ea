using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.RelayServer;
using EvbeDex.ZallaLio.RelayServer.PopRetrieval;
using Tests.Tcp;
using Xunit;

namespace Tests.Relay
{
	public class DeliveryTests
	{
		private const string Domain = "relay.test";

		/// <summary>
		/// The process's one store (shared with the server tests), with a domain of its own here:
		/// relay.test with users alice and bob.
		/// </summary>
		private static Mailman Store()
		{
			Mailman mailman = TcpTestStore.Get();
			lock (typeof(DeliveryTests))
			{
				if (!mailman.IsLocalAddress("alice@" + Domain))
				{
					mailman.AddDomain(Domain, Path.Combine(Path.Combine(DataManager.mailRootPath, "Domains"), Domain));
					mailman.AddUser(Domain, "alice", "pw1", "", new SecurityFlags(), false, 0, "");
					mailman.AddUser(Domain, "bob", "pw2", "", new SecurityFlags(), false, 0, "");
				}
			}
			// Delivery settings of the tests: a short virus-scan wait.
			mailman.settings.relayInterval = 100;
			return mailman;
		}

		/// <summary>
		/// Waits up to 30 s for the user's Inbox to hold a message whose text contains marker.
		/// </summary>
		internal static bool InboxHas(Mailman mailman, string address, string marker)
		{
			for (int i = 0; i < 60; i++)
			{
				MailboxManager manager;
				if (mailman.GetMailboxManager(address, out manager) && manager.Inbox != null)
				{
					foreach (MailMessage message in manager.Inbox.MessageArr)
					{
						string text = "";
						message.GetText(ref text);
						if (text.Contains(marker))
							return true;
					}
				}
				Thread.Sleep(500);
			}
			return false;
		}

		[Fact]
		public void SpooledMessageReachesTheLocalInboxAndAnUnknownUserBouncesToTheSender()
		{
			Mailman mailman = Store();
			DeliveryManager2.Get().Start();
			string marker = Guid.NewGuid().ToString("N");
			SpoolMessage.AddMessageToSpool(new SpoolManager().NextPath, "bob@" + Domain,
				new string[] { "alice@" + Domain, "nobody@" + Domain },
				"From: bob@" + Domain + "\r\nSubject: " + marker + "\r\n\r\nhello\r\n");

			Assert.True(InboxHas(mailman, "alice@" + Domain, marker));
			// The report for nobody@ goes back to the sender and quotes the original header.
			Assert.True(InboxHas(mailman, "bob@" + Domain, "nobody@" + Domain));
		}
			[Fact]
		public void MessageForAnotherDomainIsHandedToTheGatewayOverSmtp()
		{
			Mailman mailman = Store();
			List<string> log = new List<string>();
			StringBuilder data = new StringBuilder();
			TcpListener listener;
			int port = SmtpClientTests.StartMailHost(log, data, out listener);
			try
			{
				// The remote domain's mail host is reached through a gateway setting.
				Gateway gateway = new Gateway();
				gateway.guid = Guid.NewGuid().ToString();
				gateway.address = "127.0.0.1:" + port;
				mailman.settings.gatewayCollection.AddGateway(gateway);
				DeliveryManager2.Get().Start();
				string marker = Guid.NewGuid().ToString("N");
				SpoolMessage.AddMessageToSpool(new SpoolManager().NextPath, "alice@" + Domain,
					new string[] { "carol@remote.test" }, "From: alice@" + Domain + "\r\nSubject: " + marker + "\r\n\r\nhi\r\n");

				for (int i = 0; i < 60 && !data.ToString().Contains(marker); i++)
					Thread.Sleep(500);
				Assert.Contains(marker, data.ToString());
				Assert.Contains("RCPT TO:<carol@remote.test>", log);
			}
			finally
			{
				listener.Stop();
				mailman.settings.gatewayCollection.RemoveGateway(mailman.settings.gatewayCollection.Gateways[0].guid);
			}
		}
			[Fact]
		public void AutoReplyWithAccentsIsLabelledQuotedPrintable()
		{
			Mailman mailman = Store();
			if (!mailman.IsMailbox("dora@" + Domain))
				mailman.AddUser(Domain, "dora", "pw4", "", new SecurityFlags(), false, 0, "");
			User user = null;
			Assert.True(mailman.GetUser(Domain, "dora", ref user));
			string marker = Guid.NewGuid().ToString("N");
			user.Settings.autoResponder.subject = "Away " + marker;
			user.Settings.autoResponder.body = "Je suis en vacances, à bientôt.";
			user.Settings.useAutoResponse = true;
			DeliveryManager2.Get().Start();
			SpoolMessage.AddMessageToSpool(new SpoolManager().NextPath, "alice@" + Domain, new string[] { "dora@" + Domain },
				"From: alice@" + Domain + "\r\nTo: dora@" + Domain + "\r\nSubject: hello\r\n\r\nhi\r\n");

			// The body is quoted-printable (à is =E0), and its header has to say so.
			Assert.True(InboxHas(mailman, "alice@" + Domain, "Away " + marker));
			MailboxManager manager;
			Assert.True(mailman.GetMailboxManager("alice@" + Domain, out manager));
			string reply = "";
			foreach (MailMessage message in manager.Inbox.MessageArr)
			{
				string text = "";
				message.GetText(ref text);
				if (text.Contains("Away " + marker))
					reply = text;
			}
			Assert.Contains("Content-Transfer-Encoding: quoted-printable", reply);
		}
			[Fact]
		public void ListPostReachesEverySubscriber()
		{
			Mailman mailman = Store();
			List list;
			if (!mailman.GetList("team@" + Domain, out list))
			{
				Assert.True(mailman.AddList(Domain, "team", "alice@" + Domain, "Team"));
				Assert.True(mailman.GetList("team@" + Domain, out list));
				list.AddSubscribers(new string[] { "alice@" + Domain, "bob@" + Domain });
			}
			DeliveryManager2.Get().Start();
			string marker = Guid.NewGuid().ToString("N");
			SpoolMessage.AddMessageToSpool(new SpoolManager().NextPath, "alice@" + Domain, new string[] { "team@" + Domain },
				"From: alice@" + Domain + "\r\nTo: team@" + Domain + "\r\nSubject: " + marker + "\r\n\r\nto all\r\n");

			Assert.True(InboxHas(mailman, "alice@" + Domain, marker));
			Assert.True(InboxHas(mailman, "bob@" + Domain, marker));
		}
			[Fact]
		public void PopRetrievalFetchesTheOutsideAccountsMessagesIntoTheInbox()
		{
			Mailman mailman = Store();
			string marker = Guid.NewGuid().ToString("N");
			TcpListener listener;
			int port = Pop3ClientTests.StartPopServer(new string[] { "Subject: one " + marker + "\r\n\r\nfirst\r\n", "Subject: two " + marker + "\r\n\r\nsecond\r\n" }, new List<string>(), out listener);
			PopRetrievalManager manager = new PopRetrievalManager();
			try
			{
				User user = null;
				Assert.True(mailman.GetUser(Domain, "bob", ref user));
				PopAccount account = new PopAccount();
				account.guid = Guid.NewGuid().ToString();
				account.server = "127.0.0.1";
				account.port = port;
				account.userName = "user";
				account.password = "secret";
				user.popAccountCollection.AddPopAccount(account);
				mailman.popRetrievalUserCache.UpdateCache("bob@" + Domain, 1);
				manager.Start();

				Assert.True(InboxHas(mailman, "bob@" + Domain, "Subject: one " + marker));
				Assert.True(InboxHas(mailman, "bob@" + Domain, "Subject: two " + marker));
			}
			finally
			{
				manager.Stop();
				listener.Stop();
			}
		}
	}
}
