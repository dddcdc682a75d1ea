using System;

namespace EvbeDex.ZallaLio.SmtpClient
{
	/// <summary>
	/// One address handed to MessageDelivery.SendFile; its result is filled in by the send.
	/// </summary>
	public class Recipient
	{
		public string address;
		public string fwdDomain;
		public bool isForward;
		public SmtpRecipientResult result = new SmtpRecipientResult();

		public Recipient(string address, string fwdDomain, bool isForward)
		{
			this.address = address;
			this.fwdDomain = fwdDomain;
			this.isForward = isForward;
		}
	}
}
