using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// A rule blocking an address for tempBlockPeriod minutes once it has made more than
	/// tempBlockConnectionThreshold attempts within tempBlockWatchPeriod minutes.
	/// </summary>
	[Serializable]
	public class TemporaryIPBlocking
	{
		public string guid = Guid.NewGuid().ToString().ToLowerInvariant();
		public int tempBlockConnectionThreshold;
		public int tempBlockPeriod;
		public int tempBlockWatchPeriod;
		public string notifyEmail = "";
		public string description = "";
		public IntrusionDetectionType type;
		public ServerType service;
	}
}
