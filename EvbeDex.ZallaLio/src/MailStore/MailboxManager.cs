using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// The folders of one account. Folder names use '\' between levels ("A\B"; '/' is read
	/// as '\' too). Each folder is a directory under the account's Mail directory ("A\B" is
	/// Mail/A/B) holding the folder's mailbox.cfg index and group files.
	/// Subscriptions are kept one name a line in Mail/subscriptions.txt. Sessions and deliveries
	/// hold the manager by id through RequestAccess and ReleaseAccess.
	/// </summary>
	public class MailboxManager
	{
		private const string InboxName = "Inbox";

		private string address;
		private string rootDirectory;
		private string mailDirectory;
		private Dictionary<string, Mailbox> mailboxes = new Dictionary<string, Mailbox>(StringComparer.OrdinalIgnoreCase);
		private List<MailboxInfo> mailboxNames = new List<MailboxInfo>();
		private ArrayList subscribedList = new ArrayList();
		private Dictionary<string, bool> sessions = new Dictionary<string, bool>();
		private List<string> checkedIn = new List<string>();

		/// <summary>
		/// Raised to ask the sessions holding this manager to check in.
		/// </summary>
		public event SessionPingDelegate sessionPingEvent;

		/// <summary>
		/// Raised with the account's address and the bytes of all its folders when a folder's size changes.
		/// </summary>
		public event MailboxSizeUpdateDelegate sizeUpdateEvent;

		/// <summary>
		/// Opens the folders found under rootDirectory/Mail, creating the Inbox when missing.
		/// </summary>
		public MailboxManager(string address, string rootDirectory)
		{
			this.address = address;
			this.rootDirectory = rootDirectory;
			this.mailDirectory = Path.Combine(rootDirectory, "Mail");

			Directory.CreateDirectory(mailDirectory);
			LoadNames();
			LoadSubscriptions();

			if (GetMailbox(InboxName) == null)
				CreateMailbox(InboxName);
		}

		public List<MailboxInfo> MailboxNames
		{
			get
			{
				lock (mailboxNames)
					return new List<MailboxInfo>(mailboxNames);
			}
		}

		public ArrayList SubscribedList
		{
			get { return subscribedList; }
		}

		public Mailbox Inbox
		{
			get { return GetMailbox(InboxName); }
		}

		/// <summary>
		/// Bytes held by all folders.
		/// </summary>
		public long Size
		{
			get
			{
				long size = 0;
				foreach (MailboxInfo info in MailboxNames)
				{
					Mailbox mailbox = GetMailbox(info.name);
					if (mailbox != null)
						size += mailbox.Size;
				}
				return size;
			}
		}

		#region folders

		/// <summary>
		/// The folder of that name in any case, or null when there is none.
		/// </summary>
		public Mailbox GetMailbox(string name)
		{
			string existing = FindName(name);
			if (existing == null)
				return null;

			lock (mailboxes)
			{
				Mailbox mailbox;
				if (!mailboxes.TryGetValue(existing, out mailbox))
				{
					mailbox = Mailbox.Get(FolderPath(existing), existing);
					if (mailbox != null)
					{
						mailboxes[existing] = mailbox;
						mailbox.sizeUpdateEvent += MailboxSizeUpdated;
					}
				}
				return mailbox;
			}
		}

		/// <summary>
		/// Returns false when the folder already exists or the name is empty.
		/// </summary>
		public bool CreateMailbox(string name)
		{
			name = CleanName(name);
			if (name.Length == 0 || FindName(name) != null)
				return false;

			Mailbox mailbox;
			Mailbox.Create(FolderPath(name), name, out mailbox);

			// a new folder starts its UIDVALIDITY from the clock, so it is never 0 and a folder
			// made again under an old name does not reuse the old value
			if (mailbox.UidValidityValue == 0)
			{
				mailbox.UidValidityValue = (uint)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
				mailbox.SaveState(true);
			}

			lock (mailboxes)
				mailboxes[name] = mailbox;
			mailbox.sizeUpdateEvent += MailboxSizeUpdated;
			lock (mailboxNames)
				mailboxNames.Add(new MailboxInfo(name));
			return true;
		}

		/// <summary>
		/// Deletes the folder with its messages; its subfolders stay. The Inbox cannot be deleted.
		/// </summary>
		public bool DeleteMailbox(string name, ref string rejectionInfo)
		{
			string existing = FindName(name);
			if (existing == null)
			{
				rejectionInfo = "mailbox does not exist";
				return false;
			}
			if (IsInbox(existing))
			{
				rejectionInfo = "the Inbox cannot be deleted";
				return false;
			}

			string path = FolderPath(existing);
			foreach (string file in Directory.GetFiles(path))
				File.Delete(file);
			if (Directory.GetDirectories(path).Length == 0)
				Directory.Delete(path);

			lock (mailboxes)
				mailboxes.Remove(existing);
			RemoveName(existing);
			Unsubscribe(existing, ref rejectionInfo);
			MailboxSizeUpdated(existing, 0);
			return true;
		}

		/// <summary>
		/// Renames a folder and the folders below it. The Inbox cannot be renamed and the new name
		/// must be free.
		/// </summary>
		public bool RenameMailbox(string oldName, string newName, ref string rejectionInfo)
		{
			string existing = FindName(oldName);
			newName = CleanName(newName);
			if (existing == null)
			{
				rejectionInfo = "mailbox does not exist";
				return false;
			}
			if (IsInbox(existing))
			{
				rejectionInfo = "the Inbox cannot be renamed";
				return false;
			}
			if (newName.Length == 0 || FindName(newName) != null)
			{
				rejectionInfo = "mailbox already exists";
				return false;
			}

			string newPath = FolderPath(newName);
			Directory.CreateDirectory(Path.GetDirectoryName(newPath));
			Directory.Move(FolderPath(existing), newPath);

			lock (mailboxes)
				mailboxes.Clear();
			LoadNames();

			for (int i = 0; i < subscribedList.Count; i++)
			{
				string subscribed = (string)subscribedList[i];
				if (String.Compare(subscribed, existing, true) == 0)
					subscribedList[i] = newName;
				else if (subscribed.StartsWith(existing + "\\", StringComparison.OrdinalIgnoreCase))
					subscribedList[i] = newName + subscribed.Substring(existing.Length);
			}
			SaveSubscriptions();
			return true;
		}

		public bool Subscribe(string name, ref string rejectionInfo)
		{
			string existing = FindName(name);
			if (existing == null)
			{
				rejectionInfo = "mailbox does not exist";
				return false;
			}

			lock (subscribedList)
			{
				if (IndexOfSubscription(existing) == -1)
					subscribedList.Add(existing);
			}
			SaveSubscriptions();
			return true;
		}

		public bool Unsubscribe(string name, ref string rejectionInfo)
		{
			lock (subscribedList)
			{
				int index = IndexOfSubscription(CleanName(name));
				if (index == -1)
				{
					rejectionInfo = "mailbox is not subscribed";
					return false;
				}
				subscribedList.RemoveAt(index);
			}
			SaveSubscriptions();
			return true;
		}

		#endregion

		#region messages

		/// <summary>
		/// Stores a message file into a folder. When the folder does not exist it is created if
		/// createFolder is set, otherwise the message goes to the Inbox.
		/// </summary>
		public bool AddMessage(string messagePath, string folder, MessageFlags flags, int size, bool createFolder)
		{
			Mailbox mailbox = GetTargetMailbox(folder, createFolder);
			return mailbox != null && mailbox.AddMessage(messagePath, flags, size);
		}

		/// <summary>
		/// Stores a message file as a new, recent message.
		/// </summary>
		public bool AddMessage(string messagePath, string folder, int size, bool createFolder)
		{
			return AddMessage(messagePath, folder, NewMessageFlags(), size, createFolder);
		}

		public bool AddMessage(string messagePath, string folder, int size)
		{
			return AddMessage(messagePath, folder, size, false);
		}

		/// <summary>
		/// Stores a message file with its header replaced by headerText.
		/// </summary>
		public bool AddMessage(string messagePath, string folder, int size, bool createFolder, ref string headerText)
		{
			Mailbox mailbox = GetTargetMailbox(folder, createFolder);
			return mailbox != null && mailbox.AddMessage(messagePath, NewMessageFlags(), size, ref headerText);
		}

		/// <summary>
		/// Stores message text as a new, recent message.
		/// </summary>
		public bool AddMessage(ref string messageText, string folder, bool createFolder)
		{
			Mailbox mailbox = GetTargetMailbox(folder, createFolder);
			if (mailbox == null)
				return false;

			mailbox.AddMessage(ref messageText, NewMessageFlags());
			return true;
		}

		private static MessageFlags NewMessageFlags()
		{
			return new MessageFlags(false, false, false, false, false, false, true);
		}

		private Mailbox GetTargetMailbox(string folder, bool createFolder)
		{
			Mailbox mailbox = GetMailbox(folder);
			if (mailbox == null && createFolder && CreateMailbox(folder))
				mailbox = GetMailbox(folder);
			if (mailbox == null)
				mailbox = Inbox;
			return mailbox;
		}

		#endregion

		#region access

		/// <summary>
		/// Registers a holder. An exclusive request is refused (Locked) while anyone else holds
		/// the manager, and any request is refused while another holds it exclusively. Before
		/// refusing, the holders are pinged, and those that do not check in are dropped as gone;
		/// a holder that is just letting go (a POP session that has sent its QUIT answer) is
		/// waited for up to three seconds.
		/// </summary>
		public MailboxAccessReplyType RequestAccess(string id, bool exclusive)
		{
			for (int attempt = 0; ; attempt++)
			{
				lock (sessions)
				{
					if (TryGrant(id, exclusive))
						return MailboxAccessReplyType.OK;
					checkedIn.Clear();
				}

				SessionPingDelegate ping = sessionPingEvent;
				if (ping != null)
					ping(this, new SessionPingEventArgs());

				lock (sessions)
				{
					foreach (string holder in new List<string>(sessions.Keys))
					{
						if (holder != id && !checkedIn.Contains(holder))
							sessions.Remove(holder);
					}
					if (TryGrant(id, exclusive))
						return MailboxAccessReplyType.OK;
				}

				if (attempt == 30)
					return MailboxAccessReplyType.Locked;
				System.Threading.Thread.Sleep(100);
			}
		}

		private bool TryGrant(string id, bool exclusive)
		{
			foreach (KeyValuePair<string, bool> holder in sessions)
			{
				if (holder.Key != id && (exclusive || holder.Value))
					return false;
			}
			sessions[id] = exclusive;
			return true;
		}

		public void ReleaseAccess(string id)
		{
			lock (sessions)
				sessions.Remove(id);
		}

		/// <summary>
		/// A holder answering a ping; it keeps its access.
		/// </summary>
		public void SessionCheckIn(string id)
		{
			lock (sessions)
				checkedIn.Add(id);
		}

		#endregion

		/// <summary>
		/// Writes every open folder's index and the subscriptions.
		/// </summary>
		public void Save()
		{
			foreach (Mailbox mailbox in OpenMailboxes())
				mailbox.SaveState(true);
			SaveSubscriptions();
		}

		public void FreeMemory()
		{
			foreach (Mailbox mailbox in OpenMailboxes())
				mailbox.FreeMemory();
		}

		/// <summary>
		/// Reads the folder list from disk again and rebuilds each folder's index from its files.
		/// </summary>
		public void Rebuild()
		{
			lock (mailboxes)
				mailboxes.Clear();
			LoadNames();

			foreach (MailboxInfo info in MailboxNames)
			{
				Mailbox mailbox = GetMailbox(info.name);
				if (mailbox != null)
					mailbox.Rebuild();
			}
		}

		#region helpers

		private void MailboxSizeUpdated(string name, long size)
		{
			MailboxSizeUpdateDelegate update = sizeUpdateEvent;
			if (update != null)
				update(address, Size);
		}

		private List<Mailbox> OpenMailboxes()
		{
			lock (mailboxes)
				return new List<Mailbox>(mailboxes.Values);
		}

		private static bool IsInbox(string name)
		{
			return String.Compare(name, InboxName, true) == 0;
		}

		private static string CleanName(string name)
		{
			return name.Replace('/', '\\').Trim().Trim('\\');
		}

		private string FolderPath(string name)
		{
			return Path.Combine(mailDirectory, name.Replace('\\', Path.DirectorySeparatorChar));
		}

		private string FindName(string name)
		{
			name = CleanName(name);
			lock (mailboxNames)
			{
				foreach (MailboxInfo info in mailboxNames)
				{
					if (String.Compare(info.name, name, true) == 0)
						return info.name;
				}
			}
			return null;
		}

		private void RemoveName(string name)
		{
			lock (mailboxNames)
				mailboxNames.RemoveAll(delegate(MailboxInfo info) { return info.name == name; });
		}

		/// <summary>
		/// Every directory under Mail that holds a mailbox.cfg is a folder.
		/// </summary>
		private void LoadNames()
		{
			List<MailboxInfo> names = new List<MailboxInfo>();
			foreach (string file in Directory.GetFiles(mailDirectory, "mailbox.cfg", SearchOption.AllDirectories))
			{
				string relative = Path.GetDirectoryName(file).Substring(mailDirectory.Length).Trim(Path.DirectorySeparatorChar);
				if (relative.Length > 0)
					names.Add(new MailboxInfo(relative.Replace(Path.DirectorySeparatorChar, '\\')));
			}
			names.Sort(delegate(MailboxInfo a, MailboxInfo b) { return String.Compare(a.name, b.name, StringComparison.OrdinalIgnoreCase); });

			lock (mailboxNames)
			{
				mailboxNames.Clear();
				mailboxNames.AddRange(names);
			}
		}

		private string SubscriptionsPath
		{
			get { return Path.Combine(mailDirectory, "subscriptions.txt"); }
		}

		private int IndexOfSubscription(string name)
		{
			for (int i = 0; i < subscribedList.Count; i++)
			{
				if (String.Compare((string)subscribedList[i], name, true) == 0)
					return i;
			}
			return -1;
		}

		private void LoadSubscriptions()
		{
			if (!File.Exists(SubscriptionsPath))
				return;

			foreach (string line in File.ReadAllLines(SubscriptionsPath, Encoding.UTF8))
			{
				if (line.Trim().Length > 0)
					subscribedList.Add(line.Trim());
			}
		}

		private void SaveSubscriptions()
		{
			lock (subscribedList)
				File.WriteAllLines(SubscriptionsPath, (string[])subscribedList.ToArray(typeof(string)), Encoding.UTF8);
		}

		#endregion
	}
}
