using System;
using System.Net;
using EvbeDex.ZallaLio.MailStore;
using TcpServerLib.Pooled;
using Xunit;

namespace Tests.Tcp
{
	public class ImapServerTests
	{
		/// <summary>Starts an IMAP server on a free port, runs the session from after its greeting, and stops the server.</summary>
		internal static void Talk(Action<LineClient> session)
		{
			int port = TcpServerTests.FreePort();
			PooledIMAPServer server = new PooledIMAPServer(PopServerTests.Settings("imap"));
			server.AddEndPoint(new IPEndPoint(IPAddress.Loopback, port));
			server.Start();
			try
			{
				using (LineClient client = new LineClient(port))
				{
					Assert.StartsWith("* OK", client.ReadLine());
					session(client);
				}
			}
			finally
			{
				server.Stop();
				server.KillSessions();
			}
		}

		[Fact]
		public void ImapLogsInSelectsFetchesAndStoresAFlag()
		{
			Mailman mailman = TcpTestStore.Get();
			string subject = "imap " + Guid.NewGuid().ToString("N");
			string text = "From: a@remote.test\r\nTo: alice@" + TcpTestStore.Domain + "\r\nSubject: " + subject + "\r\n\r\nhello\r\n";
			MailboxManager manager;
			Assert.True(mailman.GetMailboxManager("alice@" + TcpTestStore.Domain, out manager));
			Assert.True(manager.AddMessage(ref text, "Inbox", false));

			Talk(client =>
			{
				Assert.StartsWith("a1 NO", client.Send("a1 LOGIN alice@" + TcpTestStore.Domain + " wrong"));
				Assert.StartsWith("a2 OK", client.Send("a2 LOGIN alice@" + TcpTestStore.Domain + " pw1"));
				Assert.Contains("* 1 EXISTS", client.Send("a3 SELECT INBOX") + client.ReadUntil("a3 "));
				string fetched = client.Send("a4 FETCH 1 (FLAGS BODY.PEEK[HEADER.FIELDS (SUBJECT)])") + client.ReadUntil("a4 ");
				Assert.Contains("Subject: " + subject, fetched);
				Assert.Contains("a4 OK", fetched);
				string stored = client.Send("a5 STORE 1 +FLAGS (\\Flagged)") + client.ReadUntil("a5 ");
				Assert.Contains("\\FLAGGED", stored.ToUpperInvariant());
				Assert.Contains("a5 OK", stored);
				string flags = client.Send("a6 FETCH 1 (FLAGS)") + client.ReadUntil("a6 ");
				Assert.Contains("\\FLAGGED", flags.ToUpperInvariant());
				client.Send("a7 LOGOUT");
			});
		}

		/// <summary>
		/// SEARCH NOT negates the key after it, one taking an argument (NOT FROM) or an UN- flag (NOT UNSEEN), of two
		/// messages with one subject from carl and dana, carl's seen.
		/// </summary>
		[Fact]
		public void SearchNotNegatesAKeyWithAnArgumentOrAnUnFlag()
		{
			Mailman mailman = TcpTestStore.Get();
			string subject = "not " + Guid.NewGuid().ToString("N");
			MailboxManager manager;
			Assert.True(mailman.GetMailboxManager("alice@" + TcpTestStore.Domain, out manager));
			foreach (string from in new string[] { "carl", "dana" })
			{
				string text = "From: " + from + "@remote.test\r\nTo: alice@" + TcpTestStore.Domain + "\r\nSubject: " + subject + "\r\n\r\nhello\r\n";
				Assert.True(manager.AddMessage(ref text, "Inbox", false));
			}
			int count = manager.Inbox.MessageArr.Count;

			Talk(client =>
			{
				Assert.StartsWith("c1 OK", client.Send("c1 LOGIN alice@" + TcpTestStore.Domain + " pw1"));
				client.Send("c2 SELECT INBOX");
				client.ReadUntil("c2 ");
				client.Write("c3 STORE " + (count - 1) + " +FLAGS (\\Seen)\r\n");
				client.ReadUntil("c3 ");
				client.Write("c4 SEARCH SUBJECT \"" + subject + "\" NOT FROM carl\r\n");
				Assert.Equal("* SEARCH " + count + "\nc4 OK SEARCH completed\n", client.ReadUntil("c4 "));
				client.Write("c5 SEARCH SUBJECT \"" + subject + "\" NOT UNSEEN\r\n");
				Assert.Equal("* SEARCH " + (count - 1) + "\nc5 OK SEARCH completed\n", client.ReadUntil("c5 "));
				client.Send("c6 LOGOUT");
			});
		}

		[Fact]
		public void ExaminedMailboxIsReadOnlyAndRefusesAFlagChange()
		{
			Mailman mailman = TcpTestStore.Get();
			string text = "From: a@remote.test\r\nTo: alice@" + TcpTestStore.Domain + "\r\nSubject: examine\r\n\r\nhello\r\n";
			MailboxManager manager;
			Assert.True(mailman.GetMailboxManager("alice@" + TcpTestStore.Domain, out manager));
			Assert.True(manager.AddMessage(ref text, "Inbox", false));

			Talk(client =>
			{
				Assert.StartsWith("b1 OK", client.Send("b1 LOGIN alice@" + TcpTestStore.Domain + " pw1"));
				Assert.Contains("b2 OK [READ-ONLY]", client.Send("b2 EXAMINE INBOX") + client.ReadUntil("b2 "));
				Assert.StartsWith("b3 BAD", client.Send("b3 STORE 1 +FLAGS (\\Flagged)"));
				client.Send("b4 LOGOUT");
			});
		}
	}
}
