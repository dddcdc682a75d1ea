using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// A synchronisation tool licence a domain holds.
	/// </summary>
	[Serializable]
	public class SyncToolLicense
	{
		public bool Trial = false;
		public string License = "";
		public DateTime Expiration = DateTime.MinValue;
		public string Validation = "";
		public string Domain = "";
		public string ActivationKey = "";
	}
}
