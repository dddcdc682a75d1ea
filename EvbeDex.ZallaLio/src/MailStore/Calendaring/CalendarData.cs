using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using EvbeDex.ZallaLio.MailStore.Sharing;

namespace EvbeDex.ZallaLio.MailStore.Calendaring
{
	/// <summary>
	/// A user's calendar: its events, the reminders now showing (event UID to alert time) and the
	/// users and groups it is shared with, kept in a file of the user's folder (see
	/// User.GetCalendarEventList). Shares are stored as "G|id|permission" or "U|id|permission".
	/// </summary>
	public class CalendarData
	{
		[XmlIgnore]
		public string FilePath = "";

		public string Name = "";
		public DateTime LastReminderCheck = DateTime.MinValue;

		[XmlArrayItem(typeof(CalendarEventData))]
		public ArrayList Events = new ArrayList();

		[XmlIgnore]
		public Hashtable ActiveReminders = new Hashtable();

		public List<string> shareList = new List<string>();

		/// <summary>
		/// ActiveReminders as the file holds them, each "uid|ticks".
		/// </summary>
		public string[] Reminders
		{
			get { return ReminderList.ToStrings(ActiveReminders); }
			set { ActiveReminders = ReminderList.FromStrings(value); }
		}

		[XmlIgnore]
		public Share[] Shares { get { return ShareList.ToShares(shareList); } }

		/// <summary>
		/// Adds a share, replacing one with the same id.
		/// </summary>
		public void AddShare(Share share) { ShareList.Add(shareList, share); }

		public void RemoveShare(string id) { ShareList.Remove(shareList, id); }

		public void Save()
		{
			lock (this)
				DataManager.SaveXml(FilePath, this);
		}
	}
}
