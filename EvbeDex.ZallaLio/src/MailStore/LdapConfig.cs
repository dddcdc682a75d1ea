using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// The LDAP server's settings: its groups, the domains searched by default and whether anonymous
	/// binds are allowed; kept in ldapConfig.xml in the data folder.
	/// </summary>
	public class LdapConfig
	{
		private Mailman mailman;
		private List<LdapGroup> groups = new List<LdapGroup>();
		private string[] defaultGroupDomains = new string[0];
		private bool anonymousAccessEnabled;

		private static string FilePath { get { return Path.Combine(DataManager.mailRootPath, "ldapConfig.xml"); } }

		public LdapConfig(Mailman mailman)
		{
			this.mailman = mailman;
			Load();
		}

		public string[] DefaultGroupDomains { get { return (string[])defaultGroupDomains.Clone(); } }

		public bool AnonymousAccessEnabled
		{
			get { return anonymousAccessEnabled; }
			set { anonymousAccessEnabled = value; Save(); }
		}

		public void UpdateDefaultGroupDomains(string[] domains)
		{
			defaultGroupDomains = domains == null ? new string[0] : (string[])domains.Clone();
			Save();
		}

		private static bool HasDomain(LdapGroup group, string domainName)
		{
			foreach (Domain domain in group.Domains)
				if (domain != null && string.Equals(domain.name, domainName, StringComparison.OrdinalIgnoreCase))
					return true;
			return false;
		}

		public LdapGroup[] GetGroups(string domainName)
		{
			lock (groups)
				return groups.FindAll(delegate(LdapGroup g) { return HasDomain(g, domainName); }).ToArray();
		}

		public LdapGroup[] GetOtherGroups(string domainName)
		{
			lock (groups)
				return groups.FindAll(delegate(LdapGroup g) { return !HasDomain(g, domainName); }).ToArray();
		}

		public LdapGroup GetGroup(string groupID)
		{
			lock (groups)
				return groups.Find(delegate(LdapGroup g) { return g.UniqueID == groupID; });
		}

		public bool Exists(string name)
		{
			lock (groups)
				return groups.Exists(delegate(LdapGroup g) { return string.Equals(g.Name, name, StringComparison.OrdinalIgnoreCase); });
		}

		public void AddGroup(LdapGroup group)
		{
			lock (groups)
				groups.Add(group);
			Save();
		}

		public void RemoveGroup(string groupID)
		{
			lock (groups)
				groups.RemoveAll(delegate(LdapGroup g) { return g.UniqueID == groupID; });
			Save();
		}

		/// <summary>
		/// Takes a deleted domain out of every group.
		/// </summary>
		public void RemoveDomainFromGroups(string domainName)
		{
			lock (groups)
				foreach (LdapGroup group in groups)
					group.Domains = Array.FindAll(group.Domains, delegate(Domain d) { return d == null || !string.Equals(d.name, domainName, StringComparison.OrdinalIgnoreCase); });
			Save();
		}

		private void Load()
		{
			if (!File.Exists(FilePath))
				return;
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.Load(FilePath);
			XmlElement root = doc.DocumentElement;
			anonymousAccessEnabled = root.GetAttribute("anonymous") == "true";
			List<string> defaults = new List<string>();
			foreach (XmlElement element in root.SelectNodes("DefaultDomain"))
				defaults.Add(element.InnerText);
			defaultGroupDomains = defaults.ToArray();
			foreach (XmlElement element in root.SelectNodes("Group"))
			{
				List<Domain> domains = new List<Domain>();
				foreach (XmlElement domainElement in element.SelectNodes("Domain"))
				{
					Domain domain;
					if (mailman.GetDomain(domainElement.InnerText, out domain))
						domains.Add(domain);
				}
				groups.Add(new LdapGroup(element.GetAttribute("id"), element.GetAttribute("name"), element.GetAttribute("password"), domains.ToArray(), element.GetAttribute("comment")));
			}
		}

		public void Save()
		{
			string temp = FilePath + ".temp";
			XmlTextWriter writer = new XmlTextWriter(temp, Encoding.UTF8);
			writer.Formatting = Formatting.Indented;
			writer.WriteStartDocument();
			writer.WriteStartElement("LdapConfig");
			writer.WriteAttributeString("anonymous", anonymousAccessEnabled ? "true" : "false");
			foreach (string domain in defaultGroupDomains)
				writer.WriteElementString("DefaultDomain", domain);
			lock (groups)
				foreach (LdapGroup group in groups)
				{
					writer.WriteStartElement("Group");
					writer.WriteAttributeString("id", group.UniqueID);
					writer.WriteAttributeString("name", group.Name);
					writer.WriteAttributeString("password", group.Password);
					writer.WriteAttributeString("comment", group.Comment);
					foreach (Domain domain in group.Domains)
						if (domain != null)
							writer.WriteElementString("Domain", domain.name);
					writer.WriteEndElement();
				}
			writer.WriteEndElement();
			writer.WriteEndDocument();
			writer.Close();
			DataManager.CommitTempFile(temp, FilePath + ".bak", FilePath);
		}
	}
}
