using System;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.RelayServer;

namespace TcpServerLib
{
	/// <summary>
	/// Outgoing throttling of spooled messages: the sending domain's hourly message and bandwidth
	/// (MB) limits, counted by its throttle watchers.
	/// </summary>
	public partial class ThrottleHelper
	{
		private static long throttledMessages = 0, throttledMessages_MessagesSent = 0, throttledMessages_Bandwidth = 0;
		private static long throttleViolations = 0, throttleViolations_MessagesSent = 0, throttleViolations_SmtpOutBandwidth = 0;

		/// <summary>Checks that found a spooled message throttled, in all and by the limit reached.</summary>
		public static long ThrottledMessages { get { return throttledMessages; } }
		public static long ThrottledMessages_MessagesSent { get { return throttledMessages_MessagesSent; } }
		public static long ThrottledMessages_Bandwidth { get { return throttledMessages_Bandwidth; } }

		/// <summary>Times a domain's count crossed its hourly limit, in all and by the limit crossed.</summary>
		public static long ThrottleViolations { get { return throttleViolations; } }
		public static long ThrottleViolations_MessagesSent { get { return throttleViolations_MessagesSent; } }
		public static long ThrottleViolations_SmtpOutBandwidth { get { return throttleViolations_SmtpOutBandwidth; } }

		/// <summary>
		/// True when the domain of the message's sender has reached an hourly limit; nextRetry is
		/// then when the oldest ten-minute block of its count runs out.
		/// </summary>
		public static bool CheckIsThrottled(SpoolMessage spoolMessage, out DateTime nextRetry)
		{
			nextRetry = DateTime.MinValue;
			Domain domain = SenderDomain(spoolMessage);
			if (domain == null)
				return false;

			bool byMessages = OverMessageLimit(domain);
			bool byBandwidth = OverBandwidthLimit(domain);
			if (!byMessages && !byBandwidth)
				return false;

			nextRetry = DateTime.Now.AddMinutes(10);
			System.Threading.Interlocked.Increment(ref throttledMessages);
			if (byMessages)
				System.Threading.Interlocked.Increment(ref throttledMessages_MessagesSent);
			if (byBandwidth)
				System.Threading.Interlocked.Increment(ref throttledMessages_Bandwidth);
			return true;
		}

		public static void ReportThrottleValue(SpoolMessage spoolMessage, ThrottleType type, int value)
		{
			Domain domain = SenderDomain(spoolMessage);
			if (domain == null)
				return;

			if (type == ThrottleType.Messages)
			{
				bool before = OverMessageLimit(domain);
				domain.throttleWatcher_MessagesOut.ReportValue(value);
				if (!before && OverMessageLimit(domain))
				{
					System.Threading.Interlocked.Increment(ref throttleViolations);
					System.Threading.Interlocked.Increment(ref throttleViolations_MessagesSent);
				}
			}
			else
			{
				bool before = OverBandwidthLimit(domain);
				domain.throttleWatcher_BandwidthOut.ReportValue(value);
				if (!before && OverBandwidthLimit(domain))
				{
					System.Threading.Interlocked.Increment(ref throttleViolations);
					System.Threading.Interlocked.Increment(ref throttleViolations_SmtpOutBandwidth);
				}
			}
		}

		private static bool OverMessageLimit(Domain domain)
		{
			return domain.settings.maxMessagesPerHourEnabled && domain.throttleWatcher_MessagesOut.Total >= domain.settings.maxMessagesPerHour;
		}

		private static bool OverBandwidthLimit(Domain domain)
		{
			return domain.settings.maxSmtpOutBandwidthPerHourEnabled && domain.throttleWatcher_BandwidthOut.Total >= (long)domain.settings.maxSmtpOutBandwidthPerHour * 1048576;
		}

		/// <summary>
		/// The local domain of the authenticated sender, else of the return path; null when
		/// throttling is off (not enterprise) or the sender is not local.
		/// </summary>
		private static Domain SenderDomain(SpoolMessage spoolMessage)
		{
			if (!mailman.IsEnterprise)
				return null;

			string sender = spoolMessage.HeaderFile.AuthenticatedUser;
			if (sender.Length == 0 || !mailman.IsLocalAddress(sender))
				sender = spoolMessage.HeaderFile.ReturnPath;

			Domain domain = null;
			if (!mailman.GetDomain(EvbeDex.Common.Parser.StripDomain(sender), out domain))
				return null;
			return domain;
		}
	}
}
