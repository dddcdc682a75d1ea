using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// Which local address outgoing delivery binds to.
	/// </summary>
	public enum OutboundDeliveryBindingOption
	{
		singleBinding,
		byDomain
	}
}
