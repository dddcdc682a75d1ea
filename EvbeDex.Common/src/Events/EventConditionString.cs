using System;
using System.Collections.Generic;

namespace EvbeDex.Events
{
	/// <summary>
	/// Compares the argument's text, ignoring case.
	/// </summary>
	[Serializable]
	public class EventConditionString : EventCondition
	{
		public override List<string> GetConditions()
		{
			return new List<string>(new string[] { "Equals", "NotEquals", "Contains", "NotContains" });
		}

		public override bool Evaluate(EventArgument argument)
		{
			string v = (argument == null ? "" : argument.GetValue()).ToLowerInvariant();
			string want = value1.ToLowerInvariant();
			switch (condition)
			{
				case "NotEquals": return v != want;
				case "Contains": return v.Contains(want);
				case "NotContains": return !v.Contains(want);
				default: return v == want;
			}
		}
	}
}
