using System;

namespace EvbeDex.Common
{
	/// <summary>
	/// A duration shown to the minute: hours and minutes ("0:05", "26:40"), the seconds dropped.
	/// </summary>
	public class TimeSpanMinutesOnly
	{
		private TimeSpan span;

		public TimeSpanMinutesOnly(TimeSpan span)
		{
			this.span = span;
		}

		public override string ToString()
		{
			return String.Format("{0}:{1:00}", (long)span.TotalHours, Math.Abs(span.Minutes));
		}
	}
}
