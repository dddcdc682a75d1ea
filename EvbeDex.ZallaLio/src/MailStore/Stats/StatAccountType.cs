using System;

namespace EvbeDex.ZallaLio.MailStore.Stats
{
	/// <summary>
	/// The kind of account a statistic belongs to.
	/// </summary>
	public enum StatAccountType
	{
		UnknownType,
		User,
		List,
		LegacyUser
	}
}
