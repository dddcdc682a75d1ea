using System;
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

		internal override string ComponentName { get { return "VEVENT"; } }

		protected override bool Read(CalendarLine l)
		{
			switch (l.Name)
			{
				case "DTEND": DateEnd = DateTimeZone.Parse(l.Value, l.Param("TZID")); return true;
				case "TRANSP": Transparent = l.Value.ToUpperInvariant() == "TRANSPARENT"; return true;
			}
			return base.Read(l);
		}

		protected override void Write(StringBuilder sb)
		{
			base.Write(sb);
			if (DateEnd.Date != DateTime.MinValue) CalendarLine.Write(sb, CalendarLine.DateLine("DTEND", DateEnd));
			CalendarLine.Write(sb, "TRANSP:" + (Transparent ? "TRANSPARENT" : "OPAQUE"));
		}
	}
}
