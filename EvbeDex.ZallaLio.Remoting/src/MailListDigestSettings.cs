/*
 * Serializable set of digest options for one mailing list: formatting toggles, when to send, and
 * the digest's subject and mailbox.
 */
namespace EvbeDex.ZallaLio.Remoting {
    using System;

    [Serializable]
    public class MailListDigestSettings {
        public bool useHeader;
        public bool useSeparator;
        public bool useTrailer;
        public bool stripNonTextAttachments = true;

        /// <summary>
        /// lastSendDate takes the time of creation, and nextSendDate starts at DateTime.MaxValue
        /// until it is set.
        /// </summary>
        public DateTime lastSendDate = DateTime.Now;
        public DateTime nextSendDate = DateTime.MaxValue;
        public MailListDigestSendType sendType;
        public MailListDigestSendTriggerType sendTriggerType = MailListDigestSendTriggerType.Weekly;
        public int sendTriggerSize;
        public long digestSize;
        public string subject = "";
        public string mailbox = "";
    }
}
