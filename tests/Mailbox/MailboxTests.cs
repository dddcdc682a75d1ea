using System;
using System.Collections;
using System.IO;
using System.Text;
using EvbeDex.ZallaLio.GroupFileAccess;
using EvbeDex.ZallaLio.MailStore;
using Xunit;

namespace Tests.Mailbox
{
	public class MailboxTests : IDisposable
	{
		private readonly string root = Path.Combine(Path.GetTempPath(), "mbtest_" + Guid.NewGuid().ToString("N"));

		public void Dispose()
		{
			if (Directory.Exists(root))
				Directory.Delete(root, true);
		}

		internal static byte[] ReadBytes(MailMessage message)
		{
			MemoryStream bytes = new MemoryStream();
			message.FeedMessage(new MessageByteFeederDelegate(delegate(byte[] block) { bytes.Write(block, 0, block.Length); }));
			return bytes.ToArray();
		}

		[Fact]
		public void StoresListsReadsFlagsCopiesExpungesAndReopens()
		{
			string first = "From: a@example.com\r\nTo: user@example.com\r\nSubject: first\r\n\r\nHello\r\n";
			string second = "From: b@example.com\r\nTo: user@example.com\r\nSubject: second\r\n\r\nWorld\r\nbye\r\n";

			MailboxManager manager = new MailboxManager("user@example.com", root);
			Assert.True(manager.AddMessage(ref first, "Inbox", false));
			Assert.True(manager.AddMessage(ref second, "Inbox", false));

			EvbeDex.ZallaLio.MailStore.Mailbox inbox = manager.Inbox;
			Assert.Equal(2, inbox.MessageArr.Count);
			uint uid1 = inbox.MessageArr[0].Uid, uid2 = inbox.MessageArr[1].Uid;
			Assert.True(uid2 > uid1);
			Assert.Equal(second.Length, inbox.GetMessage(2).Size);
			Assert.Equal(Encoding.Default.GetBytes(second), ReadBytes(inbox.GetMessage(uint.MaxValue, uid2)));
			Assert.Equal("first", inbox.GetMessage(1).Header["subject"]);

			// flag, copy into a new folder, expunge the deleted one
			inbox.GetMessage(2).Flags.isSeen = true;
			inbox.GetMessage(1).Flags.isDeleted = true;
			Assert.True(manager.CreateMailbox("Archive"));
			manager.GetMailbox("archive").AddMessageCopy(inbox.GetMessage(1));
			ArrayList expunged = new ArrayList();
			inbox.Expunge(expunged);
			Assert.Equal(new object[] { 1 }, expunged.ToArray());
			manager.Save();

			MailboxManager reopened = new MailboxManager("user@example.com", root);
			EvbeDex.ZallaLio.MailStore.Mailbox inbox2 = reopened.GetMailbox("INBOX");
			Assert.NotEqual(0u, inbox2.UidValidityValue);
			Assert.Equal(inbox.UidValidityValue, inbox2.UidValidityValue);
			Assert.Equal(1, inbox2.MessageArr.Count);
			Assert.Equal(uid2, inbox2.MessageArr[0].Uid);
			Assert.True(inbox2.MessageArr[0].Flags.isSeen);
			Assert.Equal(Encoding.Default.GetBytes(second), ReadBytes(inbox2.MessageArr[0]));

			MailMessage copy = reopened.GetMailbox("Archive").GetMessage(1);
			Assert.True(copy.Flags.isDeleted);
			Assert.Equal(Encoding.Default.GetBytes(first), ReadBytes(copy));
		}

		[Fact]
		public void RenamesAndDeletesFoldersButNotTheInbox()
		{
			MailboxManager manager = new MailboxManager("user@example.com", root);
			string error = "";
			Assert.True(manager.CreateMailbox("Work/Old"));
			Assert.False(manager.CreateMailbox("work/old"));
			Assert.True(manager.RenameMailbox("Work/Old", "Projects/Done", ref error));
			Assert.Null(manager.GetMailbox("Work/Old"));
			Assert.NotNull(manager.GetMailbox("projects/done"));
			Assert.False(manager.DeleteMailbox("Inbox", ref error));
			Assert.True(manager.DeleteMailbox("Projects/Done", ref error));
			Assert.Null(new MailboxManager("user@example.com", root).GetMailbox("Projects/Done"));
		}

