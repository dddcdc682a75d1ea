using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// Who may post to a mailing list.
	/// </summary>
	public enum PostPermissionType
	{
		Moderator,
		Subscribers,
		Anyone,
		AnyoneCanSend,
		OnlySubscribersCanSend,
		OnlyListCanSend
	}
}
