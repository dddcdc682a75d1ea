using System;

namespace EvbeDex.ZallaLio.RelayServer
{
	/// <summary>
	/// A sender that sent more than repeatThreshold messages within monitorTimeSpan.
	/// </summary>
	public class SpamAlertEventArgs : EventArgs
	{
		public string offendingAddress;
		public int repeatThreshold;
		public TimeSpan monitorTimeSpan;

		public SpamAlertEventArgs(string offendingAddress, int repeatThreshold, TimeSpan monitorTimeSpan)
		{
			this.offendingAddress = offendingAddress;
			this.repeatThreshold = repeatThreshold;
			this.monitorTimeSpan = monitorTimeSpan;
		}
	}
}
