using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// How webmail orders a user's message list: InternalDate is the delivery date, Date the
	/// sent date.
	/// </summary>
	public enum MessageSortingOptions
	{
		InternalDate,
		Date,
		From,
		Size,
		Subject
	}
}
