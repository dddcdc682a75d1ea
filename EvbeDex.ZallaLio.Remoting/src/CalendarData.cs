using System;
using System.Web;
using System.Collections;
using EvbeDex.Common;
using EvbeDex.Standards.Calendaring;
using EvbeDex.ZallaLio.Remoting.Switches;
 
namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// Represents a user calendar
	/// </summary>
	[Serializable]
	public class CalendarData : IRename, IShare, IDelete
	{
		private bool m_RenamingEnabled = true;
		private bool m_SharingEnabled = true;
		private bool m_DeletingEnabled = true;

		private bool parsed = false;

		/// <summary>
		/// Determines if this calendar is currently capable of being renamed
		/// </summary>
		public bool RenamingEnabled
		{
			get { return m_RenamingEnabled; }
		}
		
		/// <summary>
		/// Determines if this calendar is currently capable of being shared
		/// </summary>
		public bool SharingEnabled
		{
			get { return m_SharingEnabled; }
		}

		/// <summary>
		/// Determines if this calendar is currently capable of being deleted
		/// </summary>
		public bool DeletingEnabled
		{
			get { return m_DeletingEnabled; }
		}

		/// <summary>
		/// Gets an arraylist of all events in this calendar as a parsed <see cref="VCalendar"/>
		/// </summary>
		public ArrayList ParsedEvents
		{
			get
			{
				ArrayList al = new ArrayList();
				VCalendar cal;

				foreach(CalendarEventData ec in Events)
				{
					// An event is parsed again only when it is marked Changed or has no cached
					// entry, and both cases store the result and clear Changed so the next read
					// uses the cache.
					if(ec.Changed || parsedHT[ec.UID] == null)
					{
						// Each event needs a UID; a null UID would make the Hashtable lookup above
						// throw.
						cal = VCalendar.Parse(ec.Data);
						al.Add(cal);
						parsedHT[ec.UID] = cal;
						ec.Changed = false;
					}
					else
						al.Add(parsedHT[ec.UID]);
				}
				return al;
			}
		}

		/// <summary>
		/// Determines if this calendar is completely parsed
		/// </summary>
		public bool Parsed
		{
			get { return parsed; }
		}

		/// <summary>
		/// Marks the calendar as parsed
		/// </summary>
		public void ParseAllEvents()
		{
			// This only sets the flag; no event is parsed here.
			parsed = true;
		}

		/// <summary>
		/// The name of the calendar
		/// </summary>
		public string Name = "";
		
		/// <summary>
		/// The last checked time for reminders
		/// </summary>
		public DateTime LastReminderCheck = DateTime.MinValue;
		
		/// <summary>
		/// Contains all of the plain text events
		/// </summary>
		public ArrayList Events = new ArrayList();

		/// <summary>
		/// Stores alarms that are currently active against a MEETING_REMINDER tag
		/// </summary>
		public Hashtable ActiveReminders = new Hashtable();
		
		/// <summary>
		/// Holds the parsed VCALENDAR objects indexed by VEVENT UID keys
		/// </summary>
		public Hashtable parsedHT = new Hashtable();
	}
}
