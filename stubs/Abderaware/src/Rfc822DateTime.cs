// Stand-in for Abderaware.Net.Mime: dates in the form mail headers use (RFC 822/2822).
using System;
using System.Globalization;

namespace Abderaware.Net.Mime
{
	public static class Rfc822DateTime
	{
		/// <summary>E.g. "Mon, 14 Dec 2026 09:05:00 +0100" (the local time with its offset).</summary>
		public static string ToString(DateTime time)
		{
			TimeSpan offset = time.Kind == DateTimeKind.Utc ? TimeSpan.Zero : TimeZoneInfo.Local.GetUtcOffset(time);
			string zone = (offset < TimeSpan.Zero ? "-" : "+") + offset.Duration().ToString("hhmm", CultureInfo.InvariantCulture);
			return time.ToString("ddd, dd MMM yyyy HH:mm:ss ", CultureInfo.InvariantCulture) + zone;
		}
	}
}
