using System;
using System.Collections.Generic;
using System.Text;

namespace EvbeDex.Standards.Calendaring
{
	/// <summary>
	/// A VEVENT.
	/// </summary>
	[Serializable]
	public class Event : CalendarItem
	{
		public DateTimeZone DateEnd = new DateTimeZone(DateTime.MinValue, "LOCAL");
		/// <summary>
		/// True when the event does not block time (TRANSP:TRANSPARENT).
		/// </summary>
		public bool Transparent = false;
		public RecurringRule RRule = new RecurringRule();
		/// <summary>
		/// Occurrences left out of the rule (EXDATE).
		/// </summary>
		public DateTimeZone[] ExcludedDates = new DateTimeZone[0];
		[NonSerialized]
		private List<DateTime> preloaded;
		[NonSerialized]
		private DateTime preloadFrom, preloadTo;

		/// <summary>
		/// How long each occurrence lasts.
		/// </summary>
		public TimeSpan Duration
		{
			get
			{
				if (DateEnd.Date == DateTime.MinValue || DateStart.Date == DateTime.MinValue)
					return DateStart.DateOnly ? TimeSpan.FromDays(1) : TimeSpan.Zero;
				return DateEnd.Date - DateStart.Date;
			}
		}

		/// <summary>
		/// The local start times (UTC times moved by bias) of every occurrence that overlaps from..to.
		/// </summary>
		public DateTime[] DatesInRange(DateTime from, DateTime to, VCalendar cal, TimeSpan bias)
		{
			if (preloaded != null && from >= preloadFrom && to <= preloadTo)
				return preloaded.FindAll(delegate(DateTime d) { return d < to && d.Add(Duration) > from || d == from; }).ToArray();
			List<DateTime> list = new List<DateTime>();
			DateTime first = cal.Adjust(DateStart, bias);
			TimeSpan length = Duration;
			List<DateTime> excluded = new List<DateTime>();
			foreach (DateTimeZone x in ExcludedDates)
				excluded.Add(cal.Adjust(x, bias));
			foreach (DateTime d in RRule.Occurrences(first, to))
			{
				if (excluded.Contains(d) || excluded.Contains(d.Date) && DateStart.DateOnly)
					continue;
				if (d < to && (d.Add(length) > from || d == from))
					list.Add(d);
			}
			return list.ToArray();
		}

		/// <summary>
		/// Works the occurrences of from..to out once, so that later DatesInRange calls inside it are quick.
		/// </summary>
		public void PreloadDates(DateTime from, DateTime to, VCalendar cal, TimeSpan bias)
		{
			preloaded = null;
			preloaded = new List<DateTime>(DatesInRange(from, to, cal, bias));
			preloadFrom = from;
			preloadTo = to;
		}

		/// <summary>
		/// The start and end of the occurrence starting at occurrenceStart, cut to the day; null when it doesn't touch the day.
		/// </summary>
		public DateTime[] Constrain(DateTime occurrenceStart, DateTime day)
		{
			DateTime start = occurrenceStart, end = occurrenceStart.Add(Duration);
			DateTime dayStart = day.Date, dayEnd = day.Date.AddDays(1);
			if (end < dayStart || start >= dayEnd || (end == dayStart && start != end))
				return null;
			return new DateTime[] { start < dayStart ? dayStart : start, end > dayEnd ? dayEnd : end };
		}

		/// <summary>
		/// The latest alarm time (UTC) in fromUtc..toUtc over the event's occurrences, or MinValue.
		/// </summary>
		public DateTime GetAlertsInRange(DateTime fromUtc, DateTime toUtc, VCalendar cal, TimeSpan bias)
		{
			if (AlarmList.Count == 0)
				return DateTime.MinValue;
			List<DateTime> startsUtc = new List<DateTime>();
			// Alarms fire up to a week before their occurrence.
			foreach (DateTime d in DatesInRange(fromUtc.Add(bias).AddDays(-7), toUtc.Add(bias).AddDays(8), cal, bias))
				startsUtc.Add(d.Subtract(bias));
			return LatestAlert(fromUtc, toUtc, startsUtc);
		}

		/// <summary>
		/// Orders events by summary.
		/// </summary>
		public class EventDataSubjectComparer : IComparer<Event>
		{
			private readonly bool ascending;
			public EventDataSubjectComparer(bool ascending) { this.ascending = ascending; }
			public int Compare(Event x, Event y)
			{
				int c = string.Compare(x.Summary, y.Summary, StringComparison.CurrentCultureIgnoreCase);
				return ascending ? c : -c;
			}
		}

		/// <summary>
		/// Orders events by start.
		/// </summary>
		public class EventDataStartTimeComparer : IComparer<Event>
		{
			private readonly bool ascending;
			public EventDataStartTimeComparer(bool ascending) { this.ascending = ascending; }
			public int Compare(Event x, Event y)
			{
				int c = x.DateStart.Date.CompareTo(y.DateStart.Date);
				return ascending ? c : -c;
			}
		}

		/// <summary>
		/// Orders events by end.
		/// </summary>
		public class EventDataEndTimeComparer : IComparer<Event>
		{
			private readonly bool ascending;
			public EventDataEndTimeComparer(bool ascending) { this.ascending = ascending; }
			public int Compare(Event x, Event y)
			{
				int c = x.DateEnd.Date.CompareTo(y.DateEnd.Date);
				return ascending ? c : -c;
			}
		}

		internal override string ComponentName { get { return "VEVENT"; } }

		protected override bool Read(CalendarLine l)
		{
			switch (l.Name)
			{
				case "DTEND": DateEnd = DateTimeZone.Parse(l.Value, l.Param("TZID")); return true;
				case "TRANSP": Transparent = l.Value.ToUpperInvariant() == "TRANSPARENT"; return true;
				case "RRULE": RRule = RecurringRule.Parse(l.Value); return true;
				case "DURATION":
					if (DateStart.Date != DateTime.MinValue)
						DateEnd = new DateTimeZone(DateStart.Date.Add(Alarm.ParseDuration(l.Value)), DateStart.TimeZone);
					return true;
				case "EXDATE":
					List<DateTimeZone> ex = new List<DateTimeZone>(ExcludedDates);
					foreach (string v in l.Value.Split(','))
						ex.Add(DateTimeZone.Parse(v, l.Param("TZID")));
					ExcludedDates = ex.ToArray();
					return true;
			}
			return base.Read(l);
		}

		protected override void Write(StringBuilder sb)
		{
			base.Write(sb);
			if (DateEnd.Date != DateTime.MinValue) CalendarLine.Write(sb, CalendarLine.DateLine("DTEND", DateEnd));
			CalendarLine.Write(sb, "TRANSP:" + (Transparent ? "TRANSPARENT" : "OPAQUE"));
			if (RRule.Frequency != RecurringRule.FrequencyTypes.None) CalendarLine.Write(sb, "RRULE:" + RRule);
			foreach (DateTimeZone x in ExcludedDates) CalendarLine.Write(sb, CalendarLine.DateLine("EXDATE", x));
		}
	}
}
