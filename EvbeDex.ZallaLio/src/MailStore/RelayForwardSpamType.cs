using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// Which mail is forwarded or relayed by its spam level.
	/// </summary>
	public enum RelayForwardSpamType
	{
		Default,
		OverrideUser,
		ForwardAllMail,
		ForwardNoSpam,
		ForwardSpamOnly,
		LowAndNone,
		LowMedHighNone,
		LowMedNone,
		None,
		none,
		Bounce,
		Delete,
		Deliver,
		forward,
		forwardMaybe,
		forwardNot
	}
}
