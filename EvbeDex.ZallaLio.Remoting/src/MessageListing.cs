/*
 * Serializable page of message summaries together with the total message count of the mailbox,
 * both read-only after construction.
 */
namespace EvbeDex.ZallaLio.Remoting {
    using System;

    [Serializable]
    public class MessageListing {
        private MessageInfo[] messageInfoList;
        private int mailboxMessageCount;

        public MessageInfo[] MessageInfoList {
            get { return messageInfoList; }
        }
        public int MailboxMessageCount {
            get { return mailboxMessageCount; }
        }

        /// <summary>
        /// The parameterless form gives an empty array and a count of 0; the other form stores the
        /// array reference it is given, including null.
        /// </summary>
        public MessageListing() {
            messageInfoList = new MessageInfo[0];
        }
        public MessageListing(MessageInfo[] messageInfoList, int mailboxMessageCount) {
            this.messageInfoList = messageInfoList;
            this.mailboxMessageCount = mailboxMessageCount;
        }
    }
}
