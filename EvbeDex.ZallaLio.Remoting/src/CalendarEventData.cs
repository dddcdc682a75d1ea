/*
 * Holds one calendar event as raw calendar text with change tracking; GetVCalendar parses the
 * stored text afresh on every call.
 */
using System;
using EvbeDex.Common;
using EvbeDex.Standards.Calendaring;

namespace EvbeDex.ZallaLio.Remoting
{
	[Serializable()]
	public class CalendarEventData
	{
		public string UID;

		private string _data;

		public string Data
		{
			get { return _data; }
			set
			{
                this.Changed = true;
                    
				int newHash = TextHelper.HashString(value);
				// A zero DataHash means no text has been hashed yet, so the first assignment sets
				// the hash without bumping DataVersion; assigning identical text leaves the
				// version alone but still sets Changed.
				if (DataHash != 0 && newHash != DataHash)
				{
					DataVersion++;
					LastModifiedUTC = DateTime.UtcNow;
				} // end if

				DataHash = newHash;
				_data = value;
			} // end set
		} // end property

		public int DataHash = 0;

		public int DataVersion = 0;

		public string Accepted;

        public bool Changed = true;

        public DateTime LastModifiedUTC = DateTime.UtcNow;

        public DateTime NextEvent = DateTime.UtcNow;

		public VCalendar GetVCalendar()
		{
			return VCalendar.Parse(Data);
		} // end method
	} // end CalendarEvent
}
