/*
 * Serializable request saying how each of eight message flags should change, with one
 * MessageFlagUpdateType per flag behind plain get/set properties. Callers set only the flags they
 * mean to touch. IsReplied and IsForwarded have no matching flag in MessageData.
 */
namespace EvbeDex.ZallaLio.Remoting {
    using System;
    
    [Serializable]
    public class MessageFlagsUpdateData {
        /// <summary>
        /// No field is initialised, so each flag starts at default(MessageFlagUpdateType), the
        /// enum's 0 value.
        /// </summary>
        private MessageFlagUpdateType isSeen;
        private MessageFlagUpdateType isReceiptChecked;
        private MessageFlagUpdateType isAnswered;
        private MessageFlagUpdateType isFlagged;
        private MessageFlagUpdateType isDeleted;
        private MessageFlagUpdateType isDraft;
        private MessageFlagUpdateType isReplied;
        private MessageFlagUpdateType isForwarded;

        public MessageFlagUpdateType IsSeen {
            get { return isSeen; }
            set { isSeen = value; }
        }

        public MessageFlagUpdateType IsReceiptChecked {
            get { return isReceiptChecked; }
            set { isReceiptChecked = value; }
        }

        public MessageFlagUpdateType IsAnswered {
            get { return isAnswered; }
            set { isAnswered = value; }
        }

        public MessageFlagUpdateType IsFlagged {
            get { return isFlagged; }
            set { isFlagged = value; }
        }

        public MessageFlagUpdateType IsDeleted {
            get { return isDeleted; }
            set { isDeleted = value; }
        }

        public MessageFlagUpdateType IsDraft {
            get { return isDraft; }
            set { isDraft = value; }
        }

        public MessageFlagUpdateType IsReplied {
            get { return isReplied; }
            set { isReplied = value; }
        }

        public MessageFlagUpdateType IsForwarded {
            get { return isForwarded; }
            set { isForwarded = value; }
        }
    }
}
