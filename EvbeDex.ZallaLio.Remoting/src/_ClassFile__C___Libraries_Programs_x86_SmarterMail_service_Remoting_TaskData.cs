/*
 * Serializable task list holding raw event records and a cache of their parsed forms.
 * ParseAllEvents turns each TaskEventData's Data text into a calendar object with VCalendar.Parse,
 * appends it to ParsedEvents and then sets Parsed. TaskEventData tracks edits to its text through
 * a hash: assigning Data marks the record changed, and when new text replaces text that was hashed
 * before, it raises DataVersion and the modification time.
 */
namespace EvbeDex.ZallaLio.Remoting {
    using EvbeDex.Common;
    using EvbeDex.ZallaLio.Remoting.Switches;
    using EvbeDex.Standards.Calendaring;
    using System;
    using System.Collections;

    [Serializable]
    public class TaskData : IRename, IShare, IDelete {
        /// <summary>
        /// Nothing in the class assigns these three, so rename, share and delete stay enabled on
        /// every instance.
        /// </summary>
        private bool m_RenamingEnabled = true;
        private bool m_SharingEnabled = true;
        private bool m_DeletingEnabled = true;

        public string Name = "";
        /// <summary>
        /// Untyped list; ParseAllEvents casts each item to TaskEventData, so an item of any other
        /// type throws InvalidCastException there.
        /// </summary>
        public ArrayList Events = new ArrayList();
        public Hashtable ActiveReminders = new Hashtable();
        public DateTime LastReminderCheck = DateTime.MinValue;

        public ArrayList ParsedEvents = new ArrayList();
        private bool parsed = false;

        #region IRename, IShare, IDelete
        public bool RenamingEnabled {
            get { return m_RenamingEnabled; }
        }
        public bool SharingEnabled {
            get { return m_SharingEnabled; }
        }
        public bool DeletingEnabled {
            get { return m_DeletingEnabled; }
        }
        #endregion

        public bool Parsed { get { return parsed; } }
        
        /// <summary>
        /// ParsedEvents is not cleared first, so each call appends another full set, and events
        /// added after a call are parsed only by a later call.
        /// </summary>
        public void ParseAllEvents() {
            foreach (TaskEventData dataObject in Events) {
                ParsedEvents.Add(VCalendar.Parse(dataObject.Data));
            }
            parsed = true;
        }
        
        public TaskData() {
        }
    }

    [Serializable]
    public class TaskEventData {
        public string UID;
        private string _data;
        /// <summary>
        /// 0 means no hash has been recorded yet, so the first assignment of Data stores a hash
        /// without changing DataVersion.
        /// </summary>
        public int DataHash = 0;
        public int DataVersion = 0;
        public DateTime NextEvent = DateTime.MinValue;

        public string Data {
            get { return _data; }
            set {
                // Changed is set on every assignment, even when the text is identical.
                Changed = true;
                int newHash = TextHelper.HashString(value);

                // Example: the first set stores hash H1 with DataVersion 0; setting different text
                // gives H2, so DataVersion becomes 1 and LastModifiedUTC is updated; setting the
                // same text again changes neither. If a text hashes to 0, the next change after it
                // is not counted.
                if (DataHash != 0 && newHash != DataHash) {
                    DataVersion ++;
                    LastModifiedUTC = DateTime.UtcNow;
                }
                DataHash = newHash;
                _data = value;
            }
        }
        // Flag for the framework to mark if this object needs to be saved.  Should be reset
        // after the object is saved
        public bool Changed = true;
        /// <summary>
        /// Set at construction and updated only when Data is replaced by text with a different
        /// hash.
        /// </summary>
        public DateTime LastModifiedUTC = DateTime.UtcNow;
    }
}
