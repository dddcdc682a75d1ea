namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// How a folder is held: by nobody, by sessions that share it, or by one session alone.
	/// </summary>
	public enum MailboxAccessType
	{
		None,
		Shared,
		Exclusive
	}
}
