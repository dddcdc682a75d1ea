using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// How and when a mailing list sends its digest, kept in its list.xml.
	/// </summary>
	public class ListDigestSettings
	{
		public bool useHeader;
		public bool useSeparator;
		public bool useTrailer;
		public bool stripNonTextAttachments = true;
		public DateTime lastSendDate = DateTime.Now;
		public DateTime nextSendDate = DateTime.MaxValue;
		public DigestSendType sendType = DigestSendType.Both;
		public DigestSendTriggerType sendTriggerType = DigestSendTriggerType.Weekly;
		public int sendTriggerSize;
		public string subject = "";
		public string mailbox = "";
	}
}
