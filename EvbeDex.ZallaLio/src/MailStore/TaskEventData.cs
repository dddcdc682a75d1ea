using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// One task of a user's task list, kept as its iCalendar text.
	/// </summary>
	[Serializable]
	public class TaskEventData
	{
		public string UID = "";
		public string Data = "";
		public int DataVersion = 0;
		public DateTime LastModifiedUTC = DateTime.UtcNow;
		public DateTime NextEvent = DateTime.MinValue;
	}
}
