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
		// the names the service's converter gives the pages' choices: the same options as Anyone and Subscribers,
		// which the list checks
		AnyoneCanSend = Anyone,
		OnlySubscribersCanSend = Subscribers,
		OnlyListCanSend = 3
	}
}
