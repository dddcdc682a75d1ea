// Stand-in for Telerik RadControls: the dates selected in a RadCalendar, kept in date order.
using System;
using System.Collections;

namespace Telerik.WebControls
{
	public class RadDateCollection : CollectionBase
	{
		public RadDate this[int index] { get { return (RadDate)List[index]; } }

		public void Add(RadDate date)
		{
			foreach (RadDate d in List)
				if (d.Date == date.Date)
					return;
			int i = 0;
			while (i < List.Count && this[i].Date < date.Date)
				i++;
			List.Insert(i, date);
		}

		internal bool Contains(DateTime date)
		{
			foreach (RadDate d in List)
				if (d.Date == date.Date)
					return true;
			return false;
		}
	}
}
