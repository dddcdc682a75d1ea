using System;

namespace EvbeDex.ZallaLio.MailStore.Calendaring
{
	/// <summary>
	/// One event of a user's calendar, kept as its iCalendar text.
	/// </summary>
	[Serializable]
	public class CalendarEventData
	{
		public string UID = "";
		public string Data = "";
		public string Accepted;
		public int DataVersion = 0;
		public DateTime LastModifiedUTC = DateTime.UtcNow;
		public DateTime NextEvent = DateTime.UtcNow;
	}
}
