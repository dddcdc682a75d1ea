namespace EvbeDex.ZallaLio.RelayServer
{
	using System;
	using System.Threading;
	using EvbeDex.ZallaLio.MailStore;

	/// <summary>
	/// Message queue that runs the spam checks
	/// </summary>
	public class SpamCheckQueue : MessageQueue
	{
		/// <summary>
		/// Initializes a new instance of the SpamCheckQueue class
		/// </summary>
		/// <param name="maxThreads">Max threads allowed for queue</param>
		/// <param name="log">Log to be used for routing events</param>
		public SpamCheckQueue(int maxThreads, Log log)
			: base(maxThreads, log)
		{
			// Tracing is off by default; both AddTrace calls depend on this flag.
			this.trace = false;
		}


		/// <summary>
		/// Processes an work item by starting a spool message thread
		/// </summary>
		/// <param name="workItem">work item to run</param>
		/// <returns>true if processed, false otherwise</returns>
		public override bool ProcessWorkItem(MessageQueueWorkItem workItem)
		{
			// On false the caller keeps the item; the completion handler is never attached, so no
			// thread slot is released for it.
			bool processed = false;

			try
			{
				if (this.trace)
					AddTrace(workItem.spoolMessage, "SpamCheck Processing Thread Started");

				SpamCheckQueueWorkSession workSession = new SpamCheckQueueWorkSession(
					workItem, this.Log);
				workSession.completionEvent +=
					new SpamCheckQueueWorkSessionCompletionDelegate(
					workSession_completionEvent);

				workItem.runThread = new Thread(new ThreadStart(workSession.DoChecks));
				workItem.runThread.Start();
				processed = true;
			}
			catch (Exception ex)
			{
				string msg = string.Format(
					"[{0}] Exception: {1}", workItem.spoolMessage.ID, ex.Message);
				if (Log != null)
					Log.Add(msg, LogLevels.Severe);
			}

			return processed;
		}

		/// <summary>
		/// Handles a completed work session event
		/// </summary>
		/// <param name="workItem">work item that completed</param>
		private void workSession_completionEvent(MessageQueueWorkItem workItem)
		{
			if (this.trace)
				AddTrace(workItem.spoolMessage, "SpamCheck Processing Thread Completed");

			// Status is set before removal so that, after the spam checks, the message moves on to
			// local delivery.
			workItem.spoolMessage.DeliveryStatus = DeliveryStatus.LocalDelivery;
			RemoveMessageFromQueue(workItem.spoolMessage);
			// Must run once per finished session, otherwise the queue's thread slot for this item
			// is never freed.
			ThreadCompleted();
		}
		
	}
}
