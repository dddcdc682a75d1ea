using System;
using EvbeDex.ZallaLio.Remoting.Switches;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// A mail folder of a user's mailbox with its counts, as the folder lists show it.
	/// </summary>
	[Serializable]
	public class Folder : IRename, IDelete, IShare, IComparable
	{
		/// <summary>
		/// A folder with no name, standing for a mailbox that could not be read.
		/// </summary>
		public static Folder Empty = new Folder("", 0, 0, "");

		private string m_name;
		private uint m_uidValidityValue;
		private long m_size;
		private string m_path;
		private bool m_renamingEnabled = true;
		private bool m_deletingEnabled = true;
		private bool m_sharingEnabled = true;
		private Folder[] m_subFolders = new Folder[0];

		public bool IsMarked;
		public bool IsSubscribed;
		public bool NoSelect;
		public int Recent;
		public int UnRead;
		public int TotalMessages;

		public Folder(string name, uint uidValidityValue, long size, string path)
		{
			m_name = name;
			m_uidValidityValue = uidValidityValue;
			m_size = size;
			m_path = path;
		}

		public string Name
		{
			get { return m_name; }
			set { m_name = value; }
		}

		/// <summary>
		/// The full name of the folder; the name itself where no path was given.
		/// </summary>
		public string Path
		{
			get { return string.IsNullOrEmpty(m_path) ? m_name : m_path; }
			set { m_path = value; }
		}

		public uint UidValidityValue
		{
			get { return m_uidValidityValue; }
		}

		/// <summary>
		/// Size of the folder's messages in bytes.
		/// </summary>
		public long Size
		{
			get { return m_size; }
		}

		public Folder[] SubFolders
		{
			get { return m_subFolders; }
			set { m_subFolders = value ?? new Folder[0]; }
		}

		/// <summary>
		/// The name shown to the user: a standard folder (Inbox, Sent Items, Deleted Items,
		/// Drafts, Junk E-Mail) at the start of the name is given in the user's language.
		/// </summary>
		public string TranslatedName
		{
			get
			{
				if (m_name == null)
					return m_name;
				int slash = m_name.IndexOf('\\');
				string first = slash < 0 ? m_name : m_name.Substring(0, slash);
				string key = null;
				switch (first.ToLowerInvariant())
				{
					case "inbox": key = "@Inbox"; break;
					case "sent items": key = "@SentItems"; break;
					case "deleted items": key = "@DeletedItems"; break;
					case "drafts": key = "@Drafts"; break;
					case "junk e-mail": key = "@JunkEmail"; break;
				}
				if (key == null)
					return m_name;
				string translated = EvbeDex.Common.ResourceManager.GetGlobalResourceStringNoReplaceIfNotPresent(key);
				if (string.IsNullOrEmpty(translated) || translated == key)
					return m_name;
				return slash < 0 ? translated : translated + m_name.Substring(slash);
			}
		}

		public bool RenamingEnabled
		{
			get { return m_renamingEnabled; }
		}

		public bool DeletingEnabled
		{
			get { return m_deletingEnabled; }
		}

		public bool SharingEnabled
		{
			get { return m_sharingEnabled; }
		}

		/// <summary>
		/// Sets what the user may do with the folder.
		/// </summary>
		public void SetSwitches(bool renamingEnabled, bool deletingEnabled, bool sharingEnabled)
		{
			m_renamingEnabled = renamingEnabled;
			m_deletingEnabled = deletingEnabled;
			m_sharingEnabled = sharingEnabled;
		}

		public override string ToString()
		{
			return Path;
		}

		/// <summary>
		/// Folder lists are sorted by path, letter case aside.
		/// </summary>
		public int CompareTo(object obj)
		{
			return string.Compare(Path, ((Folder)obj).Path, StringComparison.OrdinalIgnoreCase);
		}
	}
}
