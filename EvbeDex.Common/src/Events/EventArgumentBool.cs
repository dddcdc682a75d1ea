using System;

namespace EvbeDex.Events
{
	/// <summary>
	/// An event argument holding true or false.
	/// </summary>
	[Serializable]
	public class EventArgumentBool : EventArgument
	{
		public bool Value;

		public EventArgumentBool(string key, bool value)
		{
			Key = key;
			Value = value;
		}

		public override string GetValue()
		{
			return Value ? "true" : "false";
		}

		public override object GetObject()
		{
			return Value;
		}
	}
}
