using System;

using EvbeDex.ZallaLio.Remoting;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// A class representing the DKIM settings for a domain
	/// </summary>
	[Serializable]
	public class DK_DomainInfo
	{
		/// <summary>
		/// The selector of the domain key
		/// </summary>
		public string selector = "";

		/// <summary>
		/// The canonicalization alogorithm for headers and message - may be nofws or simple
		/// </summary>
		public string canonicalizationAlgorithm = "nofws";

		/// <summary>
		/// The DKIM private key
		/// </summary>
		public string privateKey = "";

		/// <summary>
		/// The DKIM public key
		/// </summary>
		public string publicKey = "";
	}
}
