using System;
using System.Collections;
using EvbeDex.Common;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// Used to lookup a calendar to share with other webmail users
	/// </summary>
	[Serializable]
	public class CalendarLookup
	{
		/// <summary>
		/// The <see cref="Hashtable"/> that contains all available calendars
		/// </summary>
		public Hashtable Lookup = new Hashtable();

		/// <summary>
		/// Create a new CalendarLookup
		/// </summary>
		public CalendarLookup(){}
	}
}
