using System;
using System.Collections.Generic;

namespace EvbeDex.ZallaLio.RelayServer
{
	/// <summary>
	/// Counts the messages each sender hands to the spool; when a sender passes the threshold
	/// within the watch period (minutes) spamAlertEvent is raised once and its count starts over.
	/// </summary>
	public class SpamMonitor
	{
		private int threshold;
		private TimeSpan watchPeriod;
		private Dictionary<string, List<DateTime>> sent = new Dictionary<string, List<DateTime>>();

		public string NotifyEmailAddress = "";
		public event SpamAlertDelegate spamAlertEvent;

		public SpamMonitor(int threshold, int watchPeriodMinutes)
		{
			this.threshold = threshold;
			this.watchPeriod = TimeSpan.FromMinutes(watchPeriodMinutes);
		}

		public void Add(string senderAddress, int size, int recipientCount)
		{
			if (threshold <= 0 || senderAddress == null || senderAddress.Length == 0)
				return;

			string key = senderAddress.Trim().ToLowerInvariant();
			DateTime now = DateTime.Now;
			bool alert = false;
			lock (sent)
			{
				List<DateTime> times;
				if (!sent.TryGetValue(key, out times))
					sent[key] = times = new List<DateTime>();
				times.RemoveAll(delegate(DateTime t) { return now - t > watchPeriod; });
				times.Add(now);
				if (times.Count > threshold)
				{
					times.Clear();
					alert = true;
				}
			}
			if (alert && spamAlertEvent != null)
				spamAlertEvent(this, new SpamAlertEventArgs(senderAddress, threshold, watchPeriod));
		}
	}
}
