/*
 * Holds one calendar lookup entry as serializable public fields. All strings default to empty, and
 * lastAccessed defaults to DateTime.MinValue.
 */
using System;

using EvbeDex.Common;
using EvbeDex.Common.Text;

namespace EvbeDex.ZallaLio.MailStore.Calendaring
{
    [Serializable]
    public class CalendarLookupData
    {
        public string guid = "";
        public string userName = "";
        public string password = "";
        public string calendarName = "";
        public string shareOwner = "";
        public string type = "";
        public DateTime lastAccessed = DateTime.MinValue;
    }
}
