// Stand-in for Telerik RadControls: the argument of a RadCalendar moving to another month.
using System;

namespace Telerik.WebControls.Base.Calendar.Events
{
	public class DefaultViewChangedEventArgs : EventArgs
	{
		public DefaultViewChangedEventArgs(DateTime focusedDate)
		{
			FocusedDate = focusedDate;
		}

		public DateTime FocusedDate { get; private set; }
	}
}
