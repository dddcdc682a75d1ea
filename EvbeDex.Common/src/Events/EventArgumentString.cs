using System;

namespace EvbeDex.Events
{
	/// <summary>
	/// An event argument holding text.
	/// </summary>
	[Serializable]
	public class EventArgumentString : EventArgument
	{
		public string Value = "";

		public EventArgumentString(string key, string value)
		{
			Key = key;
			Value = value ?? "";
		}

		public override string GetValue()
		{
			return Value;
		}

		public override object GetObject()
		{
			return Value;
		}
	}
}
