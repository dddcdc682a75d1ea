// Stand-in for Telerik RadControls: the argument of a RadCalendar day being rendered.
using System;
using System.Web.UI.WebControls;

namespace Telerik.WebControls.Base.Calendar.Events
{
	public class DayRenderEventArgs : EventArgs
	{
		public DayRenderEventArgs(TableCell cell, RadCalendarDay day)
		{
			Cell = cell;
			Day = day;
		}

		public TableCell Cell { get; private set; }
		public RadCalendarDay Day { get; private set; }
	}
}
