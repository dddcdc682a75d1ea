/*
 * Describes one sync tool license for a domain: key, activation and validation strings, trial flag
 * and expiration.
 */
using System;

namespace EvbeDex.ZallaLio.Remoting
{
	[Serializable()]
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
