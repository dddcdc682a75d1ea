using System;

namespace EvbeDex.ZallaLio.RelayServer
{
	/// <summary>
	/// A recipient the spool message is done with.
	/// </summary>
	public class CompletedRecipient : Recipient
	{
		public CompletedRecipient(string recipientAddress)
			: base(recipientAddress, recipientAddress, null)
		{
		}
	}
}
