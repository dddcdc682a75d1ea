using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// One SSL binding: an IP, the ports (0 for none) and the certificate to use.
	/// </summary>
	[Serializable]
	public class SSLSetting
	{
		public string guid = "";
		public string IP = "";
		public int SMTP;
		public int POP;
		public int IMAP;
		public string Type = "";
		public string Certificate = "";

		public SSLSetting() { }

		public SSLSetting(string guid, string IP, int SMTP, int POP, int IMAP, string Type, string Certificate)
		{
			this.guid = guid;
			this.IP = IP;
			this.SMTP = SMTP;
			this.POP = POP;
			this.IMAP = IMAP;
			this.Type = Type;
			this.Certificate = Certificate;
		}
	}
}
