using System;
using System.Collections.Generic;

namespace EvbeDex.Events
{
	/// <summary>
	/// A test a hook puts on the event argument with the same key: a comparison ("Equals", "Between" ...)
	/// and one or two values. Subclasses compare text, numbers or the time of day.
	/// </summary>
	[Serializable]
	public abstract class EventCondition
	{
		public string Key = "";
		public string DescriptionResourceId = "";
		public string PrefillKey = "";
		public bool Hidden = false;
		public bool AffectsReset = false;
		public EventRequirements Requirements = EventRequirements.None;
		public ConditionInputType InputType = ConditionInputType.INPUTTYPE_TEXT;
		protected string condition = "Equals";
		protected string value1 = "";
		protected string value2 = "";

		/// <summary>
		/// The comparisons this kind of condition offers.
		/// </summary>
		public abstract List<string> GetConditions();

		/// <summary>
		/// True when the argument's value passes the test.
		/// </summary>
		public abstract bool Evaluate(EventArgument argument);

		public string GetCondition()
		{
			return condition;
		}

		public virtual object GetValue1()
		{
			return value1;
		}

		public virtual object GetValue2()
		{
			return value2;
		}

		/// <summary>
		/// Builds the condition named by typeName (its full class name, any case).
		/// </summary>
		public static EventCondition ConditionFactory(string typeName, string descriptionResourceId, string key, string value1, string value2, string condition)
		{
			EventCondition c;
			switch ((typeName ?? "").ToLowerInvariant())
			{
				case "evbedex.events.eventconditiontime":
					c = new EventConditionTime();
					break;
				case "evbedex.events.eventconditionint":
					c = new EventConditionInt();
					break;
				default:
					c = new EventConditionString();
					break;
			}
			c.DescriptionResourceId = descriptionResourceId;
			c.Key = key;
			c.value1 = value1 ?? "";
			c.value2 = value2 ?? "";
			c.condition = string.IsNullOrEmpty(condition) ? "Equals" : condition;
			return c;
		}
	}
}
