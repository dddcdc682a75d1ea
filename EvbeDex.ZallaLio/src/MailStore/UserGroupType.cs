using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// The kinds of user group: the built-in Everyone and Administrator groups and the groups a
	/// domain administrator makes.
	/// </summary>
	public enum UserGroupType
	{
		Custom,
		Everyone,
		Administrator,
		Admin = Administrator
	}
}
