using System;
using System.Collections.Generic;

namespace EvbeDex.Events
{
	/// <summary>
	/// An owner's (user, domain or system) subscription to an event: the conditions the event's arguments
	/// must pass and the actions to run then.
	/// </summary>
	[Serializable]
	public class EventHook
	{
		public string Guid = System.Guid.NewGuid().ToString("n");
		public string Name = "";
		/// <summary>
		/// "" for the system, a domain name, or an email address.
		/// </summary>
		public string Owner = "";
		public string GroupID = "";
		public string EventGroup = "";
		/// <summary>
		/// The number of the hooked event.
		/// </summary>
		public int EventGuid;
		public bool Repeating = false;
		/// <summary>
		/// Minutes that must pass before the hook runs again.
		/// </summary>
		public int RepeatFrequency = 0;
		public DateTime LastFiredUTC = DateTime.MinValue;
		private List<EventAction> actions = new List<EventAction>();
		private List<EventCondition> conditions = new List<EventCondition>();

		public List<EventAction> GetActionsClone()
		{
			List<EventAction> list = new List<EventAction>();
			foreach (EventAction a in actions)
				list.Add(a.Clone());
			return list;
		}

		public void SetActions(List<EventAction> actions)
		{
			this.actions = new List<EventAction>(actions);
		}

		public List<EventCondition> GetConditions()
		{
			return new List<EventCondition>(conditions);
		}

		public void SetConditions(List<EventCondition> conditions)
		{
			this.conditions = new List<EventCondition>(conditions);
		}

		/// <summary>
		/// The conditions by their argument key.
		/// </summary>
		public Dictionary<string, EventCondition> ConditionsByKey
		{
			get
			{
				Dictionary<string, EventCondition> d = new Dictionary<string, EventCondition>();
				foreach (EventCondition c in conditions)
					d[c.Key] = c;
				return d;
			}
		}

		/// <summary>
		/// True when every condition passes on the argument with its key ("eventoccured" tests the time of firing).
		/// </summary>
		public bool Matches(List<EventArgument> arguments)
		{
			foreach (EventCondition c in conditions)
			{
				EventArgument arg = null;
				if (arguments != null)
				{
					foreach (EventArgument a in arguments)
					{
						if (string.Compare(a.Key, c.Key, StringComparison.OrdinalIgnoreCase) == 0)
						{
							arg = a;
							break;
						}
					}
				}
				if (arg == null && !(c is EventConditionTime))
					return false;
				if (!c.Evaluate(arg))
					return false;
			}
			return true;
		}
	}
}
