using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// What deleting a message in webmail does for a user. The callers name some choices in
	/// more than one way; those names share one value.
	/// </summary>
	public enum DeleteOptions
	{
		Default,
		MoveToTrash,
		MoveToFolder,
		UnmarkAfterSelect,
		UnmarkViaSwift,
		Immediate,
		None,
		DeleteToFolder = MoveToFolder,
		SoftDelete = UnmarkAfterSelect,
		HardDelete = Immediate,
		ShiftDelete = Immediate,
		autoPurge = Immediate,
		markDeleted = UnmarkAfterSelect,
		markDeletedAndHide = UnmarkViaSwift,
		moveToDeletedItems = MoveToTrash
	}
}
