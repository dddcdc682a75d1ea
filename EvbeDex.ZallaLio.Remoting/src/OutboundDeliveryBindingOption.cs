/*
 * Three outbound binding choices; PrimaryIP is 0, so it is what an unset value holds.
 */
namespace EvbeDex.ZallaLio.Remoting
{
	public enum OutboundDeliveryBindingOption 
	{
		PrimaryIP,
		SpecifiedIP,
		DomainsIP
	}

}
