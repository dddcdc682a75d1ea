using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// The address of a mail gateway in front of the server; received headers it added are skipped
	/// when looking for the sender's address.
	/// </summary>
	[Serializable]
	public class GatewayIP
	{
		public string UID = "";
		public string IP = "";
		public string Description = "";
	}
}
