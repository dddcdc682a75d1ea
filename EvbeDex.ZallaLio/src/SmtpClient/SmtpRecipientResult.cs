using System;

namespace EvbeDex.ZallaLio.SmtpClient
{
	/// <summary>
	/// Outcome of one recipient of an SMTP send: the server's reply code and text, or 0 when no
	/// server gave an answer (600 means the domain had no mail host in DNS).
	/// </summary>
	public class SmtpRecipientResult
	{
		public int errorCode = 0;
		public string errorText = "";
		public bool succeeded = false;
		public bool finished = false;
		public bool isOutgoingBlock = false;
	}
}
