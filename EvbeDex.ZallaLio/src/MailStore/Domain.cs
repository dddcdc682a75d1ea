using System;
using System.Collections.Generic;
using System.IO;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// A hosted domain. Its folder holds domainConfig.xml (settings), users.xml (users and their
	/// settings), aliases.xml and accountList.xml (every address name with its kind).
	/// </summary>
	public class Domain
	{
		public string name = "";
		private string path = "";
		public DomainSettings settings = new DomainSettings();
		public ThrottleWatcher throttleWatcher_BouncesIn = new ThrottleWatcher();
		public ThrottleWatcher throttleWatcher_MessagesOut = new ThrottleWatcher();
		public ThrottleWatcher throttleWatcher_BandwidthOut = new ThrottleWatcher();

		private object userLock = new object();
		private Dictionary<string, User> users = new Dictionary<string, User>();
		private Dictionary<string, Alias> aliases = new Dictionary<string, Alias>();
		private Dictionary<string, List> lists = new Dictionary<string, List>();
		private AccountList accountList = new AccountList();
		private UserGroupCollection userGroups = new UserGroupCollection();

		public Domain(string name, string path)
		{
			this.name = name.Trim().ToLowerInvariant();
			this.path = path;
		}

		public string Path { get { return path; } }

		private string SettingsFile { get { return System.IO.Path.Combine(path, "domainConfig.xml"); } }
		private string UsersFile { get { return System.IO.Path.Combine(path, "users.xml"); } }
		private string AliasesFile { get { return System.IO.Path.Combine(path, "aliases.xml"); } }
		private string AccountListFile { get { return System.IO.Path.Combine(path, "accountList.xml"); } }
		private string UserGroupsFile { get { return System.IO.Path.Combine(path, "userGroups.xml"); } }
		private string SharingFile { get { return System.IO.Path.Combine(path, "sharingUsers.xml"); } }
		private List<string> sharingUsers = new List<string>();

		/// <summary>
		/// The users that share at least one item with others.
		/// </summary>
		public User[] SharingUsers
		{
			get
			{
				List<User> found = new List<User>();
				lock (sharingUsers)
					foreach (string name in sharingUsers)
					{
						User user = null;
						if (GetUser(name, ref user))
							found.Add(user);
					}
				return found.ToArray();
			}
		}

		public void AddSharingUser(User user)
		{
			lock (sharingUsers)
				if (!sharingUsers.Contains(Key(user.UserName)))
					sharingUsers.Add(Key(user.UserName));
		}

		public void RemoveSharingUser(User user)
		{
			lock (sharingUsers)
				sharingUsers.Remove(Key(user.UserName));
		}

		public void SaveSharingConfig()
		{
			lock (sharingUsers)
				DataManager.SaveXml(SharingFile, sharingUsers.ToArray());
		}

		public UserGroupCollection UserGroups { get { return userGroups; } }

		public void SaveUserGroupCollection()
		{
			DataManager.SaveXml(UserGroupsFile, userGroups.CustomUserGroups);
		}

		private static string Key(string name)
		{
			name = name.Trim();
			int at = name.IndexOf('@');
			if (at >= 0)
				name = name.Substring(0, at);
			return name.ToUpperInvariant();
		}

		#region load and save

		/// <summary>
		/// Reads the domain's files; missing files leave the defaults.
		/// </summary>
		public void Load()
		{
			if (!Directory.Exists(path))
				Directory.CreateDirectory(path);
			LoadSettings();
			string[] sharing = DataManager.LoadXml(SharingFile, typeof(string[])) as string[];
			lock (sharingUsers)
			{
				sharingUsers.Clear();
				if (sharing != null)
					sharingUsers.AddRange(sharing);
			}
			userGroups = new UserGroupCollection(DataManager.LoadXml(UserGroupsFile, typeof(CustomUserGroup[])) as CustomUserGroup[]);
			lock (userLock)
			{
				users.Clear();
				aliases.Clear();
				accountList = new AccountList();
				User[] loadedUsers = DataManager.LoadXml(UsersFile, typeof(User[])) as User[];
				if (loadedUsers != null)
					foreach (User user in loadedUsers)
					{
						user.domain = this;
						users[Key(user.UserName)] = user;
						accountList.AddUser(user.UserName);
					}
				lists.Clear();
				if (Directory.Exists(ListsFolder))
					foreach (string listDirectory in Directory.GetDirectories(ListsFolder))
					{
						if (!File.Exists(System.IO.Path.Combine(listDirectory, "list.xml")))
							continue;
						List list = new List(listDirectory, System.IO.Path.GetFileName(listDirectory));
						lists[Key(list.name)] = list;
						accountList.AddList(list.name);
					}
				Alias[] loadedAliases = DataManager.LoadXml(AliasesFile, typeof(Alias[])) as Alias[];
				if (loadedAliases != null)
					foreach (Alias alias in loadedAliases)
					{
						aliases[Key(alias.Name)] = alias;
						accountList.AddAlias(alias.Name);
					}
			}
		}

		public void LoadSettings()
		{
			DomainSettings loaded = DataManager.LoadXml(SettingsFile, typeof(DomainSettings)) as DomainSettings;
			settings = loaded == null ? new DomainSettings() : loaded;
		}

		public void SaveSettings()
		{
			DataManager.SaveXml(SettingsFile, settings);
		}

		public void SaveUsers()
		{
			lock (userLock)
			{
				DataManager.SaveXml(UsersFile, new List<User>(users.Values).ToArray());
				accountList.Save(AccountListFile);
			}
		}

		public void SaveAliases()
		{
			lock (userLock)
			{
				DataManager.SaveXml(AliasesFile, new List<Alias>(aliases.Values).ToArray());
				accountList.Save(AccountListFile);
			}
		}

		#endregion

		#region users

		public User[] UsersArr
		{
			get { lock (userLock) return new List<User>(users.Values).ToArray(); }
		}

		public int UserCount { get { lock (userLock) return users.Count; } }

		/// <summary>
		/// The users whose names hold the search text (without regard to case); "*" gives all.
		/// </summary>
		public User[] ListUsers(string searchStr)
		{
			List<User> found = new List<User>();
			foreach (string name in accountList.SearchUsers(searchStr ?? "*"))
			{
				User user = null;
				if (GetUser(name, ref user))
					found.Add(user);
			}
			return found.ToArray();
		}

		/// <summary>
		/// The address of the domain's main administrator (settings.mainDomainAdmin).
		/// </summary>
		public string MainDomainAdminEmail
		{
			get { return string.IsNullOrEmpty(settings.mainDomainAdmin) ? "" : settings.mainDomainAdmin + "@" + name; }
		}

		/// <summary>
		/// The domain's DomainKeys signing key from its PEM private key; null when it has none.
		/// </summary>
		public System.Security.Cryptography.RSACryptoServiceProvider RsaKey
		{
			get
			{
				if (settings.domainKeysSettings == null || string.IsNullOrEmpty(settings.domainKeysSettings.privateKey))
					return null;
				try
				{
					return EvbeDex.ZallaLio.DomainKeys.PemHelper.GetPrivateRsaKeyFromPem(settings.domainKeysSettings.privateKey);
				}
				catch
				{
					return null;
				}
			}
		}

		public bool GetUser(string userName, ref User user)
		{
			lock (userLock)
			{
				User found;
				if (userName == null || !users.TryGetValue(Key(userName), out found))
					return false;
				user = found;
				return true;
			}
		}

		public bool IsUser(string userName)
		{
			lock (userLock)
				return userName != null && users.ContainsKey(Key(userName));
		}

		/// <summary>
		/// Adds a user and writes the user file. A name any address of the domain has is refused.
		/// </summary>
		public bool AddUser(User user)
		{
			lock (userLock)
			{
				if (accountList.Exists(user.UserName))
					throw new NameInUseException();
				user.domain = this;
				users[Key(user.UserName)] = user;
				accountList.AddUser(user.UserName);
				if (!Directory.Exists(user.MailboxPath))
					Directory.CreateDirectory(user.MailboxPath);
			}
			SaveUsers();
			return true;
		}

		public bool DeleteUser(string userName)
		{
			lock (userLock)
			{
				if (!users.Remove(Key(userName)))
					return false;
				accountList.RemoveUser(Key(userName));
			}
			SaveUsers();
			return true;
		}

		#endregion

		#region mailing lists

		/// <summary>
		/// Each list has its own folder under the domain's Lists folder.
		/// </summary>
		private string ListsFolder { get { return System.IO.Path.Combine(path, "Lists"); } }

		public List[] MailingListArr
		{
			get { lock (userLock) return new List<List>(lists.Values).ToArray(); }
		}

		public int MailingListCount { get { lock (userLock) return lists.Count; } }

		public bool GetList(string listName, ref List list)
		{
			lock (userLock)
			{
				List found;
				if (listName == null || !lists.TryGetValue(Key(listName), out found))
					return false;
				list = found;
				return true;
			}
		}

		public bool IsMailingList(string listName)
		{
			lock (userLock)
				return listName != null && lists.ContainsKey(Key(listName));
		}

		/// <summary>
		/// Creates a list in the domain's Lists folder. A name any address of the domain has is refused.
		/// </summary>
		public bool AddList(string listName, string moderator, string description)
		{
			lock (userLock)
			{
				if (accountList.Exists(listName))
					throw new NameInUseException();
				List list;
				string name = Key(listName).ToLowerInvariant();
				if (!List.Create(System.IO.Path.Combine(ListsFolder, name), name, this.name, moderator, description, out list) || list == null)
					return false;
				lists[Key(name)] = list;
				accountList.AddList(name);
				accountList.Save(AccountListFile);
			}
			return true;
		}

		public bool DeleteList(string listName)
		{
			List list;
			lock (userLock)
			{
				if (!lists.TryGetValue(Key(listName), out list))
					return false;
				lists.Remove(Key(listName));
				accountList.RemoveList(Key(listName));
				accountList.Save(AccountListFile);
			}
			if (Directory.Exists(list.directory))
				Directory.Delete(list.directory, true);
			return true;
		}

		#endregion

		#region aliases

		public Alias[] AliasArr
		{
			get { lock (userLock) return new List<Alias>(aliases.Values).ToArray(); }
		}

		public int AliasCount { get { lock (userLock) return aliases.Count; } }

		/// <summary>
		/// The address of the domain's catch-all alias.
		/// </summary>
		public string CatchAllAddress
		{
			get { return settings.catchAll + "@" + name; }
		}

		public bool GetAlias(string aliasName, out Alias alias)
		{
			lock (userLock)
			{
				alias = null;
				return aliasName != null && aliases.TryGetValue(Key(aliasName), out alias);
			}
		}

		public bool AddAlias(string aliasName, string[] targets, bool bypassGreylist)
		{
			lock (userLock)
			{
				if (accountList.Exists(aliasName))
					throw new NameInUseException();
				Alias alias = new Alias(Key(aliasName).ToLowerInvariant(), targets, bypassGreylist);
				aliases[Key(aliasName)] = alias;
				accountList.AddAlias(alias.Name);
			}
			SaveAliases();
			return true;
		}

		public bool UpdateAlias(string aliasName, string[] targets, bool bypassGreylist)
		{
			lock (userLock)
			{
				Alias alias;
				if (!aliases.TryGetValue(Key(aliasName), out alias))
					return false;
				alias.AliasTargetList = targets;
				alias.BypassGreylist = bypassGreylist;
			}
			SaveAliases();
			return true;
		}

		public bool DeleteAlias(string aliasName)
		{
			lock (userLock)
			{
				if (!aliases.Remove(Key(aliasName)))
					return false;
				accountList.RemoveAlias(Key(aliasName));
			}
			SaveAliases();
			return true;
		}

		#endregion

		#region size

		private Dictionary<string, long> mailboxSizes = new Dictionary<string, long>();

		/// <summary>
		/// The bytes of all the domain's mailboxes, or -1 while the size of a user's mailbox is not
		/// yet known (see UpdateMailboxManagerSize).
		/// </summary>
		public long Size
		{
			get
			{
				long total = 0;
				lock (mailboxSizes)
				{
					foreach (User user in UsersArr)
					{
						long size;
						if (!mailboxSizes.TryGetValue(Key(user.UserName), out size))
							return -1;
						total += size;
					}
				}
				return total;
			}
		}

		/// <summary>
		/// Records the size of a user's mailbox (address or user name).
		/// </summary>
		public void UpdateMailboxManagerSize(string address, long size)
		{
			lock (mailboxSizes)
				mailboxSizes[Key(address)] = size;
		}

		#endregion

		#region statistics

		private Dictionary<Stats.DomainStatType, long> domainStats = new Dictionary<Stats.DomainStatType, long>();
		private Dictionary<string, Dictionary<Stats.UserStatType, long>> userStats = new Dictionary<string, Dictionary<Stats.UserStatType, long>>();

		/// <summary>
		/// Adds to one of the domain's counters.
		/// </summary>
		public void AddStat(Stats.DomainStatType type, long value)
		{
			lock (domainStats)
			{
				long total;
				domainStats.TryGetValue(type, out total);
				domainStats[type] = total + value;
			}
			StatManager.AddStat(type, (int)value);
		}

		private Stats.DomainStatManager statManager;
		private Dictionary<string, Stats.UserStatItem> userStatItems = new Dictionary<string, Stats.UserStatItem>();

		private string StatFolder { get { return System.IO.Path.Combine(path, "Stats"); } }

		/// <summary>
		/// The domain's stat files (the Stats folder of the domain).
		/// </summary>
		public Stats.DomainStatManager StatManager
		{
			get
			{
				lock (userStatItems)
				{
					if (statManager == null)
						statManager = new Stats.DomainStatManager(StatFolder);
					return statManager;
				}
			}
		}

		/// <summary>
		/// The statistics of a user or list (its folder under the domain's Stats folder).
		/// </summary>
		public Stats.UserStatItem GetUserStatItem(string userName)
		{
			lock (userStatItems)
			{
				Stats.UserStatItem item;
				if (!userStatItems.TryGetValue(Key(userName), out item))
				{
					Stats.StatAccountType type = lists.ContainsKey(Key(userName)) ? Stats.StatAccountType.List : Stats.StatAccountType.User;
					userStatItems[Key(userName)] = item = new Stats.UserStatItem(userName, StatFolder, type);
				}
				return item;
			}
		}

		private GALCache gal;
		private string GALFile { get { return System.IO.Path.Combine(path, "gal.xml"); } }

		/// <summary>
		/// The domain's global address list, loaded (or built from the users) on first use.
		/// </summary>
		public GALCache GetGAL()
		{
			lock (userStatItems)
			{
				if (gal == null)
					gal = new GALCache(GALFile, UsersArr);
				return gal;
			}
		}

		/// <summary>
		/// Drops the global address list so that the next GetGAL builds it again from the users.
		/// </summary>
		public void InvalidateGAL()
		{
			lock (userStatItems)
			{
				gal = null;
				if (File.Exists(GALFile))
					File.Delete(GALFile);
			}
		}

		/// <summary>
		/// The statistics of every user of the domain.
		/// </summary>
		public Stats.UserStatItem[] GetUserStatItems()
		{
			List<Stats.UserStatItem> items = new List<Stats.UserStatItem>();
			foreach (User user in UsersArr)
				items.Add(GetUserStatItem(user.UserName));
			return items.ToArray();
		}

		public long GetStat(Stats.DomainStatType type)
		{
			long total;
			lock (domainStats)
				domainStats.TryGetValue(type, out total);
			return total;
		}

		/// <summary>
		/// Adds to one of a user's counters.
		/// </summary>
		public void AddUserStat(string userName, Stats.UserStatType type, long value)
		{
			lock (userStats)
			{
				Dictionary<Stats.UserStatType, long> stats;
				if (!userStats.TryGetValue(Key(userName), out stats))
					userStats[Key(userName)] = stats = new Dictionary<Stats.UserStatType, long>();
				long total;
				stats.TryGetValue(type, out total);
				stats[type] = total + value;
			}
			Stats.UserStatItem item = GetUserStatItem(userName);
			item.AddStat(type, (int)value);
			item.WriteStats();
		}

		public long GetUserStat(string userName, Stats.UserStatType type)
		{
			lock (userStats)
			{
				Dictionary<Stats.UserStatType, long> stats;
				long total = 0;
				if (userStats.TryGetValue(Key(userName), out stats))
					stats.TryGetValue(type, out total);
				return total;
			}
		}

		#endregion

		/// <summary>
		/// True when the name is a user, alias or list of this domain.
		/// </summary>
		public bool Exists(string name)
		{
			return accountList.Exists(Key(name));
		}

		#region address book and reminders

		private AddressBook addressBook;
		private string AddressBookFile { get { return System.IO.Path.Combine(path, "addressBook.xml"); } }

		/// <summary>
		/// The domain's shared address book, loaded on first use.
		/// </summary>
		public AddressBook AddressBook
		{
			get
			{
				lock (this)
				{
					if (addressBook == null)
						addressBook = DataManager.LoadXml(AddressBookFile, typeof(AddressBook)) as AddressBook ?? new AddressBook(name);
					return addressBook;
				}
			}
		}

		public void SaveAddressBook()
		{
			DataManager.SaveXml(AddressBookFile, AddressBook);
		}

		private List<string> reminderUsers;
		private object reminderLock = new object();
		private string RemindersFile { get { return System.IO.Path.Combine(path, "reminderUsers.xml"); } }

		/// <summary>
		/// The users whose calendars or tasks hold items, so that their reminders are looked at.
		/// </summary>
		public User[] ReminderUsers
		{
			get
			{
				List<User> found = new List<User>();
				lock (reminderLock)
				{
					LoadReminderUsers();
					foreach (string name in reminderUsers)
					{
						User user = null;
						if (GetUser(name, ref user))
							found.Add(user);
					}
				}
				return found.ToArray();
			}
		}

		private void LoadReminderUsers()
		{
			if (reminderUsers == null)
				reminderUsers = new List<string>(DataManager.LoadXml(RemindersFile, typeof(string[])) as string[] ?? new string[0]);
		}

		/// <summary>
		/// Marks whether a user's reminders are to be looked at, and keeps the list in the
		/// domain's folder.
		/// </summary>
		public void SetUsersReminders(string userName, bool hasReminders)
		{
			lock (reminderLock)
			{
				LoadReminderUsers();
				string key = Key(userName);
				if (hasReminders == reminderUsers.Contains(key))
					return;
				if (hasReminders)
					reminderUsers.Add(key);
				else
					reminderUsers.Remove(key);
				DataManager.SaveXml(RemindersFile, reminderUsers.ToArray());
			}
		}

		#endregion
	}
}
