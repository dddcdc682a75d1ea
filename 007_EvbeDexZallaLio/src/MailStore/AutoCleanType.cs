using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// What an auto-clean rule measures.
	/// </summary>
	public enum AutoCleanType
	{
		Mailbox,
		FolderSize,
		ProcessBySize,
		Size
	}
}
