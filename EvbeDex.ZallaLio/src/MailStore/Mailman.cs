using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// The mail store: global settings, the domains with their users and aliases, and the domain
	/// aliases, all loaded from the data folder (DataManager.mailRootPath). Mailman.Get() gives the
	/// one instance the servers share.
	/// </summary>
	public partial class Mailman
	{
		private static Mailman instance;
		private static object instanceLock = new object();

		public MailmanSettings settings;
		public Log activationLog;
		public Log eventLog;
		public Log syncMLLog;
		public LastLoginList LastLoginTimes;
		public GreyListManager greyListManager = new GreyListManager();
		public MailboxCleaner mailboxCleaner;
		public LdapConfig LDAP_Config;
		public PopRetrievalUserCache popRetrievalUserCache;
		public PriorityOverrideCollection PriorityOverrides = new PriorityOverrideCollection();
		public EvbeDex.Events.EventManager eventManager;

		/// <summary>
		/// Raised for a message the store wants sent; delivery puts it in the spool.
		/// </summary>
		public event NewMessageDelegate newMessageEvent;
		public GreyListBypassManager greyListBypassManager = new GreyListBypassManager();

		// counters of the Bayesian training files kept by the remoting and delivery code
		public int bayesianUpdate_HamType1Count = -1;
		public bool bayesianUpdate_HamType1Full;
		public int bayesianUpdate_HamType2Count = -1;
		public bool bayesianUpdate_HamType2Full;
		public int bayesianUpdate_HamType3Count = -1;
		public bool bayesianUpdate_HamType3Full;
		public int bayesianUpdate_HamType3Hour = -1;
		public int bayesianUpdate_SpamType1Count = -1;
		public bool bayesianUpdate_SpamType1Full;
		public int bayesianUpdate_SpamType2Count = -1;
		public bool bayesianUpdate_SpamType2Full;
		public int bayesianUpdate_SpamType2Hour = -1;
		public int bayesianUpdate_SpamType2ProcessCount;
		// the filter trained on those files (null until both spam and ham were seen)
		public Bayesian_Filtering.Filter BayesianFilter;

		private long messageDataSentSinceStart;
		private long messageDataReceivedSinceStart;
		private static long spoolNameCounter;

		private object domainLock = new object();
		private Dictionary<string, Domain> domains = new Dictionary<string, Domain>();
		private Dictionary<string, DomainAlias> domainAliases = new Dictionary<string, DomainAlias>();

		public static Mailman Get()
		{
			lock (instanceLock)
			{
				if (instance == null)
					instance = new Mailman();
				return instance;
			}
		}

		/// <summary>
		/// Loads a store from the data folder; a fresh folder starts from the default settings
		/// with no domain.
		/// </summary>
		public Mailman()
		{
			if (!Directory.Exists(DataManager.mailRootPath))
				Directory.CreateDirectory(DataManager.mailRootPath);
			settings = MailmanSettings.Load();
			activationLog = new Log(Path.Combine(settings.logPath, "activation.log"), (int)LogLevels.Normal);
			eventLog = new Log(Path.Combine(settings.logPath, "events.log"), settings.eventsLogLevel);
			syncMLLog = new Log(Path.Combine(settings.logPath, "syncML.log"), settings.syncMLLogLevel);
			LastLoginTimes = new LastLoginList();
			mailboxCleaner = new MailboxCleaner(this);
			popRetrievalUserCache = PopRetrievalUserCache.LoadFromFile(PopRetrievalCachePath);
			PriorityOverrides.Load();
			eventManager = new EvbeDex.Events.EventManager(Path.Combine(DataManager.mailRootPath, "eventHooks.xml"));
			// The actions a hook may run, by the names the alert action page saves
			eventManager.RegisterAction("email", EventActions.EmailAction);
			eventManager.RegisterAction("alert", EventActions.AlertAction);
			eventManager.RegisterAction("alertuser", EventActions.AlertUserAction);
			eventManager.RegisterAction("trustedsender", EventActions.TrustedSenderAction);
			eventManager.RegisterAction("commandline", EventActions.CommandLineAction);
			GreyListManager.blockPeriodInMinutes = settings.greyList_BlockPeriodInMinutes;
			GreyListManager.passedMessageExpirationInMinutes = settings.greyList_PassedMessageExpirationInMinutes;
			GreyListManager.recordExpirationInDays = settings.greyList_RecordExpirationInDays;
			greyListManager.Load(DataManager.GreyListFilePath);
			greyListBypassManager.Entries = settings.greyListBypass;
			LoadDomains();
			LDAP_Config = new LdapConfig(this);
			LoadReports();
			if (settings.spamCheckBayesianFilteringEnabled)
				UpdateStats();
		}

		#region reports and statistics

		public Stats.FavoriteReportCollection FavoriteReports;
		public Stats.CustomReportCollection CustomReports;
		public Stats.EmailReportCollection EmailReports;

		private static string ReportsFilePath { get { return Path.Combine(DataManager.mailRootPath, "reports.xml"); } }

		private void LoadReports()
		{
			Stats.ReportManager.LoadReports(ReportsFilePath, out FavoriteReports, out CustomReports, out EmailReports);
		}

		/// <summary>
		/// Writes the system administrator's favorite, custom and email reports.
		/// </summary>
		public void SaveReports()
		{
			Stats.ReportManager.SaveReports(ReportsFilePath, FavoriteReports, CustomReports, EmailReports);
		}

		/// <summary>
		/// Deletes the domain and user stat files older than the months the settings keep, then
		/// records the completion date.
		/// </summary>
		public void RunStatCleaner()
		{
			foreach (Domain domain in DomainsArr)
			{
				string statFolder = Path.Combine(domain.Path, "Stats");
				if (!Directory.Exists(statFolder))
					continue;
				if (settings.statCleanerAutoDeleteDomainStats)
					DeleteStatFiles(statFolder, DateTime.Now.AddMonths(-settings.statCleanerAutoDeleteDomainStatsMonths));
				if (settings.statCleanerAutoDeleteUserStats)
					foreach (string userFolder in Directory.GetDirectories(statFolder))
						DeleteStatFiles(userFolder, DateTime.Now.AddMonths(-settings.statCleanerAutoDeleteUserStatsMonths));
			}
			settings.statCleanerLastCompletionDate = DateTime.Now;
			SaveSettings();
		}

		/// <summary>
		/// Deletes the "year.month.stat" files of a folder whose month is before the date's month.
		/// </summary>
		private static void DeleteStatFiles(string folder, DateTime olderThan)
		{
			foreach (string file in Directory.GetFiles(folder, "*.stat"))
			{
				string[] parts = Path.GetFileNameWithoutExtension(file).Split('.');
				int year, month;
				if (parts.Length == 2 && int.TryParse(parts[0], out year) && int.TryParse(parts[1], out month)
					&& year * 12 + month < olderThan.Year * 12 + olderThan.Month)
					File.Delete(file);
			}
		}

		#endregion

		/// <summary>
		/// Trains a new Bayesian filter on the spam and ham files of the data folder, reading at most
		/// spamMaxMBForBayesianStats megabytes of each kind.
		/// </summary>
		public void UpdateStats()
		{
			Bayesian_Filtering.Filter filter = new Bayesian_Filtering.Filter();
			long max = settings.spamMaxMBForBayesianStats * 1024L * 1024L;
			long read = 0;
			foreach (string folder in new string[] { "Spam\\Type1", "Spam\\Type2" })
				read += filter.TrainFolder(Path.Combine(DataManager.mailRootPath, folder), true, max - read);
			read = 0;
			foreach (string folder in new string[] { "Ham\\Type1", "Ham\\Type2", "Ham\\Type3" })
				read += filter.TrainFolder(Path.Combine(DataManager.mailRootPath, folder), false, max - read);
			BayesianFilter = filter.SpamMessages > 0 && filter.HamMessages > 0 ? filter : null;
		}

		#region greylisting and POP retrieval cache

		private static string PopRetrievalCachePath { get { return Path.Combine(DataManager.mailRootPath, "popRetrievalUsers.dat"); } }

		public void SavePopRetrievalCache()
		{
			popRetrievalUserCache.WriteToFile(PopRetrievalCachePath);
		}

		public void SavePriorityOverrides()
		{
			PriorityOverrides.Save();
		}

		public string[] GreyListBypassArr { get { return greyListBypassManager.Entries; } }

		/// <summary>
		/// Replaces the addresses greylisting lets through and saves the settings.
		/// </summary>
		public void SetGreyListBypass(string[] newBypassArr)
		{
			greyListBypassManager.Entries = newBypassArr;
			settings.greyListBypass = greyListBypassManager.Entries;
			settings.Save();
		}

		#endregion

		#region licence and host

		public string HostName { get { return settings.hostName; } }

		/// <summary>
		/// The free edition (functionality 0) runs without a key; a paid functionality needs its
		/// licence key and an activation the licence server signed for that key (License.IsActivated,
		/// read as the web's Licensing.ProductLicense reads it), which Deactivate clears.
		/// </summary>
		public bool IsActivated
		{
			get
			{
				if (settings.functionality == 0)
					return true;
				EvbeDex.Licensing.License license = new EvbeDex.Licensing.License(settings.Activation);
				license.LicenseKey = settings.licenseKey;
				return settings.licenseKey != "" && license.IsActivated;
			}
		}

		public bool IsEnterprise { get { return IsActivated && settings.functionality == 2; } }

		public bool IsLiteVersion { get { return settings.IsLiteVersion; } }

		/// <summary>
		/// True for an address of this machine or one a domain is bound to.
		/// </summary>
		public bool IsLocalIP(string ip)
		{
			foreach (System.Net.IPAddress address in settings.LocalIpList)
				if (address.ToString() == ip)
					return true;
			return GetDomainByIP(ip) != null;
		}

		/// <summary>
		/// The domain bound to a local IP address, or null.
		/// </summary>
		public Domain GetDomainByIP(string ip)
		{
			foreach (Domain domain in DomainsArr)
				if (domain.settings.serverIP == ip)
					return domain;
			return null;
		}

		#endregion

		#region spool and counters

		/// <summary>
		/// A name no other spool file has: the time in ticks and a running number.
		/// </summary>
		public string GetUniqueSpoolFileName()
		{
			long counter = System.Threading.Interlocked.Increment(ref spoolNameCounter);
			return string.Format("{0}{1:D4}", DateTime.UtcNow.Ticks, counter % 10000);
		}

		public long MessageDataSentSinceStart { get { return System.Threading.Interlocked.Read(ref messageDataSentSinceStart); } }

		public long MessageDataReceivedSinceStart { get { return System.Threading.Interlocked.Read(ref messageDataReceivedSinceStart); } }

		public void AddMessageDataSentStat(long bytes)
		{
			System.Threading.Interlocked.Add(ref messageDataSentSinceStart, bytes);
		}

		public void AddMessageDataReceivedStat(long bytes)
		{
			System.Threading.Interlocked.Add(ref messageDataReceivedSinceStart, bytes);
		}

		public void ForceGarbageCollection()
		{
			GC.Collect();
			GC.WaitForPendingFinalizers();
		}

		public void ManualFreeMemory()
		{
			ForceGarbageCollection();
		}

		/// <summary>
		/// Drops the messages the open mailboxes keep in memory.
		/// </summary>
		public void ManualCleanCache()
		{
			lock (mailboxManagers)
				foreach (MailboxManager manager in mailboxManagers.Values)
					manager.FreeMemory();
			ForceGarbageCollection();
		}

		/// <summary>
		/// Connections refused for intrusion detection since start: denial of service (all
		/// services) or address harvesting.
		/// </summary>
		public long GetIntrusionDetectionBlockCount(IntrusionDetectionType type)
		{
			switch (type)
			{
				case IntrusionDetectionType.EmailHarvest:
				case IntrusionDetectionType.EmailHarvestingAttempt:
					return settings.AccessManagers_EmailHarvesting.BlockedConnections;
				case IntrusionDetectionType.Timeout:
				case IntrusionDetectionType.DenialOfServiceAttempt:
					return settings.AccessManagers_Smtp.BlockedConnections + settings.AccessManagers_Pop.BlockedConnections
						+ settings.AccessManagers_Imap.BlockedConnections + settings.AccessManagers_Ldap.BlockedConnections;
			}
			return 0;
		}

		/// <summary>
		/// At shutdown: writes what the store keeps in memory (last logins, greylist, POP
		/// retrieval users).
		/// </summary>
		public void KillThreads()
		{
			try { LastLoginTimes.Save(); } catch { }
			try { greyListManager.Write(DataManager.GreyListFilePath); } catch { }
			try { SavePopRetrievalCache(); } catch { }
		}

		#endregion

		#region settings

		public void SaveSettings()
		{
			settings.Save();
		}

		#endregion

		#region domains

		private static string DomainKey(string name)
		{
			return name == null ? "" : name.Trim().ToUpperInvariant();
		}

		private void LoadDomains()
		{
			lock (domainLock)
			{
				commandAddresses = null;
				domains.Clear();
				DomainListEntry[] entries = DataManager.LoadXml(DataManager.DomainListFilePath, typeof(DomainListEntry[])) as DomainListEntry[];
				if (entries != null)
					foreach (DomainListEntry entry in entries)
					{
						Domain domain = new Domain(entry.name, entry.path);
						domain.Load();
						domains[DomainKey(entry.name)] = domain;
					}
				domainAliases.Clear();
				DomainAlias[] aliases = DataManager.LoadXml(DataManager.DomainAliasesFilePath, typeof(DomainAlias[])) as DomainAlias[];
				if (aliases != null)
					foreach (DomainAlias alias in aliases)
						domainAliases[alias.GetHashKey()] = alias;
			}
		}

		private void SaveDomainList()
		{
			List<DomainListEntry> entries = new List<DomainListEntry>();
			lock (domainLock)
				foreach (Domain domain in domains.Values)
					entries.Add(new DomainListEntry(domain.name, domain.Path));
			DataManager.SaveXml(DataManager.DomainListFilePath, entries.ToArray());
		}

		private void SaveDomainAliases()
		{
			DomainAlias[] aliases;
			lock (domainLock)
				aliases = new List<DomainAlias>(domainAliases.Values).ToArray();
			DataManager.SaveXml(DataManager.DomainAliasesFilePath, aliases);
		}

		public int UserCount
		{
			get
			{
				int count = 0;
				foreach (Domain domain in DomainsArr)
					count += domain.UserCount;
				return count;
			}
		}

		public List<Domain> DomainsArr
		{
			get { lock (domainLock) return new List<Domain>(domains.Values); }
		}

		/// <summary>
		/// Finds a domain by its name or by one of its domain aliases.
		/// </summary>
		public bool GetDomain(string domainName, out Domain domain)
		{
			lock (domainLock)
			{
				domain = null;
				if (domainName == null)
					return false;
				if (domains.TryGetValue(DomainKey(domainName), out domain))
					return true;
				DomainAlias alias;
				if (domainAliases.TryGetValue(DomainAlias.GetHashKey(domainName.Trim()), out alias))
					return domains.TryGetValue(DomainKey(alias.domainName), out domain);
				return false;
			}
		}

		/// <summary>
		/// Adds a domain kept in the given folder (the data folder's Domains/&lt;name&gt; when empty)
		/// and writes the domain list. False when the name is taken.
		/// </summary>
		public bool AddDomain(string domainName, string path)
		{
			if (string.IsNullOrEmpty(domainName) || domainName.Trim().Length == 0)
				return false;
			domainName = domainName.Trim().ToLowerInvariant();
			if (string.IsNullOrEmpty(path))
				path = Path.Combine(Path.Combine(DataManager.mailRootPath, "Domains"), domainName);
			Domain domain;
			lock (domainLock)
			{
				if (domains.ContainsKey(DomainKey(domainName)) || domainAliases.ContainsKey(DomainAlias.GetHashKey(domainName)))
					return false;
				bool fresh = !File.Exists(Path.Combine(path, "domainConfig.xml"));
				domain = new Domain(domainName, path);
				domain.Load();
				if (fresh)
					domain.settings.ApplyDefaults(settings);
				domains[DomainKey(domainName)] = domain;
			}
			domain.SaveSettings();
			commandAddresses = null;
			SaveDomainList();
			return true;
		}

		/// <summary>
		/// Renames a domain or moves its folder.
		/// </summary>
		public bool UpdateDomain(string oldName, string newName, string newPath)
		{
			lock (domainLock)
			{
				Domain old;
				if (!domains.TryGetValue(DomainKey(oldName), out old))
					return false;
				Domain domain = new Domain(newName, string.IsNullOrEmpty(newPath) ? old.Path : newPath);
				domain.Load();
				domains.Remove(DomainKey(oldName));
				domains[DomainKey(newName)] = domain;
				foreach (DomainAlias alias in domainAliases.Values)
					if (DomainKey(alias.domainName) == DomainKey(oldName))
						alias.domainName = domain.name;
			}
			SaveDomainAliases();
			commandAddresses = null;
			SaveDomainList();
			return true;
		}

		public void DeleteDomain(string domainName, bool deleteFiles)
		{
			Domain domain;
			lock (domainLock)
			{
				if (domains.TryGetValue(DomainKey(domainName), out domain))
					domains.Remove(DomainKey(domainName));
			}
			commandAddresses = null;
			SaveDomainList();
			DeleteDomainAliasByDomain(domainName, true);
			if (domain != null && deleteFiles && Directory.Exists(domain.Path))
				Directory.Delete(domain.Path, true);
		}

		/// <summary>
		/// Takes a domain out of memory; the domain list on disk keeps it.
		/// </summary>
		public void UnloadDomain(string domainName)
		{
			lock (domainLock)
				domains.Remove(DomainKey(domainName));
		}

		/// <summary>
		/// Loads a domain named in the domain list on disk into memory.
		/// </summary>
		public void LoadDomain(string domainName)
		{
			DomainListEntry[] entries = DataManager.LoadXml(DataManager.DomainListFilePath, typeof(DomainListEntry[])) as DomainListEntry[];
			if (entries == null)
				return;
			foreach (DomainListEntry entry in entries)
				if (DomainKey(entry.name) == DomainKey(domainName))
				{
					Domain domain = new Domain(entry.name, entry.path);
					domain.Load();
					lock (domainLock)
						domains[DomainKey(entry.name)] = domain;
				}
		}

		/// <summary>
		/// Reads a domain of the domain list from its folder again.
		/// </summary>
		public void ReloadDomain(string domainName)
		{
			Domain domain;
			if (GetDomain(domainName, out domain))
				domain.Load();
		}

		#endregion

		#region domain aliases

		public DomainAlias[] GetDomainAliases()
		{
			lock (domainLock)
				return new List<DomainAlias>(domainAliases.Values).ToArray();
		}

		public DomainAlias[] GetDomainAliases(string domainName)
		{
			List<DomainAlias> list = new List<DomainAlias>();
			foreach (DomainAlias alias in GetDomainAliases())
				if (DomainKey(alias.domainName) == DomainKey(domainName))
					list.Add(alias);
			return list.ToArray();
		}

		/// <summary>
		/// Makes aliasName a second name of a local domain. False when the alias is a domain or
		/// an alias already, or the domain is not local.
		/// </summary>
		public bool AddDomainAlias(string aliasName, string domainName)
		{
			lock (domainLock)
			{
				if (aliasName == null || domains.ContainsKey(DomainKey(aliasName)) || domainAliases.ContainsKey(DomainAlias.GetHashKey(aliasName.Trim())))
					return false;
				if (!domains.ContainsKey(DomainKey(domainName)))
					return false;
				DomainAlias alias = new DomainAlias(aliasName.Trim().ToLowerInvariant(), domainName.Trim().ToLowerInvariant());
				domainAliases[alias.GetHashKey()] = alias;
			}
			SaveDomainAliases();
			return true;
		}

		public void DeleteDomainAlias(string aliasName)
		{
			lock (domainLock)
				if (aliasName == null || !domainAliases.Remove(DomainAlias.GetHashKey(aliasName.Trim())))
					return;
			SaveDomainAliases();
		}

		public void DeleteDomainAliasByDomain(string domainName, bool save)
		{
			foreach (DomainAlias alias in GetDomainAliases(domainName))
				lock (domainLock)
					domainAliases.Remove(alias.GetHashKey());
			if (save)
				SaveDomainAliases();
		}

		/// <summary>
		/// The domain a domain alias stands for; the name itself for a domain; "" otherwise.
		/// </summary>
		public string GetDomainNameFromAlias(string name)
		{
			Domain domain;
			if (GetDomain(name, out domain))
				return domain.name;
			return "";
		}

		#endregion

		#region users and addresses

		private static string UserPart(string address)
		{
			int at = address.IndexOf('@');
			return at < 0 ? address : address.Substring(0, at);
		}

		private static string DomainPart(string address)
		{
			int at = address.IndexOf('@');
			return at < 0 ? "" : address.Substring(at + 1);
		}

		/// <summary>
		/// True when the address's domain is a local domain or domain alias.
		/// </summary>
		public bool IsLocalAddress(string address)
		{
			if (address == null)
				return false;
			Domain domain;
			return GetDomain(DomainPart(address.Trim()), out domain);
		}

		/// <summary>
		/// True when the address is a user of a local domain.
		/// </summary>
		public bool IsMailbox(string address)
		{
			User user = null;
			return GetUser(address, ref user);
		}

		/// <summary>
		/// True when the address is the postmaster of a local domain.
		/// </summary>
		public bool IsLocalPostmasterAddress(string address)
		{
			return address != null && IsLocalAddress(address) && UserPart(address.Trim()).ToLowerInvariant() == "postmaster";
		}

		/// <summary>
		/// True when the sender's address belongs to a local domain.
		/// </summary>
		public bool ValidateSender(string address)
		{
			return IsLocalAddress(address);
		}

		/// <summary>
		/// Whether mail for remote addresses may be relayed without authentication.
		/// </summary>
		public bool IsRelayAllowed(string reversePath)
		{
			return settings.relayOption == RelayOption.any;
		}

		public bool GetUser(string domainName, string userName, ref User user)
		{
			Domain domain;
			if (userName == null || !GetDomain(domainName, out domain))
				return false;
			return domain.GetUser(UserPart(userName.Trim()), ref user);
		}

		public bool GetUser(string address, ref User user)
		{
			if (address == null)
				return false;
			Domain domain;
			if (!GetDomain(DomainPart(address.Trim()), out domain))
				return false;
			return domain.GetUser(UserPart(address.Trim()), ref user);
		}

		/// <summary>
		/// True when the address names a user, alias or list of a local domain, or its list
		/// command address.
		/// </summary>
		public bool Exists(string address)
		{
			if (address == null)
				return false;
			Domain domain;
			if (!GetDomain(DomainPart(address.Trim()), out domain))
				return false;
			return domain.Exists(UserPart(address.Trim())) || IsCommandAddress(address);
		}

		public bool AddUser(string domainName, string userName, string password, string fullName, SecurityFlags security, bool lockPassword, int maxMailboxSize, string description)
		{
			Domain domain;
			if (!GetDomain(domainName, out domain))
				return false;
			User user = new User(domain, UserPart(userName.Trim()).ToLowerInvariant(), password);
			user.fullName = fullName;
			user.ContactInformation.Name.FullName = fullName;
			user.ContactInformation.Name.DisplayAs = fullName;
			user.ContactInformation.EmailAddress = user.EmailAddress;
			if (security != null)
				user.Security = security;
			if (domain.settings.NewUserDefaultSettings != null)
				user.Settings = (UserSettings)DataManager.CloneXml(domain.settings.NewUserDefaultSettings);
			user.LockPassword = lockPassword;
			user.maxMailboxSize = maxMailboxSize;
			user.Description = description;
			return domain.AddUser(user);
		}

		public void DeleteUser(string domainName, string userName)
		{
			Domain domain;
			if (GetDomain(domainName, out domain))
				domain.DeleteUser(UserPart(userName));
		}

		public bool Login(string address, string password)
		{
			User user = null;
			return Login(address, password, ref user);
		}

		/// <summary>
		/// Checks an address and password against the stored user. The domain must be enabled.
		/// </summary>
		public bool Login(string address, string password, ref User user)
		{
			Domain domain;
			User found = null;
			if (address == null || !GetDomain(DomainPart(address.Trim()), out domain))
				return false;
			if (!domain.settings.isEnabled)
				return false;
			if (!domain.GetUser(UserPart(address.Trim()), ref found) || !found.CheckPassword(password))
				return false;
			user = found;
			return true;
		}

		/// <summary>
		/// Finds the mailing list an address names.
		/// </summary>
		public bool GetList(string address, out List list)
		{
			list = null;
			Domain domain;
			if (address == null || !GetDomain(DomainPart(address.Trim()), out domain))
				return false;
			return domain.GetList(UserPart(address.Trim()), ref list);
		}

		public bool IsList(string address)
		{
			List list;
			return GetList(address, out list);
		}

		public bool AddList(string domainName, string listName, string moderator, string description)
		{
			Domain domain;
			if (!GetDomain(domainName, out domain))
				return false;
			return domain.AddList(UserPart(listName), moderator, description);
		}

		private Dictionary<string, string> commandAddresses;

		/// <summary>
		/// True for a domain's list command address (its listCommandAddress setting, at the domain).
		/// </summary>
		public bool IsCommandAddress(string address)
		{
			if (address == null)
				return false;
			lock (domainLock)
			{
				if (commandAddresses == null)
				{
					commandAddresses = new Dictionary<string, string>();
					foreach (Domain domain in domains.Values)
						if (!string.IsNullOrEmpty(domain.settings.listCommandAddress))
							commandAddresses[(domain.settings.listCommandAddress + "@" + domain.name).ToLowerInvariant()] = domain.name;
				}
				Domain found;
				string key = address.Trim().ToLowerInvariant();
				if (GetDomain(DomainPart(key), out found))
					key = UserPart(key) + "@" + found.name;
				return commandAddresses.ContainsKey(key);
			}
		}

		/// <summary>
		/// Takes a domain's new list command address in place of the old one.
		/// </summary>
		public void UpdateListCommandAddressHash(string domainName, string newCommandAddress, string oldCommandAddress)
		{
			lock (domainLock)
			{
				if (commandAddresses == null)
					return;
				if (!string.IsNullOrEmpty(oldCommandAddress))
					commandAddresses.Remove((oldCommandAddress + "@" + domainName).ToLowerInvariant());
				if (!string.IsNullOrEmpty(newCommandAddress))
					commandAddresses[(newCommandAddress + "@" + domainName).ToLowerInvariant()] = domainName;
			}
		}

		public bool GetAlias(string address, out Alias alias)
		{
			alias = null;
			Domain domain;
			if (address == null || !GetDomain(DomainPart(address.Trim()), out domain))
				return false;
			return domain.GetAlias(UserPart(address.Trim()), out alias);
		}

		public bool AddAlias(string domainName, string aliasName, string[] targets, bool bypassGreylist)
		{
			Domain domain;
			if (!GetDomain(domainName, out domain))
				return false;
			return domain.AddAlias(UserPart(aliasName), targets, bypassGreylist);
		}

		public bool UpdateAlias(string domainName, string aliasName, string[] targets, bool bypassGreylist)
		{
			Domain domain;
			if (!GetDomain(domainName, out domain))
				return false;
			return domain.UpdateAlias(UserPart(aliasName), targets, bypassGreylist);
		}

		#endregion

		#region DomainKeys

		/// <summary>
		/// True when the TXT record selector._domainkey.domain publishes the given public key
		/// (its "p=" value equals the key's base64 text, PEM armour and blanks left out).
		/// </summary>
		public bool TestDomainKeyDns(string domainName, string selector, string publicPemKey)
		{
			string key = KeyText(publicPemKey);
			if (key.Length == 0)
				return false;
			string[] records;
			try
			{
				records = EvbeDex.DNS.TXTLookup.Lookup(string.Format("{0}._domainkey.{1}", selector, domainName));
			}
			catch
			{
				return false;
			}
			foreach (string record in records)
				foreach (string tag in record.Split(';'))
				{
					string[] parts = tag.Trim().Split(new char[] { '=' }, 2);
					if (parts.Length == 2 && parts[0].Trim() == "p" && KeyText(parts[1]) == key)
						return true;
				}
			return false;
		}

		private static string KeyText(string pem)
		{
			System.Text.StringBuilder text = new System.Text.StringBuilder();
			foreach (string line in (pem ?? "").Split('\n'))
				if (!line.StartsWith("-----"))
					text.Append(line.Trim());
			return text.ToString().Replace(" ", "").Replace("\t", "").Replace("\r", "");
		}

		#endregion

		#region statistics

		public void AddDomainStat(string domainName, Stats.DomainStatType type, long value)
		{
			Domain domain;
			if (type != Stats.DomainStatType.Nothing && GetDomain(domainName, out domain))
				domain.AddStat(type, value);
		}

		public void AddUserStat(string address, Stats.UserStatType type, long value)
		{
			Domain domain;
			if (type != Stats.UserStatType.Nothing && address != null && GetDomain(DomainPart(address.Trim()), out domain) && domain.IsUser(UserPart(address.Trim())))
				domain.AddUserStat(UserPart(address.Trim()), type, value);
		}

		#endregion

		#region reminders

		private DateTime lastEmailReminderCheckUtc = DateTime.UtcNow;

		/// <summary>
		/// Mails to their owners the email reminders (ACTION:EMAIL alarms) of calendar events and
		/// tasks that fell due since the last run, for the users whose domains keep them in
		/// ReminderUsers and who have not turned reminders off.
		/// </summary>
		public void ProcessEmailReminders()
		{
			DateTime fromUtc = lastEmailReminderCheckUtc;
			DateTime toUtc = DateTime.UtcNow;
			lastEmailReminderCheckUtc = toUtc;
			foreach (Domain domain in DomainsArr)
				foreach (User user in domain.ReminderUsers)
				{
					if (user.Settings.disableReminders)
						continue;
					foreach (Calendaring.CalendarEventData ev in user.GetCalendarEventList("").Events.ToArray())
						SendEmailReminders(user, ev.Data, fromUtc, toUtc);
					foreach (TaskEventData task in user.GetTaskList("").Events.ToArray())
						SendEmailReminders(user, task.Data, fromUtc, toUtc);
				}
		}

		private void SendEmailReminders(User user, string data, DateTime fromUtc, DateTime toUtc)
		{
			if (string.IsNullOrEmpty(data))
				return;
			EvbeDex.Standards.Calendaring.VCalendar cal = EvbeDex.Standards.Calendaring.VCalendar.Parse(data);
			List<EvbeDex.Standards.Calendaring.CalendarItem> items = new List<EvbeDex.Standards.Calendaring.CalendarItem>();
			items.AddRange(cal.EventList.ToArray());
			items.AddRange(cal.TodoList.ToArray());
			foreach (EvbeDex.Standards.Calendaring.CalendarItem item in items)
			{
				// only the email alarms count here; display alarms are shown by webmail
				item.AlarmList = item.AlarmList.FindAll(delegate(EvbeDex.Standards.Calendaring.Alarm a) { return string.Equals(a.Action, "EMAIL", StringComparison.OrdinalIgnoreCase); });
				if (item.AlarmList.Count == 0)
					continue;
				DateTime due = item is EvbeDex.Standards.Calendaring.Event
					? ((EvbeDex.Standards.Calendaring.Event)item).GetAlertsInRange(fromUtc, toUtc, cal, TimeSpan.Zero)
					: ((EvbeDex.Standards.Calendaring.Todo)item).GetAlertsInRange(fromUtc, toUtc, cal);
				if (due == DateTime.MinValue)
					continue;
				EvbeDex.Standards.Calendaring.Alarm alarm = item.AlarmList[0];
				EventHelper.SendEmailBCC(false, "postmaster@" + user.domain.name, user.EmailAddress, user.EmailAddress,
					alarm.Summary != "" ? alarm.Summary : item.Summary, alarm.Description != "" ? alarm.Description : item.Description);
			}
		}

		#endregion
	}
}
