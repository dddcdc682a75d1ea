using System;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// The part of a message that a mailbox search looks at.
	/// </summary>
	[Serializable]
	public enum MailboxSearchType
	{
		Subject,
		From,
		To,
		Body,
		OnDate,
		GreaterThanDate,
		LessThanDate,
		GreaterThanSize,
		LessThanSize
	}
}