		[Fact]
		public void ExclusiveAccessIsRefusedWhileAnotherHolderChecksIn()
		{
			MailboxManager manager = new MailboxManager("user@example.com", root);
			Assert.Equal(MailboxAccessReplyType.OK, manager.RequestAccess("imap1", false));
			manager.sessionPingEvent += delegate { manager.SessionCheckIn("imap1"); };
			Assert.Equal(MailboxAccessReplyType.Locked, manager.RequestAccess("pop1", true));
			manager.ReleaseAccess("imap1");
			Assert.Equal(MailboxAccessReplyType.OK, manager.RequestAccess("pop1", true));
		}
			[Fact]
		public void SearchCombinesKeysAndSets()
		{
			MailboxManager manager = new MailboxManager("user@example.com", root);
			string[] texts = { "Subject: lunch\r\n\r\nat noon\r\n", "Subject: Report\r\n\r\nnumbers\r\n", "Subject: report 2\r\n\r\nmore NUMBERS\r\n" };
			for (int i = 0; i < texts.Length; i++)
				manager.AddMessage(ref texts[i], "Inbox", false);
			EvbeDex.ZallaLio.MailStore.Mailbox inbox = manager.Inbox;
			inbox.GetMessage(2).Flags.isSeen = true;

			ArrayList found = null;
			string error = "";
			Assert.True(new MailboxAnalyzer().DoSearch(inbox, new string[] { "2:*", "UNSEEN", "BODY", "numbers" }, -1, -1, ref found, ref error));
			Assert.Equal(new int[] { 3 }, Positions(found));
			Assert.True(new MailboxAnalyzer().DoSearch(inbox, new string[] { "NOT", "SEEN", "SUBJECT", "\"lunch\"" }, -1, -1, ref found, ref error));
			Assert.Equal(new int[] { 1 }, Positions(found));
			Assert.False(new MailboxAnalyzer().DoSearch(inbox, new string[] { "LARGER", "x" }, -1, -1, ref found, ref error));
		}

		[Fact]
		public void SearchByASetAloneGivesEveryMessageInIt()
		{
			MailboxManager manager = new MailboxManager("user@example.com", root);
			string[] texts = { "Subject: one\r\n\r\na\r\n", "Subject: two\r\n\r\nb\r\n", "Subject: three\r\n\r\nc\r\n" };
			for (int i = 0; i < texts.Length; i++)
				manager.AddMessage(ref texts[i], "Inbox", false);
			EvbeDex.ZallaLio.MailStore.Mailbox inbox = manager.Inbox;

			ArrayList found = null;
			string error = "";
			Assert.True(new MailboxAnalyzer().DoSearch(inbox, new string[] { "2:*" }, -1, -1, ref found, ref error));
			Assert.Equal(new int[] { 2, 3 }, Positions(found));
			Assert.True(new MailboxAnalyzer().DoSearch(inbox, new string[] { "UID", inbox.GetMessage(1).Uid + ":" + inbox.GetMessage(2).Uid }, -1, -1, ref found, ref error));
			Assert.Equal(new int[] { 1, 2 }, Positions(found));
		}

		[Fact]
		public void FlagsSurviveReopeningAFolderOfSeveralHundredMessages()
		{
			// the index is read back past the 200th record, where a check peeks at the next byte
			MailboxManager manager = new MailboxManager("user@example.com", root);
			for (int i = 0; i < 260; i++)
			{
				string text = "Subject: " + i + "\r\n\r\n" + new string('x', i) + "\r\n";
				manager.AddMessage(ref text, "Inbox", false);
				manager.Inbox.GetMessage(i + 1).Flags.FullValue = (uint)(i * 7919) & 0x1FF;
			}
			manager.Save();

			EvbeDex.ZallaLio.MailStore.Mailbox reopened = new MailboxManager("user@example.com", root).Inbox;
			Assert.Equal(260, reopened.MessageArr.Count);
			for (int i = 0; i < 260; i++)
				Assert.Equal((uint)(i * 7919) & 0x1FF, reopened.GetMessage(i + 1).Flags.FullValue);
		}

		private static int[] Positions(ArrayList found)
		{
			int[] positions = new int[found.Count];
			for (int i = 0; i < found.Count; i++)
				positions[i] = ((MessageID)found[i]).Position;
			return positions;
		}
	}
}
