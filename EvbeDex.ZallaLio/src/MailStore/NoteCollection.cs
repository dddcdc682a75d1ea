using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using EvbeDex.ZallaLio.MailStore.Sharing;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// A user's notes and the users and groups they are shared with, kept in the user's notes.xml.
	/// Shares are stored as "G|id|permission" (group) or "U|id|permission" (user).
	/// </summary>
	public class NoteCollection
	{
		public List<Note> noteList = new List<Note>();
		public List<string> shareList = new List<string>();

		[XmlIgnore]
		public Note[] Notes
		{
			get { lock (noteList) return noteList.ToArray(); }
		}

		public Note GetNote(string guid)
		{
			lock (noteList)
				foreach (Note note in noteList)
					if (note.guid == guid)
						return note;
			return null;
		}

		public void AddNote(Note note)
		{
			lock (noteList)
				noteList.Add(note);
		}

		/// <summary>
		/// Replaces the note with the same guid; an unknown guid changes nothing.
		/// </summary>
		public void UpdateNote(Note note)
		{
			lock (noteList)
				for (int i = 0; i < noteList.Count; i++)
					if (noteList[i].guid == note.guid)
						noteList[i] = note;
		}

		public void RemoveNote(string guid)
		{
			lock (noteList)
				noteList.RemoveAll(delegate(Note n) { return n.guid == guid; });
		}

		[XmlIgnore]
		public Share[] Shares
		{
			get
			{
				List<Share> shares = new List<Share>();
				lock (shareList)
					foreach (string entry in shareList)
					{
						string[] parts = entry.Split(new char[] { '|' }, 3);
						if (parts.Length == 3)
							shares.Add(new Share(parts[1], parts[0] == "G", (SharingPermission)Enum.Parse(typeof(SharingPermission), parts[2])));
					}
				return shares.ToArray();
			}
		}

		/// <summary>
		/// Adds a share, replacing one with the same id.
		/// </summary>
		public void AddShare(Share share)
		{
			RemoveShare(share.ID);
			lock (shareList)
				shareList.Add((share.IsShareuserUserGroup ? "G|" : "U|") + share.ID + "|" + share.Permission);
		}

		public void RemoveShare(string id)
		{
			lock (shareList)
				shareList.RemoveAll(delegate(string entry) { string[] parts = entry.Split('|'); return parts.Length == 3 && string.Equals(parts[1], id, StringComparison.OrdinalIgnoreCase); });
		}
	}
}
