using System;
using System.Globalization;
using System.Text;

namespace EvbeDex.Standards.Calendaring
{
	/// <summary>
	/// A VTODO (task).
	/// </summary>
	[Serializable]
	public class Todo : CalendarItem
	{
		public DateTimeZone Due = new DateTimeZone(DateTime.MinValue, "LOCAL");
		public int PercentComplete = 0;
		public string Contact = "";

		/// <summary>
		/// The latest alarm time (UTC) in fromUtc..toUtc, measured from the due time (or the start), or MinValue.
		/// </summary>
		public DateTime GetAlertsInRange(DateTime fromUtc, DateTime toUtc, VCalendar cal)
		{
			DateTimeZone basis = Due.Date != DateTime.MinValue ? Due : DateStart;
			if (basis.Date == DateTime.MinValue)
				return LatestAlert(fromUtc, toUtc, new DateTime[0]);
			return LatestAlert(fromUtc, toUtc, new DateTime[] { basis.Date });
		}

		internal override string ComponentName { get { return "VTODO"; } }

		protected override bool Read(CalendarLine l)
		{
			switch (l.Name)
			{
				case "DUE": Due = DateTimeZone.Parse(l.Value, l.Param("TZID")); return true;
				case "PERCENT-COMPLETE": int.TryParse(l.Value, out PercentComplete); return true;
				case "CONTACT": Contact = CalendarLine.Unescape(l.Value); return true;
			}
			return base.Read(l);
		}

		protected override void Write(StringBuilder sb)
		{
			base.Write(sb);
			if (Due.Date != DateTime.MinValue) CalendarLine.Write(sb, CalendarLine.DateLine("DUE", Due));
			CalendarLine.Write(sb, "PERCENT-COMPLETE:" + PercentComplete.ToString(CultureInfo.InvariantCulture));
			if (Contact != "") CalendarLine.Write(sb, "CONTACT:" + CalendarLine.Escape(Contact));
		}
	}
}
