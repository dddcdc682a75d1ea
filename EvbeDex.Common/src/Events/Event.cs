using System;
using System.Collections.Generic;

namespace EvbeDex.Events
{
	/// <summary>
	/// An event the program can fire (by number), with the category it is listed under and the conditions
	/// a hook may set on its arguments.
	/// </summary>
	[Serializable]
	public class Event
	{
		public int EventId;
		public string Guid = "";
		public string NameResourceId = "";
		public string CategoryResourceId = "";
		public EventRequirements Requirements = EventRequirements.None;
		public List<EventCondition> Conditions = new List<EventCondition>();

		public Event()
		{
		}

		public Event(int eventId, string guid, string nameResourceId, string categoryResourceId, EventRequirements requirements)
		{
			EventId = eventId;
			Guid = guid;
			NameResourceId = nameResourceId;
			CategoryResourceId = categoryResourceId;
			Requirements = requirements;
		}

		public Event Clone()
		{
			Event e = (Event)MemberwiseClone();
			e.Conditions = new List<EventCondition>(Conditions);
			return e;
		}
	}
}
