using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// What triggers an auto-clean rule: the folder's size, or the age of its messages.
	/// </summary>
	[Serializable]
	public enum AutoCleanType
	{
		Size,
		Date
	}
}
