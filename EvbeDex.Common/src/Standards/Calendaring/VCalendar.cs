using System;
using System.Collections.Generic;
using System.Text;

namespace EvbeDex.Standards.Calendaring
{
	/// <summary>
	/// An iCalendar (RFC 2445) object: its method and the events and to-dos it holds.
	/// </summary>
	[Serializable]
	public class VCalendar
	{
		public MethodTypes Method = MethodTypes.None;
		public string ProductId = "-//EvbeDex//Calendaring//EN";
		public List<Event> EventList = new List<Event>();
		public List<Todo> TodoList = new List<Todo>();
		/// <summary>
		/// Components other than events and to-dos (VTIMEZONE ...), kept as read.
		/// </summary>
		public List<string> OtherLines = new List<string>();

		/// <summary>
		/// Reads an iCalendar text; components it can't place are kept as they are.
		/// </summary>
		public static VCalendar Parse(string text)
		{
			VCalendar cal = new VCalendar();
			CalendarItem current = null;
			int otherDepth = 0, innerDepth = 0;
			List<CalendarLine> alarm = null;
			foreach (CalendarLine l in CalendarLine.Read(text))
			{
				if (alarm != null)
				{
					if (l.Name == "END" && l.Value.Trim().ToUpperInvariant() == "VALARM")
					{
						current.AlarmList.Add(Alarm.Read(alarm));
						alarm = null;
					}
					else
						alarm.Add(l);
					continue;
				}
				if (innerDepth > 0)
				{
					// A component inside an event (VALARM ...) is kept whole with the event.
					current.OtherLines.Add(l.Raw);
					if (l.Name == "BEGIN") innerDepth++;
					if (l.Name == "END") innerDepth--;
					continue;
				}
				if (otherDepth > 0)
				{
					cal.OtherLines.Add(l.Raw);
					if (l.Name == "BEGIN") otherDepth++;
					if (l.Name == "END") otherDepth--;
					continue;
				}
				if (l.Name == "BEGIN")
				{
					string comp = l.Value.Trim().ToUpperInvariant();
					if (comp == "VCALENDAR") continue;
					if (current == null && comp == "VEVENT") { current = new Event(); cal.EventList.Add((Event)current); continue; }
					if (current == null && comp == "VTODO") { current = new Todo(); cal.TodoList.Add((Todo)current); continue; }
					if (current != null && comp == "VALARM") { alarm = new List<CalendarLine>(); continue; }
					if (current != null) { current.OtherLines.Add(l.Raw); innerDepth = 1; continue; }
					cal.OtherLines.Add(l.Raw);
					otherDepth = 1;
					continue;
				}
				if (l.Name == "END")
				{
					string comp = l.Value.Trim().ToUpperInvariant();
					if (current != null && (comp == "VEVENT" || comp == "VTODO")) { current = null; continue; }
					continue;
				}
				if (current != null)
					current.ReadLine(l);
				else if (l.Name == "METHOD")
					cal.Method = ParseMethod(l.Value);
				else if (l.Name == "PRODID")
					cal.ProductId = l.Value;
			}
			return cal;
		}

		private static MethodTypes ParseMethod(string s)
		{
			switch (s.Trim().ToUpperInvariant())
			{
				case "PUBLISH": return MethodTypes.Publish;
				case "REQUEST": return MethodTypes.REQUEST;
				case "REPLY": return MethodTypes.REPLY;
				case "ADD": return MethodTypes.ADD;
				case "CANCEL": return MethodTypes.CANCEL;
				case "REFRESH": return MethodTypes.REFRESH;
				case "COUNTER": return MethodTypes.COUNTER;
				case "DECLINECOUNTER": return MethodTypes.DECLINECOUNTER;
			}
			return MethodTypes.None;
		}

		/// <summary>
		/// Turns a date-time into the viewer's local time: UTC values get the bias added, floating ones stay.
		/// </summary>
		public DateTime Adjust(DateTimeZone date, TimeSpan bias)
		{
			if (date == null)
				return DateTime.MinValue;
			if (date.TimeZone == "UTC" && date.Date != DateTime.MinValue && !date.DateOnly)
				return date.Date.Add(bias);
			return date.Date;
		}

		/// <summary>
		/// The calendar as iCalendar text.
		/// </summary>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("BEGIN:VCALENDAR\r\n");
			CalendarLine.Write(sb, "PRODID:" + ProductId);
			sb.Append("VERSION:2.0\r\n");
			if (Method != MethodTypes.None)
				sb.Append("METHOD:" + Method.ToString().ToUpperInvariant() + "\r\n");
			foreach (string l in OtherLines) CalendarLine.Write(sb, l);
			foreach (Event e in EventList) e.WriteComponent(sb);
			foreach (Todo t in TodoList) t.WriteComponent(sb);
			sb.Append("END:VCALENDAR\r\n");
			return sb.ToString();
		}
	}
}
