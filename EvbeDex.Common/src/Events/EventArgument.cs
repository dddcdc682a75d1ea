using System;

namespace EvbeDex.Events
{
	/// <summary>
	/// A named value handed with a fired event; conditions and actions read it by key.
	/// </summary>
	[Serializable]
	public abstract class EventArgument
	{
		public string Key = "";

		/// <summary>
		/// The value as text.
		/// </summary>
		public abstract string GetValue();

		/// <summary>
		/// The value as it is held.
		/// </summary>
		public abstract object GetObject();
	}
}
