using System;
using System.Collections.Generic;

namespace EvbeDex.Events
{
	/// <summary>
	/// Compares the argument as a number.
	/// </summary>
	[Serializable]
	public class EventConditionInt : EventCondition
	{
		public override List<string> GetConditions()
		{
			return new List<string>(new string[] { "Equals", "NotEquals", "GreaterThan", "LessThan", "Between", "Outside" });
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
			long v;
			if (argument == null || !long.TryParse(argument.GetValue(), out v))
				return false;
			long a = (long)GetValue1(), b = (long)GetValue2();
			switch (condition)
			{
				case "NotEquals": return v != a;
				case "GreaterThan": return v > a;
				case "LessThan": return v < a;
				case "Between": return v >= Math.Min(a, b) && v <= Math.Max(a, b);
				case "Outside": return v < Math.Min(a, b) || v > Math.Max(a, b);
				default: return v == a;
			}
		}
	}
}
