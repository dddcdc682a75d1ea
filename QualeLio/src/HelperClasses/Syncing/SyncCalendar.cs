using System;
using System.Collections.Generic;
using System.Xml;
using EvbeDex.Standards.Calendaring;
using EvbeDex.ZallaLio.Remoting;

namespace QualeLio.HelperClasses.Syncing
{
    /// <summary>
    /// Syncs the user's calendar: each item is an event of the calendar, kept as its vCalendar text.
    /// </summary>
    public class SyncCalendar : SyncBase
    {
        public SyncCalendar(SyncML syncML, XmlDocument xmlRequest, bool incoming)
            : base(syncML, xmlRequest)
        {
            if (incoming)
                UserSession.CurrentCalSyncTimeUTC = DateTime.UtcNow;
            UserSession.LastCalSyncTimeUTC = UserSession.DeviceSettings.LastCalSyncTimeUTC;
        }

        private CalendarData Calendar()
        {
            return RemoteWrapper.GetCalendarEvents(MemberData, MemberData.domain, MemberData.userName, "");
        }

        private CalendarEventData Find(CalendarData calendar, string guid)
        {
            foreach (CalendarEventData ev in calendar.Events)
                if (ev.UID == guid)
                    return ev;
            return null;
        }

        /// <summary>
        /// A vCalendar (text/x-vcalendar, text/calendar) whose events take the server's guid.
        /// </summary>
        public override object ParseItem(string itemData, string type, string guid)
        {
            VCalendar cal = VCalendar.Parse(itemData);
            foreach (Event ev in cal.EventList)
                ev.UID = guid;
            CalendarEventData data = new CalendarEventData();
            data.UID = guid;
            data.Data = cal.ToString();
            return data;
        }

        public override bool ItemExists(string SMGuid)
        {
            return Find(Calendar(), SMGuid) != null;
        }

        public override bool AddItem(object item)
        {
            try
            {
                CalendarData calendar = Calendar();
                calendar.Events.Add(item);
                RemoteWrapper.UpdateCalendarEvents(MemberData, MemberData.domain, MemberData.userName, "", calendar);
                return true;
            }
            catch { return false; }
        }

        public override bool DeleteItem(string SMGuid)
        {
            try
            {
                CalendarData calendar = Calendar();
                CalendarEventData ev = Find(calendar, SMGuid);
                if (ev == null)
                    return false;
                calendar.Events.Remove(ev);
                RemoteWrapper.UpdateCalendarEvents(MemberData, MemberData.domain, MemberData.userName, "", calendar);
                return true;
            }
            catch { return false; }
        }

        public override string ContentType()
        {
            return UserSession.DeviceSettings.CalTX;
        }

        public override GuidType SyncType()
        {
            return GuidType.Calendar;
        }

        /// <summary>
        /// Events of the same summary starting at the same time.
        /// </summary>
        public override bool AlreadyExists(object item, out object[] match)
        {
            List<object> found = new List<object>();
            List<Event> events = VCalendar.Parse(((CalendarEventData)item).Data).EventList;
            if (events.Count > 0)
            {
                foreach (CalendarEventData ev in Calendar().Events)
                {
                    List<Event> other = VCalendar.Parse(ev.Data).EventList;
                    if (other.Count > 0 && other[0].Summary == events[0].Summary && other[0].DateStart.Date == events[0].DateStart.Date)
                        found.Add(ev);
                }
            }
            match = found.ToArray();
            return match.Length > 0;
        }

        public override string GetGuid(object item)
        {
            return ((CalendarEventData)item).UID;
        }

        public override bool ItemHasChanged(string guid)
        {
            CalendarEventData ev = Find(Calendar(), guid);
            return ev != null && LastSyncTime() < ev.LastModifiedUTC && ev.LastModifiedUTC < CurrentSyncTime();
        }

        public override string ConvertItemToXml(object item)
        {
            return ((CalendarEventData)item).Data;
        }

        public override Dictionary<object, DateTime> GetListOfItems()
        {
            Dictionary<object, DateTime> items = new Dictionary<object, DateTime>();
            foreach (CalendarEventData ev in Calendar().Events)
                items[ev] = ev.LastModifiedUTC;
            return items;
        }

        public override DateTime CurrentSyncTime()
        {
            return UserSession.CurrentCalSyncTimeUTC;
        }

        public override DateTime LastSyncTime()
        {
            return UserSession.LastCalSyncTimeUTC;
        }

        public override void UpdateLastSyncTime()
        {
            UserSession.LastCalSyncTimeUTC = UserSession.CurrentCalSyncTimeUTC;
            UserSession.DeviceSettings.LastCalSyncTimeUTC = UserSession.CurrentCalSyncTimeUTC;
        }
    }
}
