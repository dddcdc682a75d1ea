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
	public class Mailman
	{
		private static Mailman instance;
		private static object instanceLock = new object();

		public MailmanSettings settings;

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
			LoadDomains();
		}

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
				domain = new Domain(domainName, path);
				domain.Load();
				domains[DomainKey(domainName)] = domain;
			}
			domain.SaveSettings();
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
			}
			SaveDomainList();
			return true;
		}

		public void DeleteDomain(string domainName, bool deleteFiles)
		{
			Domain domain;
			lock (domainLock)
			{
				if (!domains.TryGetValue(DomainKey(domainName), out domain))
					return;
				domains.Remove(DomainKey(domainName));
			}
			SaveDomainList();
			DeleteDomainAliasByDomain(domainName, true);
			if (deleteFiles && Directory.Exists(domain.Path))
				Directory.Delete(domain.Path, true);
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
		/// True when the address names a user, alias or list of a local domain.
		/// </summary>
		public bool Exists(string address)
		{
			if (address == null)
				return false;
			Domain domain;
			if (!GetDomain(DomainPart(address.Trim()), out domain))
				return false;
			return domain.Exists(UserPart(address.Trim()));
		}

		public bool AddUser(string domainName, string userName, string password, string fullName, bool isDomainAdmin, bool lockPassword, int maxMailboxSize, string description)
		{
			Domain domain;
			if (!GetDomain(domainName, out domain))
				return false;
			User user = new User(domain, UserPart(userName.Trim()).ToLowerInvariant(), password);
			user.fullName = fullName;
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
	}
}
