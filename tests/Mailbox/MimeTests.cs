using System;
using System.IO;
using System.Text;
using EvbeDex.ZallaLio.GroupFileAccess;
using EvbeDex.ZallaLio.MailStore;
using Xunit;

namespace Tests.Mailbox
{
	public class MimeTests : IDisposable
	{
		private readonly string root = Path.Combine(Path.GetTempPath(), "mimetest_" + Guid.NewGuid().ToString("N"));

		internal const string Multipart =
			"From: \"Ann Lee\" <ann@example.com>\r\n" +
			"To: user@example.com, Bob <bob@example.org>\r\n" +
			"Subject: parts\r\n" +
			"Content-Type: multipart/mixed;\r\n\tboundary=\"XYZ\"\r\n" +
			"\r\n" +
			"preamble\r\n" +
			"--XYZ\r\n" +
			"Content-Type: text/plain; charset=us-ascii\r\n" +
			"\r\n" +
			"Hello there\r\n" +
			"second line\r\n" +
			"--XYZ\r\n" +
			"Content-Type: application/octet-stream; name=\"a.bin\"\r\n" +
			"Content-Transfer-Encoding: base64\r\n" +
			"Content-Disposition: attachment; filename=\"a.bin\"\r\n" +
			"\r\n" +
			"SGk=\r\n" +
			"--XYZ--\r\n";

		public void Dispose()
		{
			if (Directory.Exists(root))
				Directory.Delete(root, true);
		}

		private static string Slice(string text, long start, long end)
		{
			return text.Substring((int)start, (int)(end - start));
		}

		[Fact]
		public void StoredMultipartMessageIsReadAsPartsAndHeaders()
		{
			string text = Multipart;
			MailboxManager manager = new MailboxManager("user@example.com", root);
			manager.AddMessage(ref text, "Inbox", false);
			MailMessage message = manager.Inbox.GetMessage(1);

			Assert.Equal("parts", message.Header["Subject"]);
			Assert.Equal(new string[] { "user@example.com", "bob@example.org" }, MailMessage.GetRecipients(message.Header["to"]));

			MimePart main = message.MainPart;
			Assert.Equal("multipart", main.Header.ContentType);
			Assert.Equal("mixed", main.Header.ContentSubtype);
			Assert.Equal(2, main.Parts.Count);

			// each part's header and body lie exactly where IMAP BODY[n] takes them from
			MimePart textPart = message.GetPart(1);
			Assert.Equal("plain", textPart.Header.ContentSubtype);
			Assert.Equal("us-ascii", textPart.Header["content-type"]["charset"]);
			Assert.Equal("Hello there\r\nsecond line", Slice(Multipart, textPart.BodyStartFilePosition - message.GroupFile.GetHeaderItem(message.Uid).startOffset, textPart.BodyEndFilePosition - message.GroupFile.GetHeaderItem(message.Uid).startOffset));
			Assert.Equal(2, textPart.BodyLineCount);

			MimePart attachment = message.GetPart(2);
			Assert.Equal("attachment", attachment.Header["content-disposition"].PrimaryValue);
			Assert.Equal("a.bin", attachment.Header["content-disposition"]["filename"]);
			Assert.Equal("", attachment.Header["content-disposition"]["size"]);
			Assert.Null(attachment.Header["content-id"]);
			Assert.Equal("SGk=\r\n", message.ExtractPart(attachment));
			Assert.Equal("Hi", attachment.Decode(message.ExtractPart(attachment)));
			Assert.True(message.Contains("SECOND LINE"));
		}
			private static string Fetch(MailMessage message, string item)
		{
			MemoryStream bytes = new MemoryStream();
			new ImapMessageWrapper(message, delegate(byte[] block) { bytes.Write(block, 0, block.Length); }).GetPart(item);
			return Encoding.Default.GetString(bytes.ToArray());
		}

		[Fact]
		public void FetchAnswersStructureSectionsAndPartials()
		{
			string text = Multipart;
			MailboxManager manager = new MailboxManager("user@example.com", root);
			manager.AddMessage(ref text, "Inbox", false);
			MailMessage message = manager.Inbox.GetMessage(1);

			Assert.Equal("BODYSTRUCTURE ((\"TEXT\" \"PLAIN\" (\"CHARSET\" \"us-ascii\") NIL NIL \"7BIT\" 24 2 NIL NIL NIL)" +
				"(\"APPLICATION\" \"OCTET-STREAM\" (\"NAME\" \"a.bin\") NIL NIL \"BASE64\" 4 NIL (\"ATTACHMENT\" (\"FILENAME\" \"a.bin\")) NIL)" +
				" \"MIXED\" (\"BOUNDARY\" \"XYZ\") NIL NIL)", Fetch(message, "BODYSTRUCTURE"));
			Assert.Equal("ENVELOPE (NIL \"parts\" (({7}\r\nAnn Lee NIL \"ann\" \"example.com\")) (({7}\r\nAnn Lee NIL \"ann\" \"example.com\")) (({7}\r\nAnn Lee NIL \"ann\" \"example.com\")) " +
				"((NIL NIL \"user\" \"example.com\")({3}\r\nBob NIL \"bob\" \"example.org\")) NIL NIL NIL NIL)", Fetch(message, "ENVELOPE"));

			Assert.Equal("BODY[HEADER.FIELDS (SUBJECT)] {18}\r\nSubject: parts\r\n\r\n", Fetch(message, "BODY.PEEK[HEADER.FIELDS (SUBJECT)]"));
			Assert.False(message.Flags.isSeen);
			Assert.Equal("BODY[2] {4}\r\nSGk=", Fetch(message, "body[2]"));
			Assert.True(message.Flags.isSeen);
			Assert.Equal("BODY[1]<6> {5}\r\nthere", Fetch(message, "BODY[1]<6.5>"));
			Assert.Equal("BODY[] {" + Multipart.Length + "}\r\n" + Multipart, Fetch(message, "BODY[]"));
			Assert.Equal("RFC822.SIZE " + Multipart.Length, Fetch(message, "RFC822.SIZE"));
		}
	}
}
