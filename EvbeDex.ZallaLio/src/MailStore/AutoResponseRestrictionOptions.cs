using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// Whom an auto-responder answers and how often.
	/// </summary>
	public enum AutoResponseRestrictionOptions
	{
		All,
		Internal,
		allowLimited,
		// no restriction: the service's converter names it All, delivery allowUnlimited
		allowUnlimited = All
	}
}
