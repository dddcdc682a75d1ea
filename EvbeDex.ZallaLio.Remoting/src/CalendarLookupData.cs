using System;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// Represents a specific calendar available on the server.
	/// </summary>
	[Serializable]
	public class CalendarLookupData
	{
		/// <summary>
		/// The guid assigned to this calendar entry
		/// </summary>
		public string guid = "";
		/// <summary>
		/// The username of the owner of this calendar
		/// </summary>
		public string userName = "";
		/// <summary>
		/// The password of the owner of this calendar
		/// </summary>
		public string password = "";
		/// <summary>
		/// The name of the calendar
		/// </summary>
		public string calendarName = "";
		/// <summary>
		/// If this is a share, this is the share owner
		/// </summary>
		public string shareOwner = "";

		/// <summary>
		/// The type of the calendar
		/// </summary>
		public string type = "";
		/// <summary>
		/// The date this calendar was last accessed
		/// </summary>
		public DateTime lastAccessed = DateTime.MinValue;

		/// <summary>
		/// Create a new CalendarLookupData
		/// </summary>
		public CalendarLookupData(){}
	}
}
