using EvbeDex.Common.Text;
using Xunit;

namespace Tests.Common
{
	public class TextTests
	{
		[Fact]
		public void AddressListsHeadersBodiesAndWildcardsAsDeliveryAndWebmailUseThem()
		{
			EmailAddress[] list = EmailParser.GetEmailAddressesFromString("\"Smith, Anna\" <anna@example.com>; bob@example.org, =?utf-8?Q?J=C3=B6rg?= <jorg@example.net>, nobody");
			Assert.Equal(3, list.Length);
			Assert.Equal("Smith, Anna", list[0].Name);
			Assert.Equal("bob@example.org", list[1].FriendlyIfPossible);
			Assert.Equal("Jörg", list[2].Name);
			Assert.Equal("", EmailParser.GetEmailAddressNoEx("no address here"));

			// A subject with non-ASCII text becomes encoded words and decodes back (the list and filter code read it so).
			EncodedResult subject = Encoder.EncodeHeaderString("Grüße aus Köln, schöne Woche allerseits und bis bald im Büro", 28591, "Subject: ");
			Assert.DoesNotContain("ü", subject.text);
			foreach (string line in subject.text.Split('\n'))
				Assert.True(line.Length < 76);
			Assert.Equal("Grüße aus Köln, schöne Woche allerseits und bis bald im Büro", CommonTextConverter.FindAndDecodeWords(subject.text.Replace("\r\n", "")));
			Assert.Equal("plain", Encoder.EncodeHeaderString("plain", 28591, "Subject: ").text);

			EncodedResult body = Encoder.EncodeBodyString("Grüße\r\nline two", 28591);
			Assert.Equal(EncodedResult.TransferEncodings.QuotedPrintable, body.transferEncoding);
			Assert.Equal("Gr=FC=DFe\r\nline two", body.text);
			Assert.Equal("iso-8859-1", body.encoding.BodyName);

			string spamLine = "x-spam-status: yes, score=9";
			Assert.True(new WildCard("x-spam-status: yes*").Match(ref spamLine));
			Assert.False(new WildCard("*status: no*").Match(ref spamLine));
		}
	}
}
