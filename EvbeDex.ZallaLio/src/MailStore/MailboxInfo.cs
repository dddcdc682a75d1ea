using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// A folder of a MailboxManager as its folder list names it.
	/// </summary>
	public class MailboxInfo
	{
		public string name;

		public MailboxInfo(string name)
		{
			this.name = name;
		}
	}
}
