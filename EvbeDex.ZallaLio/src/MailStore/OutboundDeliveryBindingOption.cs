using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// Which local address outgoing delivery binds to: the primary IP, the one specified
	/// (DefaultOutboundDeliveryBinding) or the sending domain's. The names are the remoting
	/// contract's, which the settings calls convert by name.
	/// </summary>
	public enum OutboundDeliveryBindingOption
	{
		PrimaryIP,
		SpecifiedIP,
		DomainsIP
	}
}
