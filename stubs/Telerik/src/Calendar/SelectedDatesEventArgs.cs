// Stand-in for Telerik RadControls: the argument of a change of a RadCalendar's selected dates.
using System;

namespace Telerik.WebControls.Base.Calendar.Events
{
	public class SelectedDatesEventArgs : EventArgs
	{
		public SelectedDatesEventArgs(RadDateCollection selectedDates)
		{
			SelectedDates = selectedDates;
		}

		public RadDateCollection SelectedDates { get; private set; }
	}
}
