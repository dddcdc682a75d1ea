using System;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// A message waiting in the spool, as the spool page lists it.
	/// </summary>
	[Serializable]
	public class SpoolMessageData
	{
		public string fileName = "";
		public string spoolName = "";
		public string from = "";
		public SpoolMessageStatus status;
		public bool isThrottled;
		public bool isProcessing;
		public int deliveryAttempts;
		public DateTime nextDeliveryAttempt;
		public DateTime creationDate;
		public int size;
		public int priority;
		public int completed;
		public int pending;

		/// <summary>
		/// The recipients delivered and those still pending.
		/// </summary>
		public int TotalRecipients
		{
			get { return completed + pending; }
		}
	}
}
