namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// Which IP outgoing delivery binds to; SpecifiedIP needs an address configured separately.
	/// </summary>
	public enum OutboundDeliveryBindingOption 
	{
		PrimaryIP,
		SpecifiedIP,
		DomainsIP,
		/// <summary>
		/// The store's names of the same choices (the service converts by name).
		/// </summary>
		singleBinding = SpecifiedIP,
		byDomain = DomainsIP
	}

}
