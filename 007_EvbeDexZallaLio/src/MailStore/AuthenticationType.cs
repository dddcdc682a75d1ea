using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// How a domain authenticates SMTP senders.
	/// </summary>
	public enum AuthenticationType
	{
		SMTPAuth,
		SMTPAuthentication,
		SmtpAuth,
		Plain,
		PopBeforeSmtp,
		POPBeforeSMTPRestricted
	}
}
