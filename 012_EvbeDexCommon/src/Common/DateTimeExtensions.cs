using System;

namespace EvbeDex.Common
{
	/// <summary>
	/// Date helpers.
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
	}
}
