using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// Whether and how a domain catch-all address takes mail for unknown users.
	/// </summary>
	public enum CatchAllRestrictionLevel
	{
		autoCatchAllsDisable,
		Alias,
		NoAllow,
		// a catch-all open to every sender: the service's converter stores the pages' levels as NoRestrictions,
		// the global update sets catchAllsEnabled, SMTP accepts unknown recipients at AnyUserWithinThisDomain and
		// delivery hands them to the catch-all at enabled
		NoRestrictions,
		catchAllsEnabled = NoRestrictions,
		enabled = NoRestrictions,
		AnyUserWithinThisDomain = NoRestrictions,
		NoSpam,
		OverrideUser,
		UserListSenderRecipients,
		UserListSenders
	}
}
