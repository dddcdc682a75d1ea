using System;

namespace EvbeDex.Standards.Calendaring
{
	/// <summary>
	/// A weekday with its place in the month or year (BYDAY=2TU is the second Tuesday, -1FR the last Friday).
	/// </summary>
	[Serializable]
	public class XthDay
	{
		public DayOfWeek Day;
		/// <summary>
		/// 1 for the first, -1 for the last, 0 for every one.
		/// </summary>
		public int Occurence;

		public XthDay(DayOfWeek day, int occurence)
		{
			Day = day;
			Occurence = occurence;
		}
	}
}
