using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// How a domain authenticates SMTP senders. The service casts the remoting contract's AuthenticationType
	/// to this one by number and reads this one back by name, so each number here bears a name of the same
	/// number there (ignoring case) or one that leads back to it.
	/// </summary>
	public enum AuthenticationType
	{
		SMTPAuth,
		WindowsDomain,
		POPBeforeSMTPRestricted,
		Plain,
		SmtpAuth,
		SMTPAuthentication,
		PopBeforeSmtp
	}
}
