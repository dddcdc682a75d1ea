using System;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// Contains data about an IP that has been blocked.
	/// </summary>
	[Serializable]
	public class TemporaryIPBlockingData
	{
		/// <summary>
		/// A unique ID for this rule.
		/// </summary>
		public string guid = Guid.NewGuid().ToString().ToLowerInvariant();
		/// <summary>
		/// The number of failed connections from the IP before it is blocked.
		/// </summary>
		public int tempBlockConnectionThreshold = 0;
		/// <summary>
		/// The amount of time (in seconds) that the IP will be blocked.
		/// </summary>
		public int tempBlockPeriod = 0;
		/// <summary>
		/// The period of time (in seconds) that invalid connections are monitored for IP blocking.
		/// </summary>
		public int tempBlockWatchPeriod = 0;
		/// <summary>
		/// Who needs to be notified via email if this IP is blocked.
		/// </summary>
		public string notifyEmail = string.Empty;
		/// <summary>
		/// The type of IP intrusion detection method. (E.g. IP Blocking)
		/// </summary>
		public IntrusionDetectionType type;
		/// <summary>
		/// The type of service that this rule applies to.
		/// </summary>
		public ServerType service;
		/// <summary>
		/// A description of this rule rule.
		/// </summary>
		public string description = "";
		/// <summary>
		/// Create a new TemporaryIPBlockingData
		/// </summary>
		public TemporaryIPBlockingData(){}
		
	}
}
