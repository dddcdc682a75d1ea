using System;
using System.Globalization;

namespace EvbeDex.Standards.Calendaring
{
	/// <summary>
	/// An iCalendar date-time with the zone it is written in: "UTC", "LOCAL" (floating) or a TZID.
	/// </summary>
	[Serializable]
	public class DateTimeZone
	{
		public DateTime Date;
		public string TimeZone = "UTC";
		/// <summary>
		/// True when the value is a whole day (VALUE=DATE).
		/// </summary>
		public bool DateOnly = false;

		public DateTimeZone()
		{
		}

		public DateTimeZone(DateTime date, string timeZone)
		{
			Date = date;
			TimeZone = timeZone;
		}

		/// <summary>
		/// Reads a value such as 20240131T120000Z, 20240131T120000 or 20240131; tzid names the zone of a floating value.
		/// </summary>
		public static DateTimeZone Parse(string value, string tzid)
		{
			value = (value ?? "").Trim();
			DateTimeZone d = new DateTimeZone();
			bool utc = value.EndsWith("Z", StringComparison.OrdinalIgnoreCase);
			string v = utc ? value.Substring(0, value.Length - 1) : value;
			string[] formats = { "yyyyMMdd'T'HHmmss", "yyyyMMdd'T'HHmm", "yyyyMMdd" };
			DateTime dt;
			if (!DateTime.TryParseExact(v, formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out dt))
				dt = DateTime.MinValue;
			d.Date = dt;
			d.DateOnly = v.Length == 8;
			d.TimeZone = utc ? "UTC" : (string.IsNullOrEmpty(tzid) ? "LOCAL" : tzid);
			return d;
		}

		/// <summary>
		/// The value as iCalendar writes it.
		/// </summary>
		public override string ToString()
		{
			if (DateOnly)
				return Date.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
			return Date.ToString("yyyyMMdd'T'HHmmss", CultureInfo.InvariantCulture) + (TimeZone == "UTC" ? "Z" : "");
		}
	}
}
