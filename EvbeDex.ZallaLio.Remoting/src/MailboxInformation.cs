/*
 * Serializable holder of one mailbox's size, counted in bytes as a long.
 */
namespace EvbeDex.ZallaLio.Remoting {
    using System;

    [Serializable]
    public class MailboxInformation {
        // in bytes
        protected long _SizeInBytes;
        public long SizeInBytes {
            get { return _SizeInBytes; }
            set { _SizeInBytes = value; }
        }
    }
}
