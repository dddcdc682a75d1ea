using System;
using System.Collections.Generic;
using System.Xml;
using EvbeDex.ZallaLio.Remoting;

namespace QualeLio.HelperClasses.Syncing
{
    /// <summary>
    /// Syncs the user's notes: each item is a note, sent as plain text or as a vNote.
    /// </summary>
    public class SyncNote : SyncBase
    {
        public SyncNote(SyncML syncML, XmlDocument xmlRequest, bool incoming)
            : base(syncML, xmlRequest)
        {
            if (incoming)
                UserSession.CurrentNoteSyncTimeUTC = DateTime.UtcNow;
            UserSession.LastNoteSyncTimeUTC = UserSession.DeviceSettings.LastNoteSyncTimeUTC;
        }

        private NoteData[] Notes()
        {
            return RemoteWrapper.GetNotes(MemberData, MemberData.EmailAddress);
        }

        private NoteData Find(string guid)
        {
            foreach (NoteData note in Notes())
                if (note.guid == guid)
                    return note;
            return null;
        }

        /// <summary>
        /// Plain text, or a vNote whose BODY (with \n for line breaks) is the text.
        /// </summary>
        public override object ParseItem(string itemData, string type, string guid)
        {
            NoteData note = new NoteData();
            note.guid = guid;
            note.text = itemData;
            if (itemData.TrimStart().StartsWith("BEGIN:VNOTE", StringComparison.OrdinalIgnoreCase))
            {
                note.text = "";
                foreach (string line in itemData.Replace("\r\n ", "").Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    if (line.StartsWith("BODY", StringComparison.OrdinalIgnoreCase) && line.IndexOf(':') > 0)
                        note.text = line.Substring(line.IndexOf(':') + 1).Replace("\\n", "\n").Replace("\\,", ",").Replace("\\;", ";");
                }
            }
            return note;
        }

        public override bool ItemExists(string SMGuid)
        {
            return Find(SMGuid) != null;
        }

        public override bool AddItem(object item)
        {
            try
            {
                RemoteWrapper.AddNote(MemberData, MemberData.EmailAddress, (NoteData)item);
                return true;
            }
            catch { return false; }
        }

        public override bool DeleteItem(string SMGuid)
        {
            try
            {
                RemoteWrapper.RemoveNote(MemberData, MemberData.EmailAddress, SMGuid);
                return true;
            }
            catch { return false; }
        }

        public override string ContentType()
        {
            return UserSession.DeviceSettings.NoteTX;
        }

        public override GuidType SyncType()
        {
            return GuidType.Note;
        }

        /// <summary>
        /// Notes of the same text.
        /// </summary>
        public override bool AlreadyExists(object item, out object[] match)
        {
            List<object> found = new List<object>();
            foreach (NoteData note in Notes())
                if (note.text == ((NoteData)item).text)
                    found.Add(note);
            match = found.ToArray();
            return match.Length > 0;
        }

        public override string GetGuid(object item)
        {
            return ((NoteData)item).guid;
        }

        public override bool ItemHasChanged(string guid)
        {
            NoteData note = Find(guid);
            return note != null && LastSyncTime() < note.LastModifiedUTC && note.LastModifiedUTC < CurrentSyncTime();
        }

        public override string ConvertItemToXml(object item)
        {
            string text = ((NoteData)item).text;
            if (ContentType() == "text/x-vnote")
                return "BEGIN:VNOTE\r\nVERSION:1.1\r\nBODY:" + text.Replace("\r\n", "\n").Replace("\n", "\\n") + "\r\nEND:VNOTE\r\n";
            return text;
        }

        public override Dictionary<object, DateTime> GetListOfItems()
        {
            Dictionary<object, DateTime> items = new Dictionary<object, DateTime>();
            foreach (NoteData note in Notes())
                items[note] = note.LastModifiedUTC;
            return items;
        }

        public override DateTime CurrentSyncTime()
        {
            return UserSession.CurrentNoteSyncTimeUTC;
        }

        public override DateTime LastSyncTime()
        {
            return UserSession.LastNoteSyncTimeUTC;
        }

        public override void UpdateLastSyncTime()
        {
            UserSession.LastNoteSyncTimeUTC = UserSession.CurrentNoteSyncTimeUTC;
            UserSession.DeviceSettings.LastNoteSyncTimeUTC = UserSession.CurrentNoteSyncTimeUTC;
        }
    }
}
