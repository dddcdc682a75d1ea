using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// Whether an IP access entry lets an address in or keeps it out.
	/// </summary>
	public enum IPAccessType
	{
		Allow,
		Deny
	}
}
