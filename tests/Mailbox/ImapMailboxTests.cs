using EvbeDex.ZallaLio.MailStore;
using Tests.Tcp;
using Xunit;

namespace Tests.Mailbox
{
	public class ImapMailboxTests
	{
		[Fact]
		public void ImapFetchesStoresCopiesAndExpungesAUsersMessage()
		{
			Mailman mailman = TcpTestStore.Get();
			string text = "From: a@remote.test\r\nTo: alice@" + TcpTestStore.Domain + "\r\nSubject: imap\r\n\r\nhello\r\n";
			MailboxManager manager;
			Assert.True(mailman.GetMailboxManager("alice@" + TcpTestStore.Domain, out manager));
			Assert.True(manager.AddMessage(ref text, "Inbox", false));
			int count = manager.Inbox.MessageArr.Count;
			uint uid = manager.Inbox.GetMessage(count).Uid;

			ImapServerTests.Talk(client =>
			{
				Assert.Equal("a1 OK LOGIN completed", client.Send("a1 LOGIN alice@" + TcpTestStore.Domain + " pw1"));
				Assert.Contains("* " + count + " EXISTS", client.Send("a2 SELECT INBOX") + "\n" + client.ReadUntil("a2 "));
				client.Write("a3 UID FETCH " + uid + " (FLAGS BODY.PEEK[HEADER.FIELDS (SUBJECT)] BODYSTRUCTURE)\r\n");
				Assert.Equal("* " + count + " FETCH (FLAGS (\\Recent) BODY[HEADER.FIELDS (SUBJECT)] {17}\nSubject: imap\n\n" +
					" BODYSTRUCTURE (\"TEXT\" \"PLAIN\" NIL NIL NIL \"7BIT\" 7 1 NIL NIL NIL) UID " + uid + ")\na3 OK UID completed\n", client.ReadUntil("a3 "));
				client.Write("a4 UID FETCH " + uid + " (BODY[])\r\n");
				Assert.Contains("BODY[] {" + text.Length + "}\n" + text.Replace("\r\n", "\n"), client.ReadUntil("a4 "));
				client.Send("a5 CREATE Archive" + count);
				Assert.Equal("a6 OK COPY completed", client.Send("a6 COPY " + count + " Archive" + count));
				Assert.StartsWith("* " + count + " FETCH (FLAGS (\\DELETED \\SEEN))", client.Send("a7 STORE " + count + " +FLAGS (\\Deleted)"));
				client.ReadUntil("a7 ");
				Assert.Equal("* " + count + " EXPUNGE", client.Send("a8 EXPUNGE"));
				client.ReadUntil("a8 ");
				client.Send("a9 LOGOUT");
			});
			Assert.Null(manager.Inbox.GetMessage(uint.MaxValue, uid));
			Assert.Equal(text.Length, manager.GetMailbox("Archive" + count).GetMessage(1).Size);
		}
	}
}
