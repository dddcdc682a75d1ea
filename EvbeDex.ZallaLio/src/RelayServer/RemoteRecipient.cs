using System;

namespace EvbeDex.ZallaLio.RelayServer
{
	/// <summary>
	/// A recipient delivered over SMTP to another server.
	/// </summary>
	public class RemoteRecipient : Recipient
	{
		public RemoteRecipient(string recipientAddress, string rootRecipient, InheritedRecipientSettings irs)
			: base(recipientAddress, rootRecipient, irs)
		{
		}
	}
}
