using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// The flags of a stored message. FullValue packs them into the 4-byte value the mailbox
	/// index keeps for each message.
	/// </summary>
	[Serializable]
	public class MessageFlags
	{
		public bool isSeen;
		public bool isReceiptChecked;
		public bool isAnswered;
		public bool isFlagged;
		public bool isDeleted;
		public bool isDraft;
		public bool isRecent;
		public bool isReplied;
		public bool isForwarded;

		public MessageFlags()
		{
		}

		public MessageFlags(bool isSeen, bool isReceiptChecked, bool isAnswered, bool isFlagged, bool isDeleted, bool isDraft, bool isRecent)
		{
			this.isSeen = isSeen;
			this.isReceiptChecked = isReceiptChecked;
			this.isAnswered = isAnswered;
			this.isFlagged = isFlagged;
			this.isDeleted = isDeleted;
			this.isDraft = isDraft;
			this.isRecent = isRecent;
		}

		/// <summary>
		/// One bit a flag, in the order of the fields: seen 1, receipt checked 2, answered 4,
		/// flagged 8, deleted 16, draft 32, recent 64, replied 128, forwarded 256.
		/// </summary>
		public uint FullValue
		{
			get
			{
				bool[] bits = Bits;
				uint value = 0;
				for (int i = 0; i < bits.Length; i++)
				{
					if (bits[i])
						value |= 1u << i;
				}
				return value;
			}
			set
			{
				isSeen = (value & 1) != 0;
				isReceiptChecked = (value & 2) != 0;
				isAnswered = (value & 4) != 0;
				isFlagged = (value & 8) != 0;
				isDeleted = (value & 16) != 0;
				isDraft = (value & 32) != 0;
				isRecent = (value & 64) != 0;
				isReplied = (value & 128) != 0;
				isForwarded = (value & 256) != 0;
			}
		}

		private bool[] Bits
		{
			get { return new bool[] { isSeen, isReceiptChecked, isAnswered, isFlagged, isDeleted, isDraft, isRecent, isReplied, isForwarded }; }
		}
	}
}
