using System;
using System.Collections.Generic;

namespace EvbeDex.Events
{
	/// <summary>
	/// An action a hook can run when its event fires; true when it did its work.
	/// </summary>
	public delegate bool EventActionDelegate(Int32 eventType, List<ActionInput> inputs, List<EventArgument> arguments, EventHook hook);
}
