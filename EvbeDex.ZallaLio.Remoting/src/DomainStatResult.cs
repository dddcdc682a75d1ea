using System;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// Contains a collection of DomainStatResultItem objects associated with a particular domain name.
	/// </summary>
	[Serializable]
	public class DomainStatResult
	{
		/// <summary>
		/// The domain name that these results are for.
		/// </summary>
		public string domainName = "";
		/// <summary>
		/// An array of DomainStatResultItems containing the actual results.
		/// </summary>
		public DomainStatResultItem[] results = new DomainStatResultItem[0];

		/// <summary>
		/// Create a new DomainStatResult.
		/// </summary>
		public DomainStatResult(){}
	}
}
