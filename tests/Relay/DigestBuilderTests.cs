using System;
using System.IO;
using EvbeDex.ZallaLio;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.RelayServer;
using Xunit;

namespace Tests.Relay
{
	public class DigestBuilderTests : IDisposable
	{
		private readonly string root = Path.Combine(Path.GetTempPath(), "digest_" + Guid.NewGuid().ToString("N"));

		public void Dispose()
		{
			if (Directory.Exists(root))
				Directory.Delete(root, true);
		}

		[Fact]
		public void DigestCarriesEveryPostBetweenTheListsHeaderAndFooter()
		{
			MailboxManager manager = new MailboxManager("list@relay.test", root);
			string first = "From: a@relay.test\r\nSubject: first post\r\n\r\nHello list\r\n";
			string second = "From: b@relay.test\r\nSubject: second post\r\nContent-Type: multipart/mixed; boundary=\"b1\"\r\n\r\n--b1\r\nContent-Type: text/plain\r\n\r\nSee attached\r\n--b1\r\nContent-Type: application/octet-stream\r\n\r\nQUJD\r\n--b1--\r\n";
			manager.AddMessage(ref first, "Digest", true);
			manager.AddMessage(ref second, "Digest", true);
			EvbeDex.ZallaLio.MailStore.Mailbox digest = manager.GetMailbox("Digest");
			RFC2822Header header = new RFC2822Header("From: <list@relay.test>\r\nTo: <list@relay.test>\r\nSubject: digest\r\n\r\n");

			DigestBuilder plain = new DigestBuilder(true, false, false);
			plain.HeaderText = "Today's posts";
			plain.FooterText = "Unsubscribe: list-unsubscribe@relay.test";
			foreach (MailMessage m in digest.MessageArr)
				plain.AddMessage(m);
			string file = Path.Combine(root, "plain.eml");
			plain.Write(file, header);
			string text = File.ReadAllText(file);
			Assert.StartsWith("From: <list@relay.test>\r\n", text);
			Assert.True(text.IndexOf("Today's posts") < text.IndexOf("Subject: first post\r\n\r\nHello list"));
			Assert.True(text.IndexOf("Hello list") < text.IndexOf("Subject: second post\r\n\r\nSee attached"));
			Assert.DoesNotContain("QUJD", text);
			Assert.EndsWith("Unsubscribe: list-unsubscribe@relay.test\r\n", text);

			DigestBuilder mime = new DigestBuilder(false, true, false);
			foreach (MailMessage m in digest.MessageArr)
				mime.AddMessage(m);
			mime.Write(file, header);
			text = File.ReadAllText(file);
			Assert.Contains("Content-Type: multipart/digest;", text);
			Assert.Contains("\r\n\r\n" + second, text);
		}
	}
}
