using System;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// Represents an override of the spam priority.
	/// </summary>
	[Serializable]
	public class PriorityOverride
	{
		/// <summary>
		/// The address that this priority override is for.
		/// </summary>
		public string address = "";
		/// <summary>
		/// The priority override.
		/// </summary>
		public int priority = 5;
		/// <summary>
		/// A description of the priority override.
		/// </summary>
		public string description = "";

		/// <summary>
		/// Create a new PriorityOverride
		/// </summary>
		public PriorityOverride(){}

		/// <summary>
		/// Constructor with set variables.
		/// </summary>
		/// <param name="address">The address this priority override is for.</param>
		/// <param name="priority">The priority override</param>
		/// <param name="description">A description of the priority override.</param>
		public PriorityOverride(string address, int priority, string description)
		{
			// The priority is stored as given with no range check; the parameterless constructor
			// defaults it to 5.
			this.address = address;
			this.priority = priority;
			this.description = description;
		}
	}
}
