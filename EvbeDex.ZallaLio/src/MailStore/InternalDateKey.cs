using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// BEFORE, ON and SINCE on the day a message was stored. Each flag adds the days it names:
	/// before the date, on it, after it (SINCE is on or after).
	/// </summary>
	public class InternalDateKey : SearchKey
	{
		private DateTime date;
		private bool before;
		private bool on;
		private bool after;

		public InternalDateKey(DateTime date, bool before, bool on, bool after)
		{
			this.date = date.Date;
			this.before = before;
			this.on = on;
			this.after = after;
		}

		public override bool Match(MailMessage message)
		{
			return MatchDate(message.InternalDate);
		}

		protected bool MatchDate(DateTime value)
		{
			value = value.Date;
			return (before && value < date) || (on && value == date) || (after && value > date);
		}
	}
}
