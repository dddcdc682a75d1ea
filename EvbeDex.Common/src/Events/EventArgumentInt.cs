using System;
using System.Globalization;

namespace EvbeDex.Events
{
	/// <summary>
	/// An event argument holding a number.
	/// </summary>
	[Serializable]
	public class EventArgumentInt : EventArgument
	{
		public int Value;

		public EventArgumentInt(string key, int value)
		{
			Key = key;
			Value = value;
		}

		public override string GetValue()
		{
			return Value.ToString(CultureInfo.InvariantCulture);
		}

		public override object GetObject()
		{
			return Value;
		}
	}
}
