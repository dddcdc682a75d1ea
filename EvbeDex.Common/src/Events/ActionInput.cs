using System;
using System.Collections.Generic;

namespace EvbeDex.Events
{
	/// <summary>
	/// One setting of an event action (for example the alert subject), by key.
	/// </summary>
	[Serializable]
	public class ActionInput
	{
		public string Key = "";
		public string Value = "";
		public string DescriptionResourceId = "";
		public bool Hidden = false;

		public ActionInput()
		{
		}

		public ActionInput(string key, string value)
		{
			Key = key;
			Value = value;
		}

		/// <summary>
		/// The value of the first input with the key (case-insensitive), or "" when there is none.
		/// </summary>
		public static string GetValue(List<ActionInput> inputs, string key)
		{
			if (inputs == null)
				return "";
			foreach (ActionInput input in inputs)
			{
				if (string.Compare(input.Key, key, StringComparison.OrdinalIgnoreCase) == 0)
					return input.Value ?? "";
			}
			return "";
		}
	}
}
