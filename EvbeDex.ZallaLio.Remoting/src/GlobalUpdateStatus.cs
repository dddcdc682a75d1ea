using System;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// Represents the progress of a global update
	/// </summary>
	[Serializable]
	public class GlobalUpdateStatus
	{
		/// <summary>
		/// Provides quick status of the update
		/// </summary>
		public bool isRunning;
		
		/// <summary>
		/// The number of items that need to be updated
		/// </summary>
		public int totalUpdateCount;
		
		/// <summary>
		/// The number of items already updated
		/// </summary>
		public int finishedCount;
		
		/// <summary>
		/// Constructor
		/// </summary>
		public GlobalUpdateStatus()
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="isRunning">Provides quick status of the update</param>
		/// <param name="totalUpdateCount">The number of items that need to be updated</param>
		/// <param name="finishedCount">The number of items already updated</param>
		public GlobalUpdateStatus(bool isRunning, int totalUpdateCount, int finishedCount)
		{
			// Counts are stored as given; nothing checks that finishedCount stays within
			// totalUpdateCount.
			this.isRunning = isRunning;
			this.totalUpdateCount = totalUpdateCount;
			this.finishedCount = finishedCount;
		}
	}
}
