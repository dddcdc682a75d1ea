// Stand-in for Telerik RadControls: a date selected in a RadCalendar.
using System;

namespace Telerik.WebControls
{
	public class RadDate
	{
		public RadDate(DateTime date)
		{
			Date = date;
		}

		public DateTime Date { get; set; }
	}
}
