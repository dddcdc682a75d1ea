namespace EvbeDex.ZallaLio.RelayServer
{
	using System;
	using System.Threading;
	using EvbeDex.ZallaLio.MailStore;

	/// <summary>
	/// Represents a work item that a thread can process
	/// </summary>
	public class MessageQueueWorkItem
	{
		/// <summary>
		/// Gets the priority of the message in the queue
		/// </summary>
		public int Priority { get { return this.spoolMessage.Priority; } }

		/// <summary>
		/// Gets if the work item is pending for processing
		/// </summary>
		public bool IsPending
		{
			get { return this.processState == MessageQueueProcessState.Pending; }
		}

		/// <summary>
		/// Gets if the work item is currently being processed.
		/// </summary>
		public bool IsProcessing
		{
			get { return this.processState == MessageQueueProcessState.Processing; }
		}

		/// <summary>
		/// Gets and sets the processing state enum for the work item.
		/// </summary>
		public MessageQueueProcessState ProcessingState
		{
			get { return processState; }
			set { processState = value; }
		}

		/// <summary>
		/// Gets the unique hash key for the message referenced by the work item
		/// </summary>
		public string HashKey
		{
			get
			{
				// The key is computed once on first use and cached; an empty string means not yet
				// computed.
				if (_hashKey.Length == 0)
					_hashKey = spoolMessage.GetHashKey();
				return _hashKey;
			}
		}
		private string _hashKey = "";
		private MessageQueueProcessState processState;

		public SpoolMessage spoolMessage;
		public Thread runThread;


		/// <summary>
		/// Initializes a new instance of the MessageQueueWorkItem class
		/// </summary>
		/// <param name="spoolMessage">spool message to reference</param>
		public MessageQueueWorkItem(SpoolMessage spoolMessage)
		{
			this.spoolMessage = spoolMessage;
		}

		public static string GetHashKey(SpoolMessage spoolMessage)
		{
			return spoolMessage.GetHashKey();
		}
	}

	/// <summary>
	/// Input statistics data
	/// </summary>
	public class DeliveryStatData
	{
		/// <summary>
		/// Number of deliveries
		/// </summary>
		public ulong deliveryCount;

		/// <summary>
		/// Number of scanned messages that were viruses
		/// </summary>
		public ulong virusCount;
	}

	/// <summary>
	/// Statister tracking class
	/// </summary>
	public class DeliveryStatistics
	{
		private int currentIndex = 0;
		/// <summary>
		/// One slot per second: 4 h × 3600 s = 14400 entries, used as a ring buffer.
		/// </summary>
		private DeliveryStatData[] deliveryStats = new DeliveryStatData[14400]; // 4 hours of seconds

		/// <summary>
		/// Creates a new instance of the DeliveryStatistics class
		/// </summary>
		public DeliveryStatistics()
		{
			// Every slot is filled up front so Get never returns nulls before the buffer has
			// wrapped.
			for (int i = 0; i < deliveryStats.Length; i++)
				deliveryStats[i] = new DeliveryStatData();
		}

		/// <summary>
		/// Adds statistics data to the collection
		/// </summary>
		/// <param name="data">Data to be added</param>
		public void AddStat(DeliveryStatData data)
		{
			// Index is advanced before writing, so slot 0 is first written only after wrapping;
			// currentIndex always points at the newest entry.
			if (++currentIndex >= deliveryStats.Length)
				currentIndex = 0;

			deliveryStats[currentIndex] = data;
		}

		/// <summary>
		/// Gets an array of data
		/// </summary>
		/// <param name="count">Count of items to get, should be determined by the hours need times seconds</param>
		/// <returns>Array of data</returns>
		public DeliveryStatData[] Get(int count)
		{
			// Larger requests are capped at the buffer size; a negative count makes the array
			// constructor throw.
			if (count > deliveryStats.Length)
				count = deliveryStats.Length;

			DeliveryStatData[] data = new DeliveryStatData[count];
			int dsIndex = currentIndex;

			// Need to go from most recent to oldest
			for (int i = data.Length - 1; i >= 0; i--)
			{
				data[i] = deliveryStats[dsIndex];
				if (--dsIndex < 0)
					dsIndex = deliveryStats.Length - 1;
			}

			return data;
		}
	}
}
