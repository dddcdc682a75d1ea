using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// Takes the next batch of a list's subscriber addresses.
	/// </summary>
	public delegate void ListSubcriberFeederDelegate(string[] subscribers);
}
