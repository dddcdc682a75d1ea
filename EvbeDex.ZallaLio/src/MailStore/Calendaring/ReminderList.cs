using System;
using System.Collections;
using System.Collections.Generic;

namespace EvbeDex.ZallaLio.MailStore.Calendaring
{
	/// <summary>
	/// The active reminders of a calendar or task list (item UID to alert time) as their files
	/// hold them, each "uid|ticks".
	/// </summary>
	public static class ReminderList
	{
		public static string[] ToStrings(Hashtable reminders)
		{
			List<string> list = new List<string>();
			foreach (DictionaryEntry entry in reminders)
				if (entry.Value is DateTime)
					list.Add(entry.Key + "|" + ((DateTime)entry.Value).Ticks);
			return list.ToArray();
		}

		public static Hashtable FromStrings(string[] list)
		{
			Hashtable reminders = new Hashtable();
			if (list != null)
				foreach (string entry in list)
				{
					int bar = entry.LastIndexOf('|');
					long ticks;
					if (bar > 0 && long.TryParse(entry.Substring(bar + 1), out ticks))
						reminders[entry.Substring(0, bar)] = new DateTime(ticks);
				}
			return reminders;
		}
	}
}
