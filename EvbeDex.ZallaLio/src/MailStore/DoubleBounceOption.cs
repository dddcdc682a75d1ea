using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// What becomes of a bounce that cannot be delivered.
	/// </summary>
	public enum DoubleBounceOption
	{
		Drop,
		Catchall,
		Postmaster,
		Rename,
		deliverToPostmaster
	}
}
