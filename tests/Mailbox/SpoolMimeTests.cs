using System;
using System.IO;
using System.Text;
using EvbeDex.ZallaLio;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.Mime;
using Xunit;

namespace Tests.Mailbox
{
	public class SpoolMimeTests : IDisposable
	{
		private readonly string root = Path.Combine(Path.GetTempPath(), "spoolmime_" + Guid.NewGuid().ToString("N"));

		public SpoolMimeTests()
		{
			Directory.CreateDirectory(root);
		}

		public void Dispose()
		{
			Directory.Delete(root, true);
		}

		[Fact]
		public void SpoolMessageIsReadClonedAndDeliveredWithANewHeader()
		{
			string body = "--XYZ\r\nContent-Type: text/plain; charset=utf-8\r\nContent-Transfer-Encoding: quoted-printable\r\n\r\nCaf=C3=A9 opens at nine\r\n--XYZ--\r\n";
			string header = "Return-Path: <ann@example.com>\r\nReceived: from mx.example.com [10.1.2.3] by here with SMTP;\r\n   Mon, 1 Jan 2024 00:00:00 +0000\r\n" +
				"Received: from inner [192.0.2.9] by mx with SMTP;\r\n   Mon, 1 Jan 2024 00:00:00 +0000\r\nSubject: hours\r\nContent-Type: multipart/mixed; boundary=XYZ\r\n\r\n";
			string path = Path.Combine(root, "1.eml");
			File.WriteAllText(path, header + body, Encoding.ASCII);

			MimeReader reader = new MimeReader(path);
			Assert.Equal(header.Length + body.Length, reader.Size);
			Assert.Equal("hours", reader.Header["Subject"]);
			Assert.Equal("", reader.Header["x-missing"]);
			Assert.Equal("ann@example.com", reader.Header.ReturnPath);
			Assert.Equal("10.1.2.3", reader.Header.SendersIP);
			Assert.Equal("192.0.2.9", reader.Header.GetSendersIP(new string[] { "10.1.2.3" }));
			Assert.Equal(1, reader.MainPart.Parts.Count);
			Assert.Equal("quoted-printable", reader.MainPart.Parts[0].Header["content-transfer-encoding"].PrimaryValue);
			Assert.True(reader.Contains("CAFÉ"));
			Assert.True(reader.ContainsText(new string[] { "nothing", "opens*nine" }, true));
			Assert.False(reader.ContainsText(new string[] { "closes" }, false));

			MessageCloner cloner = new MessageCloner(path);
			cloner.header["Subject"] = "[list] hours";
			string copy = Path.Combine(root, "2.eml");
			cloner.Write(copy);
			Assert.Equal(header.Replace("Subject: hours", "Subject: [list] hours") + body, File.ReadAllText(copy, Encoding.ASCII));

			// delivery stores the message with the recipient's own header in front of the body
			MailboxManager manager = new MailboxManager("user@example.com", Path.Combine(root, "user"));
			RFC2822Header custom = new RFC2822Header(reader.Header.ToString());
			custom["X-Spam"] = "no";
			string customText = custom.ToString();
			Assert.True(manager.AddMessage(path, "Filed", reader.Size, true, ref customText));
			string stored = "";
			manager.GetMailbox("filed").GetMessage(1).GetText(ref stored);
			Assert.Equal(custom.ToString() + body, stored);
		}
	}
}
