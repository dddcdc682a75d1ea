using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// Kind of address an AccountList entry names.
	/// </summary>
	public enum AccountType
	{
		User,
		Alias,
		List
	}
}
