/*
 * Carries a message's state flags (seen, receipt checked, answered, flagged, deleted, draft,
 * replied and forwarded), each a plain get/set property over a private field.
 */
using System;
using EvbeDex.Common;

namespace EvbeDex.ZallaLio.Remoting
{
	[Serializable()]
	public class MessageFlags
	{
		/// <summary>
		/// Every flag starts false, so a new instance describes an unseen, unflagged message with
		/// no replies or forwards.
		/// </summary>
		private bool isSeen = false;
		private bool isReceiptChecked = false;
		private bool isAnswered = false;
		private bool isFlagged = false;
		private bool isDeleted = false;
		private bool isDraft = false;
		private bool isReplied = false;
		private bool isForwarded = false;

		public bool IsSeen
		{
			get { return isSeen; }
			set { isSeen = value; }
		}

		public bool IsReceiptChecked
		{
			get { return isReceiptChecked; }
			set { isReceiptChecked = value; }
		}

		public bool IsAnswered
		{
			get { return isAnswered; }
			set { isAnswered = value; }
		}

		public bool IsFlagged
		{
			get { return isFlagged; }
			set { isFlagged = value; }
		}

		public bool IsDeleted
		{
			get { return isDeleted; }
			set { isDeleted = value; }
		}

		public bool IsDraft
		{
			get { return isDraft; }
			set { isDraft = value; }
		}

		public bool IsReplied
		{
			get { return isReplied; }
			set { isReplied = value; }
		}

		public bool IsForwarded
		{
			get { return isForwarded; }
			set { isForwarded = value; }
		}
	}
}
