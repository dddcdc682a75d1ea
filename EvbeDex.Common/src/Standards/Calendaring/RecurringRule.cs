using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace EvbeDex.Standards.Calendaring
{
	/// <summary>
	/// An iCalendar RRULE: how often an event repeats and on which days, until a date or for a count.
	/// </summary>
	[Serializable]
	public class RecurringRule
	{
		public enum FrequencyTypes
		{
			None,
			Secondly,
			Minutely,
			Hourly,
			Daily,
			Weekly,
			Monthly,
			Yearly
		}

		private static readonly string[] dayCodes = { "SU", "MO", "TU", "WE", "TH", "FR", "SA" };

		public FrequencyTypes Frequency = FrequencyTypes.None;
		public int Interval = 1;
		/// <summary>
		/// How many times the event occurs; 0 for no limit.
		/// </summary>
		public int Count = 0;
		/// <summary>
		/// The last time it may occur; MinValue for none.
		/// </summary>
		public DateTime Until = DateTime.MinValue;
		public DayOfWeek WeekStart = DayOfWeek.Monday;
		/// <summary>
		/// Weekdays without a place (BYDAY=MO,WE).
		/// </summary>
		public DayOfWeek[] Days = null;
		/// <summary>
		/// Weekdays with a place (BYDAY=2TU).
		/// </summary>
		public XthDay[] XthDays = null;
		public int[] MonthDays = null;
		public int[] Months = null;
		public int[] SetPos = null;

		public void SetMonthDays(int[] days) { MonthDays = days; }
		public void SetMonths(int[] months) { Months = months; }
		public void SetSetPos(int[] pos) { SetPos = pos; }

		/// <summary>
		/// Reads the value of an RRULE line.
		/// </summary>
		public static RecurringRule Parse(string value)
		{
			RecurringRule r = new RecurringRule();
			foreach (string part in (value ?? "").Split(';'))
			{
				int eq = part.IndexOf('=');
				if (eq < 0) continue;
				string name = part.Substring(0, eq).Trim().ToUpperInvariant();
				string v = part.Substring(eq + 1).Trim();
				switch (name)
				{
					case "FREQ":
						try { r.Frequency = (FrequencyTypes)Enum.Parse(typeof(FrequencyTypes), v, true); } catch { }
						break;
					case "INTERVAL": int.TryParse(v, out r.Interval); if (r.Interval < 1) r.Interval = 1; break;
					case "COUNT": int.TryParse(v, out r.Count); break;
					case "UNTIL": r.Until = DateTimeZone.Parse(v, "").Date; break;
					case "WKST": r.WeekStart = (DayOfWeek)Math.Max(0, Array.IndexOf(dayCodes, v.ToUpperInvariant())); break;
					case "BYMONTHDAY": r.MonthDays = Ints(v); break;
					case "BYMONTH": r.Months = Ints(v); break;
					case "BYSETPOS": r.SetPos = Ints(v); break;
					case "BYDAY":
						List<DayOfWeek> plain = new List<DayOfWeek>();
						List<XthDay> placed = new List<XthDay>();
						foreach (string d in v.Split(','))
						{
							string t = d.Trim().ToUpperInvariant();
							if (t.Length < 2) continue;
							int idx = Array.IndexOf(dayCodes, t.Substring(t.Length - 2));
							if (idx < 0) continue;
							int n;
							if (t.Length > 2 && int.TryParse(t.Substring(0, t.Length - 2), out n))
								placed.Add(new XthDay((DayOfWeek)idx, n));
							else
								plain.Add((DayOfWeek)idx);
						}
						if (plain.Count > 0) r.Days = plain.ToArray();
						if (placed.Count > 0) r.XthDays = placed.ToArray();
						break;
				}
			}
			return r;
		}

		private static int[] Ints(string v)
		{
			List<int> list = new List<int>();
			foreach (string s in v.Split(','))
			{
				int n;
				if (int.TryParse(s.Trim(), out n)) list.Add(n);
			}
			return list.ToArray();
		}

		/// <summary>
		/// The RRULE value.
		/// </summary>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder("FREQ=" + Frequency.ToString().ToUpperInvariant());
			if (Interval > 1) sb.Append(";INTERVAL=" + Interval);
			if (Count > 0) sb.Append(";COUNT=" + Count);
			if (Until != DateTime.MinValue) sb.Append(";UNTIL=" + Until.ToString("yyyyMMdd'T'HHmmss", CultureInfo.InvariantCulture));
			List<string> days = new List<string>();
			if (Days != null) foreach (DayOfWeek d in Days) days.Add(dayCodes[(int)d]);
			if (XthDays != null) foreach (XthDay x in XthDays) days.Add((x.Occurence != 0 ? x.Occurence.ToString() : "") + dayCodes[(int)x.Day]);
			if (days.Count > 0) sb.Append(";BYDAY=" + string.Join(",", days.ToArray()));
			if (MonthDays != null && MonthDays.Length > 0) sb.Append(";BYMONTHDAY=" + Join(MonthDays));
			if (Months != null && Months.Length > 0) sb.Append(";BYMONTH=" + Join(Months));
			if (SetPos != null && SetPos.Length > 0) sb.Append(";BYSETPOS=" + Join(SetPos));
			if (WeekStart != DayOfWeek.Monday) sb.Append(";WKST=" + dayCodes[(int)WeekStart]);
			return sb.ToString();
		}

		private static string Join(int[] a)
		{
			string[] s = new string[a.Length];
			for (int i = 0; i < a.Length; i++) s[i] = a[i].ToString(CultureInfo.InvariantCulture);
			return string.Join(",", s);
		}

		/// <summary>
		/// The rule in words, for example "Every 2 weeks on Monday, Wednesday, 10 times".
		/// </summary>
		public string Describe(DateTime start)
		{
			if (Frequency == FrequencyTypes.None)
				return "";
			string unit = Frequency == FrequencyTypes.Daily ? "day" : Frequency == FrequencyTypes.Weekly ? "week" : Frequency == FrequencyTypes.Monthly ? "month"
				: Frequency == FrequencyTypes.Yearly ? "year" : Frequency == FrequencyTypes.Hourly ? "hour" : Frequency == FrequencyTypes.Minutely ? "minute" : "second";
			StringBuilder sb = new StringBuilder(Interval > 1 ? string.Format("Every {0} {1}s", Interval, unit) : "Every " + unit);
			List<string> on = new List<string>();
			if (Days != null) foreach (DayOfWeek d in Days) on.Add(d.ToString());
			if (XthDays != null) foreach (XthDay x in XthDays) on.Add((x.Occurence == -1 ? "last " : x.Occurence > 0 ? Ordinal(x.Occurence) + " " : "") + x.Day);
			if (MonthDays != null) foreach (int d in MonthDays) on.Add("day " + d);
			if (on.Count > 0) sb.Append(" on " + string.Join(", ", on.ToArray()));
			if (Months != null && Months.Length > 0)
			{
				List<string> m = new List<string>();
				foreach (int n in Months) if (n >= 1 && n <= 12) m.Add(CultureInfo.InvariantCulture.DateTimeFormat.GetMonthName(n));
				sb.Append(" in " + string.Join(", ", m.ToArray()));
			}
			sb.Append(", starting " + start.ToString("d", CultureInfo.CurrentCulture));
			if (Count > 0) sb.Append(", " + Count + " times");
			if (Until != DateTime.MinValue) sb.Append(", until " + Until.ToString("d", CultureInfo.CurrentCulture));
			return sb.ToString();
		}

		private static string Ordinal(int n)
		{
			return n == 1 ? "first" : n == 2 ? "second" : n == 3 ? "third" : n == 4 ? "fourth" : n + "th";
		}

		/// <summary>
		/// The start times of every occurrence from start (the first) up to and including last, following
		/// INTERVAL, COUNT, UNTIL, BYMONTH, BYMONTHDAY, BYDAY and BYSETPOS.
		/// </summary>
		public List<DateTime> Occurrences(DateTime start, DateTime last)
		{
			List<DateTime> list = new List<DateTime>();
			if (Frequency == FrequencyTypes.None)
			{
				if (start <= last) list.Add(start);
				return list;
			}
			int produced = 0;
			DateTime period = start;
			for (int guard = 0; guard < 100000; guard++)
			{
				List<DateTime> candidates = Expand(period, start);
				candidates.Sort();
				if (SetPos != null && SetPos.Length > 0)
				{
					List<DateTime> picked = new List<DateTime>();
					foreach (int p in SetPos)
					{
						int i = p > 0 ? p - 1 : candidates.Count + p;
						if (i >= 0 && i < candidates.Count) picked.Add(candidates[i]);
					}
					picked.Sort();
					candidates = picked;
				}
				foreach (DateTime c in candidates)
				{
					if (c < start) continue;
					if (Until != DateTime.MinValue && c > Until) return list;
					if (Count > 0 && produced >= Count) return list;
					if (c > last) return list;
					produced++;
					list.Add(c);
				}
				period = Next(period);
			}
			return list;
		}

		private DateTime Next(DateTime period)
		{
			switch (Frequency)
			{
				case FrequencyTypes.Secondly: return period.AddSeconds(Interval);
				case FrequencyTypes.Minutely: return period.AddMinutes(Interval);
				case FrequencyTypes.Hourly: return period.AddHours(Interval);
				case FrequencyTypes.Daily: return period.AddDays(Interval);
				case FrequencyTypes.Weekly: return period.AddDays(7 * Interval);
				case FrequencyTypes.Monthly: return period.AddMonths(Interval);
				default: return period.AddYears(Interval);
			}
		}

		private bool DayMatches(DateTime d, DateTime start)
		{
			if (Months != null && Months.Length > 0 && Array.IndexOf(Months, d.Month) < 0) return false;
			if (MonthDays != null && MonthDays.Length > 0)
			{
				int dim = DateTime.DaysInMonth(d.Year, d.Month);
				bool ok = false;
				foreach (int md in MonthDays) if (md == d.Day || (md < 0 && dim + md + 1 == d.Day)) ok = true;
				if (!ok) return false;
			}
			bool haveDays = (Days != null && Days.Length > 0) || (XthDays != null && XthDays.Length > 0);
			if (haveDays)
			{
				bool ok = Days != null && Array.IndexOf(Days, d.DayOfWeek) >= 0;
				if (!ok && XthDays != null)
				{
					foreach (XthDay x in XthDays)
					{
						if (x.Day != d.DayOfWeek) continue;
						if (x.Occurence == 0) { ok = true; break; }
						int dim = DateTime.DaysInMonth(d.Year, d.Month);
						int nth = (d.Day - 1) / 7 + 1, fromEnd = -((dim - d.Day) / 7 + 1);
						if (x.Occurence == nth || x.Occurence == fromEnd) { ok = true; break; }
					}
				}
				if (!ok) return false;
			}
			return true;
		}

		private List<DateTime> Expand(DateTime period, DateTime start)
		{
			List<DateTime> list = new List<DateTime>();
			bool haveDays = (Days != null && Days.Length > 0) || (XthDays != null && XthDays.Length > 0);
			bool haveMonthDays = MonthDays != null && MonthDays.Length > 0;
			TimeSpan time = start.TimeOfDay;
			switch (Frequency)
			{
				case FrequencyTypes.Weekly:
					if (!haveDays) { list.Add(period); break; }
					DateTime weekStart = period.Date.AddDays(-(((int)period.DayOfWeek - (int)WeekStart + 7) % 7));
					for (int i = 0; i < 7; i++)
					{
						DateTime d = weekStart.AddDays(i);
						if (DayMatches(d, start)) list.Add(d + time);
					}
					break;
				case FrequencyTypes.Monthly:
					if (!haveDays && !haveMonthDays) { list.Add(period); break; }
					for (int i = 1; i <= DateTime.DaysInMonth(period.Year, period.Month); i++)
					{
						DateTime d = new DateTime(period.Year, period.Month, i);
						if (DayMatches(d, start)) list.Add(d + time);
					}
					break;
				case FrequencyTypes.Yearly:
					if (!haveDays && !haveMonthDays && (Months == null || Months.Length == 0)) { list.Add(period); break; }
					for (int m = 1; m <= 12; m++)
					{
						if (Months == null || Months.Length == 0)
						{
							if (m != start.Month && !haveDays) continue;
						}
						for (int i = 1; i <= DateTime.DaysInMonth(period.Year, m); i++)
						{
							DateTime d = new DateTime(period.Year, m, i);
							if (!haveDays && !haveMonthDays && d.Day != start.Day) continue;
							if (DayMatches(d, start)) list.Add(d + time);
						}
					}
					break;
				default:
					if (DayMatches(period, start)) list.Add(period);
					break;
			}
			return list;
		}
	}
}
