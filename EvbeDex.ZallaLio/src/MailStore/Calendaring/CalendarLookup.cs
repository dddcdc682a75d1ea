using System;
using System.Collections.Generic;
using System.IO;

namespace EvbeDex.ZallaLio.MailStore.Calendaring
{
	/// <summary>
	/// The calendars published for lookup by others (each with its guid, owner, name and
	/// password), kept in calendarLookup.xml of ConfigPath.
	/// </summary>
	public class CalendarLookup
	{
		private static object fileLock = new object();

		public string ConfigPath = "";
		public List<CalendarLookupData> Lookup = new List<CalendarLookupData>();

		private string FilePath { get { return Path.Combine(ConfigPath, "calendarLookup.xml"); } }

		/// <summary>
		/// Reads the lookup; a missing file gives an empty one.
		/// </summary>
		public void Load()
		{
			lock (fileLock)
				Lookup = new List<CalendarLookupData>(DataManager.LoadXml(FilePath, typeof(CalendarLookupData[])) as CalendarLookupData[] ?? new CalendarLookupData[0]);
		}

		public void Save()
		{
			lock (fileLock)
				DataManager.SaveXml(FilePath, Lookup.ToArray());
		}
	}
}
