namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// The answer to a request for a mailbox. Callers name the granted answer in several ways,
	/// which all share one value.
	/// </summary>
	public enum MailboxAccessReplyType
	{
		OK = 0,
		Success = 0,
		AccessGranted = 0,
		GrantedReadWrite = 0,
		ExistingMailbox = 0,
		Accessed = 1,
		Locked = 2,
		NotFound = 3
	}
}
