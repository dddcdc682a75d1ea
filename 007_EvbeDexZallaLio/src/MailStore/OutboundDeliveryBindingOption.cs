using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// Which local address outgoing delivery binds to; the names are the contract's, which Mail converts by name.
	/// </summary>
	public enum OutboundDeliveryBindingOption
	{
		PrimaryIP,
		SpecifiedIP,
		DomainsIP
	}
}
