using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// Which headers webmail shows with a message.
	/// </summary>
	public enum HeaderDisplayOptions
	{
		Basic,
		Full
	}
}
