using System;

namespace EvbeDex.Events
{
	/// <summary>
	/// Who may set an event or condition.
	/// </summary>
	[Flags]
	public enum EventRequirements
	{
		None = 0,
		DomainAdmin = 1,
		SystemAdmin = 2,
		NotSystemAdmin = 4,
		Enterprise = 8
	}
}
