using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// One line of domainList.xml: a domain's name and its folder.
	/// </summary>
	[Serializable]
	public class DomainListEntry
	{
		public string name = "";
		public string path = "";

		public DomainListEntry() { }

		public DomainListEntry(string name, string path)
		{
			this.name = name;
			this.path = path;
		}
	}
}
