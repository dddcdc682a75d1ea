using System;

namespace EvbeDex.ZallaLio.Dk
{
	/// <summary>
	/// A domain's DomainKeys signing key (PEM), its selector and the canonicalization used
	/// ("nofws" or "simple").
	/// </summary>
	[Serializable]
	public class DK_DomainInfo
	{
		public string selector = "";
		public string canonicalizationAlgorithm = "nofws";
		public string privateKey = "";
		public string publicKey = "";
	}
}
