using System;
using System.Collections.Generic;

namespace EvbeDex.Events
{
	/// <summary>
	/// Tests the UTC time of day the event occurs at against two times of day held as ticks.
	/// </summary>
	[Serializable]
	public class EventConditionTime : EventCondition
	{
		public override List<string> GetConditions()
		{
			return new List<string>(new string[] { "Between", "Outside" });
		}

		public override object GetValue1()
		{
			long v;
			return long.TryParse(value1, out v) ? v : 0L;
		}

		public override object GetValue2()
		{
			long v;
			return long.TryParse(value2, out v) ? v : 0L;
		}

		public override bool Evaluate(EventArgument argument)
		{
			long now = DateTime.UtcNow.TimeOfDay.Ticks;
			long from = (long)GetValue1(), to = (long)GetValue2();
			bool inside = from <= to ? (now >= from && now <= to) : (now >= from || now <= to);
			return condition == "Outside" ? !inside : inside;
		}
	}
}
