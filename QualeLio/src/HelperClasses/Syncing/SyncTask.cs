using System;
using System.Collections.Generic;
using System.Xml;
using EvbeDex.Standards.Calendaring;
using EvbeDex.ZallaLio.Remoting;

namespace QualeLio.HelperClasses.Syncing
{
    /// <summary>
    /// Syncs the user's tasks: each item is a to-do of the task list, kept as its vCalendar text.
    /// </summary>
    public class SyncTask : SyncBase
    {
        public SyncTask(SyncML syncML, XmlDocument xmlRequest, bool incoming)
            : base(syncML, xmlRequest)
        {
            if (incoming)
                UserSession.CurrentTaskSyncTimeUTC = DateTime.UtcNow;
            UserSession.LastTaskSyncTimeUTC = UserSession.DeviceSettings.LastTaskSyncTimeUTC;
        }

        private TaskData Tasks()
        {
            return RemoteWrapper.GetTasks(MemberData, MemberData.domain, MemberData.userName, "");
        }

        private TaskEventData Find(TaskData tasks, string guid)
        {
            foreach (TaskEventData ev in tasks.Events)
                if (ev.UID == guid)
                    return ev;
            return null;
        }

        /// <summary>
        /// A vCalendar (text/x-vcalendar, text/calendar) whose to-dos take the server's guid.
        /// </summary>
        public override object ParseItem(string itemData, string type, string guid)
        {
            VCalendar cal = VCalendar.Parse(itemData);
            foreach (Todo ev in cal.TodoList)
                ev.UID = guid;
            TaskEventData data = new TaskEventData();
            data.UID = guid;
            data.Data = cal.ToString();
            return data;
        }

        public override bool ItemExists(string SMGuid)
        {
            return Find(Tasks(), SMGuid) != null;
        }

        public override bool AddItem(object item)
        {
            try
            {
                TaskData tasks = Tasks();
                tasks.Events.Add(item);
                RemoteWrapper.UpdateTasks(MemberData, MemberData.domain, MemberData.userName, "", tasks);
                return true;
            }
            catch { return false; }
        }

        public override bool DeleteItem(string SMGuid)
        {
            try
            {
                TaskData tasks = Tasks();
                TaskEventData ev = Find(tasks, SMGuid);
                if (ev == null)
                    return false;
                tasks.Events.Remove(ev);
                RemoteWrapper.UpdateTasks(MemberData, MemberData.domain, MemberData.userName, "", tasks);
                return true;
            }
            catch { return false; }
        }

        public override string ContentType()
        {
            return UserSession.DeviceSettings.TaskTX;
        }

        public override GuidType SyncType()
        {
            return GuidType.Task;
        }

        /// <summary>
        /// To-dos of the same summary starting at the same time.
        /// </summary>
        public override bool AlreadyExists(object item, out object[] match)
        {
            List<object> found = new List<object>();
            List<Todo> events = VCalendar.Parse(((TaskEventData)item).Data).TodoList;
            if (events.Count > 0)
            {
                foreach (TaskEventData ev in Tasks().Events)
                {
                    List<Todo> other = VCalendar.Parse(ev.Data).TodoList;
                    if (other.Count > 0 && other[0].Summary == events[0].Summary && other[0].DateStart.Date == events[0].DateStart.Date)
                        found.Add(ev);
                }
            }
            match = found.ToArray();
            return match.Length > 0;
        }

        public override string GetGuid(object item)
        {
            return ((TaskEventData)item).UID;
        }

        public override bool ItemHasChanged(string guid)
        {
            TaskEventData ev = Find(Tasks(), guid);
            return ev != null && LastSyncTime() < ev.LastModifiedUTC && ev.LastModifiedUTC < CurrentSyncTime();
        }

        public override string ConvertItemToXml(object item)
        {
            return ((TaskEventData)item).Data;
        }

        public override Dictionary<object, DateTime> GetListOfItems()
        {
            Dictionary<object, DateTime> items = new Dictionary<object, DateTime>();
            foreach (TaskEventData ev in Tasks().Events)
                items[ev] = ev.LastModifiedUTC;
            return items;
        }

        public override DateTime CurrentSyncTime()
        {
            return UserSession.CurrentTaskSyncTimeUTC;
        }

        public override DateTime LastSyncTime()
        {
            return UserSession.LastTaskSyncTimeUTC;
        }

        public override void UpdateLastSyncTime()
        {
            UserSession.LastTaskSyncTimeUTC = UserSession.CurrentTaskSyncTimeUTC;
            UserSession.DeviceSettings.LastTaskSyncTimeUTC = UserSession.CurrentTaskSyncTimeUTC;
        }
    }
}
