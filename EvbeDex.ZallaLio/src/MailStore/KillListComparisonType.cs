using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// How a kill list entry is compared with a sender's address.
	/// </summary>
	public enum KillListComparisonType
	{
		Equals,
		BeginsWith,
		EndsWith
	}
}
