using System;
using System.Globalization;

namespace EvbeDex.ZallaLio.GroupFileAccess
{
	/// <summary>
	/// Writes values in the forms RFC 2822 headers use.
	/// </summary>
	public class RFC2822Formatter
	{
		/// <summary>
		/// A date such as "Mon, 14 Dec 2026 01:14:17 +0100", in the time zone of the machine.
		/// </summary>
		public static string FormatDate(DateTime date)
		{
			TimeSpan offset = TimeZone.CurrentTimeZone.GetUtcOffset(date);
			string sign = offset < TimeSpan.Zero ? "-" : "+";
			offset = offset.Duration();

			return date.ToString("ddd, d MMM yyyy HH:mm:ss ", CultureInfo.InvariantCulture) +
				String.Format(CultureInfo.InvariantCulture, "{0}{1:00}{2:00}", sign, offset.Hours, offset.Minutes);
		}
	}
}
