// Stand-in for Telerik RadControls: a day cell of a RadCalendar being rendered.
using System;

namespace Telerik.WebControls
{
	public class RadCalendarDay
	{
		public DateTime Date { get; set; }
		public bool IsSelected { get; set; }
		public bool IsToday { get; set; }
	}
}
