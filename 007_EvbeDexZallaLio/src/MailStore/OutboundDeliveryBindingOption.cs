using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// Which local address outgoing delivery binds to.
	/// </summary>
	public enum OutboundDeliveryBindingOption
	{
		singleBinding,
		byDomain,
		/// <summary>
		/// The server's primary address (delivery binds to no address of its own choosing).
		/// </summary>
		PrimaryIP,
		/// <summary>
		/// The contract's names of the two choices above (the service converts by name).
		/// </summary>
		SpecifiedIP = singleBinding,
		DomainsIP = byDomain
	}
}
