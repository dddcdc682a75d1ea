using System;
using System.Collections.Generic;
using EvbeDex.ZallaLio.MailStore;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// Builds the folder tree of a mailbox for the web interface: each folder with its counts and
	/// its subfolders. A level that is only a parent of other folders comes as a NoSelect folder.
	/// </summary>
	public class FolderBuilder
	{
		/// <summary>
		/// The top-level folders, Inbox first, then by name. Folder.Path is the full name with
		/// levels joined by separator, Folder.Name the last level.
		/// </summary>
		public Folder[] BuildFolderList(MailboxManager manager, char separator)
		{
			List<Folder> top = new List<Folder>();
			Dictionary<string, Folder> byPath = new Dictionary<string, Folder>(StringComparer.OrdinalIgnoreCase);
			Dictionary<Folder, List<Folder>> children = new Dictionary<Folder, List<Folder>>();

			foreach (MailboxInfo info in manager.MailboxNames)
			{
				string[] levels = info.name.Split('\\', '/');
				Folder parent = null;
				for (int i = 0; i < levels.Length; i++)
				{
					string path = String.Join(separator.ToString(), levels, 0, i + 1);
					Folder folder;
					if (!byPath.TryGetValue(path, out folder))
					{
						folder = new Folder(levels[i], 0, 0, path);
						folder.NoSelect = true;
						byPath[path] = folder;
						children[folder] = new List<Folder>();
						if (parent == null)
							top.Add(folder);
						else
							children[parent].Add(folder);
					}
					parent = folder;
				}

				Mailbox mailbox = manager.GetMailbox(info.name);
				if (mailbox != null)
				{
					Folder filled = Fill(mailbox, levels[levels.Length - 1], parent.Path);
					Replace(parent, filled, top, children, byPath);
				}
			}

			foreach (KeyValuePair<Folder, List<Folder>> entry in children)
			{
				entry.Value.Sort(CompareFolders);
				entry.Key.SubFolders = entry.Value.ToArray();
			}
			top.Sort(CompareFolders);
			return top.ToArray();
		}

		private static Folder Fill(Mailbox mailbox, string name, string path)
		{
			int recent = mailbox.GetRecentCount();
			Folder folder = new Folder(name, mailbox.UidValidityValue, mailbox.Size, path);
			folder.IsMarked = recent > 0;
			folder.Recent = recent;
			folder.UnRead = mailbox.GetUnseenCount();
			folder.TotalMessages = mailbox.MessageArr.Count;

			// the standard folders cannot be renamed, and the Inbox not deleted
			switch (path.ToLowerInvariant())
			{
				case "inbox":
					folder.SetSwitches(false, false, true);
					break;
				case "deleted items":
				case "trash":
				case "drafts":
				case "junk e-mail":
				case "sent items":
					folder.SetSwitches(false, true, true);
					break;
			}
			return folder;
		}

		private static void Replace(Folder old, Folder filled, List<Folder> top, Dictionary<Folder, List<Folder>> children, Dictionary<string, Folder> byPath)
		{
			int index = top.IndexOf(old);
			if (index != -1)
				top[index] = filled;
			foreach (List<Folder> list in children.Values)
			{
				index = list.IndexOf(old);
				if (index != -1)
					list[index] = filled;
			}
			children[filled] = children[old];
			children.Remove(old);
			byPath[old.Path] = filled;
		}

		private static int CompareFolders(Folder a, Folder b)
		{
			bool aInbox = String.Compare(a.Path, "inbox", true) == 0;
			bool bInbox = String.Compare(b.Path, "inbox", true) == 0;
			if (aInbox != bInbox)
				return aInbox ? -1 : 1;
			return String.Compare(a.Name, b.Name, StringComparison.OrdinalIgnoreCase);
		}
	}
}
