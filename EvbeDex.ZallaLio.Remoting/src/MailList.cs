/*
 * Defines the mail list enums for list files, posting permission, digest format and digest send
 * triggers. MailListPostOptions puts alias names on values 0 and 1 and fixes OnlyListCanSend at 4
 * and ModeratorWithApproval at 6. The other enums number their members implicitly from 0, so
 * inserting one shifts every later value.
 */
namespace EvbeDex.ZallaLio.Remoting {
	
	public enum MailListFileType {
		Header,		
		Footer,		
		DigestHeader,
		DigestFooter,
		DigestSeparator,
		SubscribeResponse,
		HelpResponse,
		BannedHosts,
		BannedIPs,
		BannedSenders,
		Both,
		HexFile,
		Moderators,
		Subscribers
	}

	public enum MailListPostOptions {
		Anyone,
		SubscribersOnly,
		ModeratorOnly,
		/// <summary>
		/// The service's names of the web's Anyone and SubscribersOnly are the same options.
		/// </summary>
		AnyoneCanSend = Anyone,
		OnlyListCanSend = 4,
		OnlySubscribersCanSend = SubscribersOnly,
		ModeratorWithApproval = 6
	}

	public enum MailListDigestSendType {
		/// <summary>
		/// Both is 0 here but 10 in MailListFileType, so the two same-named members are not
		/// interchangeable as numbers.
		/// </summary>
		Both,
		HTML,
		PlainText,
		Download,
		DownloadAndForward,
		ForwardOnly,
		OriginalsOnly,
		ResponsesOnly
	}

	public enum MailListDigestSendTriggerType {
		Daily,
		Weekly,
		Biweekly,
		Monthly,
		SizeExceeds,
		UserDefined,
		Manual,
		AtEveryWeekday,
		DateTime,
		Days,
		Disabled,
		EmailSize,
		EveryDayOnTheHour,
		EveryFriday,
		EveryMonday,
		EverySaturday,
		HourInterval,
		MessageCount,
		MinuteInterval,
		Receipt,
		SizeOfDigestInMB
	}
}
