using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// The service a blocking rule or an IP access list is for.
	/// </summary>
	public enum ServerType
	{
		Smtp,
		Pop,
		Imap,
		Ldap,
		EmailHarvest,
		GreyList,
		MailServer,
		POP3,
		IMAP,
		Frontier
	}
}
