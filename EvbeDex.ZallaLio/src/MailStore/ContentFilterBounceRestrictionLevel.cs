using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// Whether content filters may bounce mail.
	/// </summary>
	public enum ContentFilterBounceRestrictionLevel
	{
		NoWarnings,
		Bounce,
		Blackhole,
		ConfirmedAddress,
		FrozenSpool,
		NoSpam,
		OverrideUser,
		ReplyToSender,
		disabledByAdmin,
		spfNotFail,
		spfPass,
		unlimitedBounces
	}
}
