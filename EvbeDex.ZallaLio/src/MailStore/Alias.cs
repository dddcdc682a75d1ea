using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// An address of a domain that forwards to a list of targets.
	/// </summary>
	[Serializable]
	public class Alias
	{
		private string name = "";
		private string[] aliasTargetList = new string[0];
		private bool bypassGreylist;

		public Alias() { }

		public Alias(string name, string[] aliasTargetList, bool bypassGreylist)
		{
			this.name = name;
			this.AliasTargetList = aliasTargetList;
			this.bypassGreylist = bypassGreylist;
		}

		public string Name { get { return name; } set { name = value; } }

		public string[] AliasTargetList
		{
			get { return aliasTargetList; }
			set { aliasTargetList = value == null ? new string[0] : value; }
		}

		public bool BypassGreylist { get { return bypassGreylist; } set { bypassGreylist = value; } }
	}
}
