using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// A text file of a mailing list.
	/// </summary>
	public enum ListFileType
	{
		Header,
		Footer,
		DigestHeader,
		DigestFooter,
		DigestSeparator,
		HelpResponse,
		SubscribeResponse,
		Both,
		Subscribers,
		Moderators,
		BannedSenders,
		HexFile,
		BannedHosts,
		BannedIPs
	}
}
