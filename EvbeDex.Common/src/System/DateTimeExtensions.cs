namespace System
{
	/// <summary>
	/// Date helpers (in System so that every caller sees them).
	/// </summary>
	public static class DateTimeExtensions
	{
		/// <summary>
		/// The first day of the date's month at 00:00:00, of the same kind.
		/// </summary>
		public static DateTime YearAndMonth(this DateTime date)
		{
			return new DateTime(date.Year, date.Month, 1, 0, 0, 0, date.Kind);
		}

		/// <summary>
		/// The date moved back to the nearest given weekday (the date itself when it falls on that day).
		/// </summary>
		public static DateTime BackToWeekday(this DateTime date, DayOfWeek day)
		{
			return date.AddDays(-(((int)date.DayOfWeek - (int)day + 7) % 7));
		}
	}
}
