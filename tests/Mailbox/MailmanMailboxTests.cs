using System;
using System.IO;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.MailStore.Sharing;
using Xunit;

namespace Tests.Mailbox
{
	public class MailmanMailboxTests : IDisposable
	{
		private string dataFolder = Path.Combine(Path.GetTempPath(), "mbstore-" + Guid.NewGuid().ToString("N"));

		public void Dispose()
		{
			if (Directory.Exists(dataFolder))
				Directory.Delete(dataFolder, true);
		}

		[Fact]
		public void UsersShareOneManagerAndFolderSharesGrantAccess()
		{
			DataManager.mailRootPath = dataFolder;
			Mailman mailman = new Mailman();
			mailman.AddDomain("example.com", "");
			foreach (string name in new string[] { "alice", "bob", "carol" })
				mailman.AddUser("example.com", name, "pw", name, new SecurityFlags(), false, 0, "");

			MailboxManager manager;
			Assert.Equal(MailboxAccessReplyType.OK, mailman.RequestMailbox("Alice@example.com", "delivery1", false, out manager));
			MailboxManager again;
			Assert.True(mailman.GetMailboxManager("example.com", "alice", out again));
			Assert.Same(manager, again);
			Assert.Equal(MailboxAccessReplyType.NotFound, mailman.RequestMailbox("nobody@example.com", "x", false, out again));

			EvbeDex.ZallaLio.MailStore.Mailbox inbox = manager.Inbox;
			inbox.AddShare(new Share("bob@example.com", false, SharingPermission.ReadWrite));
			inbox.SaveShareXml();
			ShareConnector connector = new ShareConnector();
			connector.OwnerUsername = "alice@example.com";
			connector.ItemOriginalName = "Inbox";

			Assert.Equal(SharingPermission.ReadWrite, mailman.GetMailboxSharePermission("bob@example.com", connector, inbox));
			Assert.True(mailman.IsAllowedAccessToSharedMailbox("bob@example.com", connector, inbox));
			Assert.False(mailman.IsAllowedAccessToSharedMailbox("carol@example.com", connector, inbox));
		}
	}
}
