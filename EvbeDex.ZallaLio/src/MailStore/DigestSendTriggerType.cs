using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// When a list digest is sent.
	/// </summary>
	public enum DigestSendTriggerType
	{
		Weekly,
		Manual,
		SizeExceeds,
		Daily,
		Biweekly,
		Monthly,
		UserDefined,
		Days,
		AtEveryWeekday,
		EveryDayOnTheHour,
		EveryFriday,
		EveryMonday,
		EverySaturday,
		SizeOfDigestInMB,
		DateTime,
		Disabled,
		EmailSize,
		HourInterval,
		MessageCount,
		MinuteInterval,
		Receipt
	}
}
