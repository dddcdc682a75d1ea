using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// Whether and how a domain catch-all address takes mail for unknown users.
	/// </summary>
	public enum CatchAllRestrictionLevel
	{
		autoCatchAllsDisable,
		catchAllsEnabled,
		enabled,
		AnyUserWithinThisDomain,
		Alias,
		NoAllow,
		NoRestrictions,
		NoSpam,
		OverrideUser,
		UserListSenderRecipients,
		UserListSenders
	}
}
