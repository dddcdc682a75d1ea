using System;
using System.Collections.Generic;

namespace EvbeDex.Events
{
	/// <summary>
	/// What a hook does when its event fires: an action (by name) with its inputs.
	/// </summary>
	[Serializable]
	public class EventAction
	{
		public string Guid = System.Guid.NewGuid().ToString("n");
		/// <summary>
		/// The action's name, as registered with the EventManager.
		/// </summary>
		public string ActionName = "";
		public string NameResourceId = "";
		public List<ActionInput> Inputs = new List<ActionInput>();

		public EventAction Clone()
		{
			EventAction a = (EventAction)MemberwiseClone();
			a.Inputs = new List<ActionInput>();
			foreach (ActionInput i in Inputs)
			{
				ActionInput c = new ActionInput(i.Key, i.Value);
				c.DescriptionResourceId = i.DescriptionResourceId;
				c.Hidden = i.Hidden;
				a.Inputs.Add(c);
			}
			return a;
		}
	}
}
