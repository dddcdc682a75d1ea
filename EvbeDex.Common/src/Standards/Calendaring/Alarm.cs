using System;
using System.Text;

namespace EvbeDex.Standards.Calendaring
{
	/// <summary>
	/// A VALARM: when to remind (relative to the start, or at a set time) and how.
	/// </summary>
	[Serializable]
	public class Alarm
	{
		[Serializable]
		public class AlarmTrigger
		{
			/// <summary>
			/// The time before (negative) or after the start.
			/// </summary>
			public TimeSpan Relative;
			public DateTime Absolute = DateTime.MinValue;
			public bool UseAbsolute;

			public AlarmTrigger(TimeSpan relative, bool useAbsolute)
			{
				Relative = relative;
				UseAbsolute = useAbsolute;
			}

			public AlarmTrigger(DateTime absolute)
			{
				Absolute = absolute;
				UseAbsolute = true;
			}
		}

		public string Action = "DISPLAY";
		public string Summary = "";
		public string Description = "";
		public AlarmTrigger Trigger = new AlarmTrigger(TimeSpan.Zero, false);

		internal static Alarm Read(System.Collections.Generic.List<CalendarLine> lines)
		{
			Alarm a = new Alarm();
			foreach (CalendarLine l in lines)
			{
				switch (l.Name)
				{
					case "ACTION": a.Action = l.Value; break;
					case "SUMMARY": a.Summary = CalendarLine.Unescape(l.Value); break;
					case "DESCRIPTION": a.Description = CalendarLine.Unescape(l.Value); break;
					case "TRIGGER":
						if (l.Param("VALUE").ToUpperInvariant() == "DATE-TIME")
							a.Trigger = new AlarmTrigger(DateTimeZone.Parse(l.Value, "").Date);
						else
							a.Trigger = new AlarmTrigger(ParseDuration(l.Value), false);
						break;
				}
			}
			return a;
		}

		/// <summary>
		/// Reads an iCalendar duration such as -PT15M or P1DT2H.
		/// </summary>
		public static TimeSpan ParseDuration(string v)
		{
			v = (v ?? "").Trim().ToUpperInvariant();
			bool neg = v.StartsWith("-");
			v = v.TrimStart('-', '+').TrimStart('P');
			TimeSpan t = TimeSpan.Zero;
			string num = "";
			foreach (char c in v)
			{
				if (char.IsDigit(c)) { num += c; continue; }
				int n = num.Length > 0 ? int.Parse(num) : 0;
				num = "";
				switch (c)
				{
					case 'W': t += TimeSpan.FromDays(7 * n); break;
					case 'D': t += TimeSpan.FromDays(n); break;
					case 'H': t += TimeSpan.FromHours(n); break;
					case 'M': t += TimeSpan.FromMinutes(n); break;
					case 'S': t += TimeSpan.FromSeconds(n); break;
				}
			}
			return neg ? t.Negate() : t;
		}

		public static string FormatDuration(TimeSpan t)
		{
			StringBuilder sb = new StringBuilder(t < TimeSpan.Zero ? "-P" : "P");
			t = t.Duration();
			if (t.Days > 0) sb.Append(t.Days + "D");
			sb.Append("T" + t.Hours + "H" + t.Minutes + "M" + t.Seconds + "S");
			return sb.ToString();
		}

		internal void Write(StringBuilder sb)
		{
			sb.Append("BEGIN:VALARM\r\n");
			CalendarLine.Write(sb, "ACTION:" + Action);
			if (Trigger.UseAbsolute)
				CalendarLine.Write(sb, "TRIGGER;VALUE=DATE-TIME:" + new DateTimeZone(Trigger.Absolute, "UTC"));
			else
				CalendarLine.Write(sb, "TRIGGER:" + FormatDuration(Trigger.Relative));
			if (Summary != "") CalendarLine.Write(sb, "SUMMARY:" + CalendarLine.Escape(Summary));
			CalendarLine.Write(sb, "DESCRIPTION:" + CalendarLine.Escape(Description.Length > 0 ? Description : "Reminder"));
			sb.Append("END:VALARM\r\n");
		}
	}
}
