using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// Whether all or any filters of a group must match.
	/// </summary>
	public enum ContentFilterGroupMatchType
	{
		And,
		Or,
		All
	}
}
