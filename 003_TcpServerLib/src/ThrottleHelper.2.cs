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

			bool throttled = (domain.settings.maxMessagesPerHourEnabled && domain.throttleWatcher_MessagesOut.Total >= domain.settings.maxMessagesPerHour)
				|| (domain.settings.maxSmtpOutBandwidthPerHourEnabled && domain.throttleWatcher_BandwidthOut.Total >= (long)domain.settings.maxSmtpOutBandwidthPerHour * 1048576);
			if (throttled)
				nextRetry = DateTime.Now.AddMinutes(10);
			return throttled;
		}

		public static void ReportThrottleValue(SpoolMessage spoolMessage, ThrottleType type, int value)
		{
			Domain domain = SenderDomain(spoolMessage);
			if (domain == null)
				return;

			if (type == ThrottleType.Messages)
				domain.throttleWatcher_MessagesOut.ReportValue(value);
			else
				domain.throttleWatcher_BandwidthOut.ReportValue(value);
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
