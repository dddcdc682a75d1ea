using System;
using System.IO;
using System.Xml.Serialization;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// A mailbox owner of a domain. Users are kept in the domain's users.xml; a user's mail and
	/// own files lie in the domain folder's Users/&lt;name&gt; folder (MailboxPath).
	/// </summary>
	[Serializable]
	public class User
	{
		private string userName = "";
		private string password = "";
		[XmlIgnore]
		public Domain domain;

		public string fullName = "";
		public string Description = "";
		public bool LockPassword;
		public int maxMailboxSize;
		public bool enablePopRetrieval = true;
		public bool EnableAnimations = true;
		public string CreateDate = DateTime.Now.ToString();
		public UserSettings Settings = new UserSettings();
		public SecurityFlags Security = new SecurityFlags();
		public string[] ForwardList = new string[0];
		public string[] contactCategories = new string[0];

		/// <summary>
		/// Whether the user is left out of the LDAP address book (ContactInformation.HideFromLdap).
		/// </summary>
		[XmlIgnore]
		public bool HiddenFromLDAP
		{
			get { return ContactInformation.HideFromLdap; }
			set { ContactInformation.HideFromLdap = value; }
		}
		public ContactInfo ContactInformation = new ContactInfo();
		public string Guid = System.Guid.NewGuid().ToString("N");
		private System.Collections.Generic.List<Sharing.ShareConnector> shareConnectors = new System.Collections.Generic.List<Sharing.ShareConnector>();

		/// <summary>
		/// The items other users share with this user that this user has connected to.
		/// </summary>
		public Sharing.ShareConnector[] ShareConnectors
		{
			get { lock (shareConnectors) return shareConnectors.ToArray(); }
			set
			{
				lock (shareConnectors)
				{
					shareConnectors.Clear();
					if (value != null)
						shareConnectors.AddRange(value);
				}
			}
		}

		/// <summary>
		/// Adds a connector, in place of one with the same key.
		/// </summary>
		public void AddShareConnector(Sharing.ShareConnector connector)
		{
			RemoveShareConnector(connector.Key);
			lock (shareConnectors)
				shareConnectors.Add(connector);
		}

		public void RemoveShareConnector(string key)
		{
			lock (shareConnectors)
				shareConnectors.RemoveAll(delegate(Sharing.ShareConnector c) { return string.Equals(c.Key, key, StringComparison.OrdinalIgnoreCase); });
		}

		public Sharing.ShareConnector GetShareConnector(string key)
		{
			lock (shareConnectors)
				foreach (Sharing.ShareConnector connector in shareConnectors)
					if (string.Equals(connector.Key, key, StringComparison.OrdinalIgnoreCase))
						return connector;
			return null;
		}
		[XmlIgnore]
		public PopAccountCollection popAccountCollection = new PopAccountCollection();

		/// <summary>
		/// The POP retrieval accounts as the user file holds them.
		/// </summary>
		public PopAccount[] PopAccounts
		{
			get { return popAccountCollection.PopAccounts; }
			set
			{
				popAccountCollection = new PopAccountCollection();
				if (value != null)
					foreach (PopAccount account in value)
						popAccountCollection.AddPopAccount(account);
			}
		}

		public User() { }

		public User(Domain domain, string userName, string password)
		{
			this.domain = domain;
			this.userName = userName;
			this.password = password;
		}

		/// <summary>
		/// The name without the domain, as stored.
		/// </summary>
		public string UserName { get { return userName; } set { userName = value; } }

		public string Password { get { return password; } set { password = value; } }

		/// <summary>
		/// user@domain
		/// </summary>
		[XmlIgnore]
		public string EmailAddress { get { return domain == null ? userName : userName + "@" + domain.name; } }

		[XmlIgnore]
		public string MailboxPath
		{
			get { return domain == null ? "" : Path.Combine(Path.Combine(domain.Path, "Users"), userName); }
		}

		/// <summary>
		/// Passwords compare exactly; user names compare without case.
		/// </summary>
		public bool CheckPassword(string password)
		{
			return password != null && this.password == password;
		}

		/// <summary>
		/// Writes the domain's user file, which holds this user.
		/// </summary>
		public void Save()
		{
			if (domain != null)
				domain.SaveUsers();
		}

		private NoteCollection notes;
		private string NotesFile { get { return Path.Combine(MailboxPath, "notes.xml"); } }

		/// <summary>
		/// The user's notes (one collection whatever the name asked for), loaded on first use.
		/// </summary>
		public NoteCollection GetNotes(string name)
		{
			lock (this)
			{
				if (notes == null)
					notes = DataManager.LoadXml(NotesFile, typeof(NoteCollection)) as NoteCollection ?? new NoteCollection();
				return notes;
			}
		}

		public void SaveNotes()
		{
			DataManager.SaveXml(NotesFile, GetNotes(""));
		}

		private Stats.FavoriteReportCollection favoriteReports;
		private Stats.CustomReportCollection customReports;
		private Stats.EmailReportCollection emailReports;
		private string ReportsFile { get { return Path.Combine(MailboxPath, "reports.xml"); } }

		private void LoadReports()
		{
			lock (this)
				if (favoriteReports == null)
					Stats.ReportManager.LoadReports(ReportsFile, out favoriteReports, out customReports, out emailReports);
		}

		[XmlIgnore]
		public Stats.FavoriteReportCollection FavoriteReports { get { LoadReports(); return favoriteReports; } }
		[XmlIgnore]
		public Stats.CustomReportCollection CustomReports { get { LoadReports(); return customReports; } }
		[XmlIgnore]
		public Stats.EmailReportCollection EmailReports { get { LoadReports(); return emailReports; } }

		/// <summary>
		/// Writes the user's favorite, custom and email reports.
		/// </summary>
		public void SaveReports()
		{
			LoadReports();
			Directory.CreateDirectory(MailboxPath);
			Stats.ReportManager.SaveReports(ReportsFile, favoriteReports, customReports, emailReports);
		}

		private AddressBook addressBook;
		private string AddressBookFile { get { return Path.Combine(MailboxPath, "addressBook.xml"); } }

		/// <summary>
		/// The user's address book, loaded on first use.
		/// </summary>
		[XmlIgnore]
		public AddressBook AddressBook
		{
			get
			{
				lock (this)
				{
					if (addressBook == null)
						addressBook = DataManager.LoadXml(AddressBookFile, typeof(AddressBook)) as AddressBook ?? new AddressBook(EmailAddress);
					return addressBook;
				}
			}
			set { addressBook = value; }
		}

		public void SaveAddressBook()
		{
			DataManager.SaveXml(AddressBookFile, AddressBook);
		}

		/// <summary>
		/// Users are read whole with their domain's users.xml, so a user of a domain is loaded.
		/// </summary>
		[XmlIgnore]
		public bool IsLoaded { get { return domain != null; } }

		/// <summary>
		/// Nothing is left to read: the user came whole from the domain's users.xml.
		/// </summary>
		public void Load() { }

		private System.Collections.Generic.Dictionary<string, Calendaring.CalendarData> calendars = new System.Collections.Generic.Dictionary<string, Calendaring.CalendarData>();
		private System.Collections.Generic.Dictionary<string, TaskData> taskLists = new System.Collections.Generic.Dictionary<string, TaskData>();
		private RSSData rssData;

		/// <summary>
		/// The file of a calendar or task list: "" and "default" name the default one.
		/// </summary>
		private string ItemFile(string kind, string name)
		{
			if (string.IsNullOrEmpty(name) || name.ToLowerInvariant() == "default")
				return Path.Combine(MailboxPath, kind + ".xml");
			foreach (char c in Path.GetInvalidFileNameChars())
				name = name.Replace(c, '_');
			return Path.Combine(MailboxPath, kind + "_" + name.ToLowerInvariant() + ".xml");
		}

		/// <summary>
		/// The user's calendar of that name, loaded on first use; a new one is empty.
		/// </summary>
		public Calendaring.CalendarData GetCalendarEventList(string name)
		{
			string file = ItemFile("calendar", name);
			lock (calendars)
			{
				Calendaring.CalendarData data;
				if (!calendars.TryGetValue(file, out data))
				{
					data = DataManager.LoadXml(file, typeof(Calendaring.CalendarData)) as Calendaring.CalendarData;
					if (data == null)
					{
						data = new Calendaring.CalendarData();
						data.Name = file == ItemFile("calendar", "") ? "" : name;
					}
					data.FilePath = file;
					calendars[file] = data;
				}
				return data;
			}
		}

		/// <summary>
		/// The user's task list of that name, loaded on first use; a new one is empty.
		/// </summary>
		public TaskData GetTaskList(string name)
		{
			string file = ItemFile("tasks", name);
			lock (taskLists)
			{
				TaskData data;
				if (!taskLists.TryGetValue(file, out data))
				{
					data = DataManager.LoadXml(file, typeof(TaskData)) as TaskData;
					if (data == null)
					{
						data = new TaskData();
						data.Name = file == ItemFile("tasks", "") ? "" : name;
					}
					data.FilePath = file;
					taskLists[file] = data;
				}
				return data;
			}
		}

		/// <summary>
		/// The user's RSS feeds (RSSData.xml of the user's folder), loaded on first use.
		/// </summary>
		public RSSData GetRSSFeedList()
		{
			lock (this)
			{
				if (rssData == null)
				{
					rssData = new RSSData();
					rssData.RSSPath = MailboxPath;
					rssData.Load();
				}
				return rssData;
			}
		}
	}
}
