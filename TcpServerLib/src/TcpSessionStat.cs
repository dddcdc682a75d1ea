using System;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.MailStore.Stats;

namespace TcpServerLib
{
	/// <summary>
	/// Gathers one statistic of a session (bandwidth, bad commands, terminations). What gathers is
	/// reported to statReportEvent and, once the session knows its user, to that user's and domain's
	/// statistics: at least every six seconds while it grows, and at the end by DoFinalReport.
	/// </summary>
	public class TcpSessionStat
	{
		private const int ReportIntervalMs = 6000;

		public TcpSessionStatReportDelegate statReportEvent;

		private DomainStatType domainStatType;
		private UserStatType userStatType;
		private string userName = "";
		private string domainName = "";
		private long unreported;
		private int lastReport = Environment.TickCount;
		private object lockObj = new object();

		public TcpSessionStat(DomainStatType domainStatType, UserStatType userStatType)
		{
			this.domainStatType = domainStatType;
			this.userStatType = userStatType;
		}

		/// <summary>
		/// From now on the amounts also count for this user and domain
		/// </summary>
		public void SetUserAndDomainToReportTo(string user, string domain)
		{
			userName = user == null ? "" : user;
			domainName = domain == null ? "" : domain;
		}

		public void UpdateStat(long amount)
		{
			lock (lockObj)
			{
				unreported += amount;
				if (unchecked(Environment.TickCount - lastReport) < ReportIntervalMs)
					return;
			}
			Report();
		}

		/// <summary>
		/// Reports what is left; called when the session ends
		/// </summary>
		public void DoFinalReport()
		{
			Report();
		}

		private void Report()
		{
			long amount;
			lock (lockObj)
			{
				amount = unreported;
				unreported = 0;
				lastReport = Environment.TickCount;
			}
			if (amount == 0)
				return;

			if (statReportEvent != null)
				statReportEvent(amount);

			if (domainName.Length > 0)
				Mailman.Get().AddDomainStat(domainName, domainStatType, (int)amount);
			if (userName.Length > 0)
				Mailman.Get().AddUserStat(userName, userStatType, (int)amount);
		}
	}
}
