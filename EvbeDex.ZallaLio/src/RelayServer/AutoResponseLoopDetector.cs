using System;
using System.Collections.Generic;

namespace EvbeDex.ZallaLio.RelayServer
{
	/// <summary>
	/// Limits automatic replies so two auto-responders cannot loop: a recipient answers the same
	/// sender at most once a day.
	/// </summary>
	public class AutoResponseLoopDetector
	{
		private static readonly TimeSpan period = TimeSpan.FromDays(1);
		private Dictionary<string, DateTime> lastResponse = new Dictionary<string, DateTime>();

		public bool AllowResponse(string senderAddress, string recipientAddress)
		{
			string key = (senderAddress + "|" + recipientAddress).ToLowerInvariant();
			DateTime now = DateTime.Now;
			lock (lastResponse)
			{
				DateTime last;
				if (lastResponse.TryGetValue(key, out last) && now - last < period)
					return false;
				lastResponse[key] = now;
				return true;
			}
		}
	}
}
