namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// Determines what type of flag update to perform
	/// </summary>
	public enum MessageFlagUpdateType 
	{
		/// <summary>
		/// Leave keeps the flag as it is; True sets it and False clears it.
		/// </summary>
		Leave,
		True,
		False,
		Active = True,
		Unchanged = Leave
	}

	/// <summary>
	/// The indexed folder options
	/// </summary>
	public enum MailboxFolder 
	{
		/// <summary>
		/// Undefined is the first member, so it is the default value of an unset field.
		/// </summary>
		Undefined,
		Inbox,
		Drafts,
		SentItems,
		DeletedItems,
		JunkEmail
	}

	/// <summary>
	/// What property to sort the message list by
	/// </summary>
	public enum MessageSortType 
	{
		Date,
		Size,
		Subject,
		From,
		To,
		/// <summary>
		/// InternalDate sorts by when the server stored the message rather than by the Date header.
		/// </summary>
		InternalDate
	}
}
