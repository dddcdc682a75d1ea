using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// What deleting a message in webmail does.
	/// </summary>
	public enum DeleteOptionType
	{
		Default,
		MoveToTrash,
		MoveToFolder,
		DeleteToFolder,
		SoftDelete,
		HardDelete,
		ShiftDelete,
		EmptyTrash,
		DeleteSeconds,
		RetainSeconds,
		None
	}
}
