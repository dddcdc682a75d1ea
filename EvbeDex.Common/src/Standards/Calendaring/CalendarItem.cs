using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace EvbeDex.Standards.Calendaring
{
	/// <summary>
	/// What events and to-dos share: their common properties, read from and written to content lines.
	/// Properties the class doesn't hold are kept and written back as read.
	/// </summary>
	[Serializable]
	public abstract class CalendarItem
	{
		public string UID = "";
		public string Summary = "";
		public string Description = "";
		public string Location = "";
		/// <summary>
		/// Comma-separated categories.
		/// </summary>
		public string Categories = "";
		public DateTimeZone DateStart = new DateTimeZone(DateTime.MinValue, "LOCAL");
		public ClassTypes Class = ClassTypes.Public;
		public EventStatus Status = EventStatus.None;
		public int Priority = 0;
		public int Sequence = 0;
		public DateTimeZone Created = new DateTimeZone(DateTime.MinValue, "UTC");
		public DateTimeZone LastModified = new DateTimeZone(DateTime.MinValue, "UTC");
		public DateTimeZone TimeStamp = new DateTimeZone(DateTime.UtcNow, "UTC");
		public Attendee OrganizedBy = new Attendee();
		public List<Attendee> AttendeeList = new List<Attendee>();
		public List<Alarm> AlarmList = new List<Alarm>();
		public List<string> OtherLines = new List<string>();

		/// <summary>
		/// Takes one property; false when it is not one of the shared ones.
		/// </summary>
		protected virtual bool Read(CalendarLine l)
		{
			switch (l.Name)
			{
				case "UID": UID = l.Value; return true;
				case "SUMMARY": Summary = CalendarLine.Unescape(l.Value); return true;
				case "DESCRIPTION": Description = CalendarLine.Unescape(l.Value); return true;
				case "LOCATION": Location = CalendarLine.Unescape(l.Value); return true;
				case "CATEGORIES": Categories = CalendarLine.Unescape(l.Value); return true;
				case "DTSTART": DateStart = DateTimeZone.Parse(l.Value, l.Param("TZID")); return true;
				case "CREATED": Created = DateTimeZone.Parse(l.Value, l.Param("TZID")); return true;
				case "LAST-MODIFIED": LastModified = DateTimeZone.Parse(l.Value, l.Param("TZID")); return true;
				case "DTSTAMP": TimeStamp = DateTimeZone.Parse(l.Value, l.Param("TZID")); return true;
				case "SEQUENCE": int.TryParse(l.Value, out Sequence); return true;
				case "PRIORITY": int.TryParse(l.Value, out Priority); return true;
				case "CLASS":
					Class = l.Value.ToUpperInvariant() == "PRIVATE" ? ClassTypes.Private : l.Value.ToUpperInvariant() == "CONFIDENTIAL" ? ClassTypes.Confidential : ClassTypes.Public;
					return true;
				case "STATUS": Status = ParseStatus(l.Value); return true;
				case "ORGANIZER": OrganizedBy = ReadAttendee(l); return true;
				case "ATTENDEE": AttendeeList.Add(ReadAttendee(l)); return true;
			}
			return false;
		}

		internal void ReadLine(CalendarLine l)
		{
			if (!Read(l))
				OtherLines.Add(l.Raw);
		}

		private static Attendee ReadAttendee(CalendarLine l)
		{
			Attendee a = new Attendee(l.Param("CN"), Attendee.ParseRole(l.Param("ROLE")), l.Value);
			if (l.Param("PARTSTAT") != "")
				a.ParticipationStatus = l.Param("PARTSTAT");
			a.RSVP = l.Param("RSVP").ToUpperInvariant() == "TRUE";
			return a;
		}

		private static EventStatus ParseStatus(string s)
		{
			switch (s.ToUpperInvariant())
			{
				case "NEEDS-ACTION": return EventStatus.NeedsAction;
				case "IN-PROCESS": return EventStatus.InProcess;
				case "COMPLETED": return EventStatus.Completed;
				case "CANCELLED": return EventStatus.Canceled;
				case "TENTATIVE": return EventStatus.Tentative;
				case "CONFIRMED": return EventStatus.Confirmed;
			}
			return EventStatus.None;
		}

		private static string StatusName(EventStatus s)
		{
			switch (s)
			{
				case EventStatus.NeedsAction: return "NEEDS-ACTION";
				case EventStatus.InProcess: return "IN-PROCESS";
				case EventStatus.Completed: return "COMPLETED";
				case EventStatus.Canceled: return "CANCELLED";
				case EventStatus.Tentative: return "TENTATIVE";
				case EventStatus.Confirmed: return "CONFIRMED";
			}
			return "";
		}

		/// <summary>
		/// Writes the shared properties.
		/// </summary>
		protected virtual void Write(StringBuilder sb)
		{
			CalendarLine.Write(sb, "UID:" + UID);
			CalendarLine.Write(sb, "DTSTAMP:" + TimeStamp);
			if (Created.Date != DateTime.MinValue) CalendarLine.Write(sb, "CREATED:" + Created);
			if (LastModified.Date != DateTime.MinValue) CalendarLine.Write(sb, "LAST-MODIFIED:" + LastModified);
			if (DateStart.Date != DateTime.MinValue) CalendarLine.Write(sb, CalendarLine.DateLine("DTSTART", DateStart));
			CalendarLine.Write(sb, "SUMMARY:" + CalendarLine.Escape(Summary));
			if (Description != "") CalendarLine.Write(sb, "DESCRIPTION:" + CalendarLine.Escape(Description));
			if (Location != "") CalendarLine.Write(sb, "LOCATION:" + CalendarLine.Escape(Location));
			if (Categories != "") CalendarLine.Write(sb, "CATEGORIES:" + Categories);
			CalendarLine.Write(sb, "CLASS:" + Class.ToString().ToUpperInvariant());
			if (Status != EventStatus.None) CalendarLine.Write(sb, "STATUS:" + StatusName(Status));
			if (Priority != 0) CalendarLine.Write(sb, "PRIORITY:" + Priority.ToString(CultureInfo.InvariantCulture));
			CalendarLine.Write(sb, "SEQUENCE:" + Sequence.ToString(CultureInfo.InvariantCulture));
			if (OrganizedBy != null && OrganizedBy.Address != "") CalendarLine.Write(sb, WriteAttendee("ORGANIZER", OrganizedBy, false));
			foreach (Attendee a in AttendeeList) CalendarLine.Write(sb, WriteAttendee("ATTENDEE", a, true));
			foreach (string l in OtherLines) CalendarLine.Write(sb, l);
			foreach (Alarm a in AlarmList) a.Write(sb);
		}

		private static string WriteAttendee(string name, Attendee a, bool full)
		{
			string s = name;
			if (a.CommonName != "") s += ";CN=\"" + a.CommonName + "\"";
			if (full) s += ";ROLE=" + Attendee.RoleName(a.Role) + ";PARTSTAT=" + a.ParticipationStatus + (a.RSVP ? ";RSVP=TRUE" : "");
			return s + ":" + a.Address;
		}

		/// <summary>
		/// The UTC time the item's alarms are measured from.
		/// </summary>
		protected virtual DateTime AlarmBaseUtc(DateTime occurrenceLocal, VCalendar cal, TimeSpan bias)
		{
			return occurrenceLocal.Subtract(bias);
		}

		/// <summary>
		/// The latest alarm time (UTC) after fromUtc and not after toUtc over the given occurrence starts, or MinValue.
		/// </summary>
		protected DateTime LatestAlert(DateTime fromUtc, DateTime toUtc, IEnumerable<DateTime> startsUtc)
		{
			DateTime best = DateTime.MinValue;
			foreach (DateTime s in startsUtc)
			{
				foreach (Alarm a in AlarmList)
				{
					DateTime t = a.Trigger.UseAbsolute ? a.Trigger.Absolute : s.Add(a.Trigger.Relative);
					if (t > fromUtc && t <= toUtc && t > best)
						best = t;
				}
			}
			return best;
		}

		internal abstract string ComponentName { get; }

		internal void WriteComponent(StringBuilder sb)
		{
			sb.Append("BEGIN:" + ComponentName + "\r\n");
			Write(sb);
			sb.Append("END:" + ComponentName + "\r\n");
		}
	}
}
