using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// A domain's settings, kept in domainConfig.xml in the domain's folder.
	/// </summary>
	[Serializable]
	public class DomainSettings
	{
		public bool isEnabled = true;
		public int maxSize = 0;
		public int maxUsers = 0;
		public int maxAliases = 0;
		public int maxRecipients = 0;
		public bool isSmtpAuthRequired = false;
		public string catchAll = "";
		public List<string> ipAddresses = new List<string>();
	}
}
