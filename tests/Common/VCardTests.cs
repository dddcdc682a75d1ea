using EvbeDex.Standards.Contacts;
using Xunit;

namespace Tests.Common
{
	public class VCardTests
	{
		[Fact]
		public void VCard21WithQuotedPrintableReadsAndWritesBackAs30()
		{
			string v21 = "BEGIN:VCARD\r\nVERSION:2.1\r\nN:Smith;Anna\r\nFN:Anna Smith\r\nTEL;WORK;VOICE:+1 555 0100\r\n" +
				"ADR;HOME;ENCODING=QUOTED-PRINTABLE:;;Stra=C3=9Fe 1=\r\n;Berlin\r\nEMAIL;INTERNET:anna@example.com\r\nEND:VCARD\r\n";
			VCard card = VCard.Parse(v21);
			Assert.Equal("Anna Smith", card.FormattedName);
			Assert.Equal("+1 555 0100", card.GetValue("TEL", "WORK"));
			Assert.Equal("anna@example.com", card.GetValue("EMAIL"));
			VCard again = VCard.Parse(card.ToString());
			Assert.Contains("VERSION:3.0", card.ToString());
			Assert.Equal("Smith", again.GetValues("N")[0]);
			Assert.Equal("anna@example.com", again.GetValue("EMAIL"));
		}
	}
}
