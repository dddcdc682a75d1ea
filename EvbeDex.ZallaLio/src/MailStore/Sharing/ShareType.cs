using System;

namespace EvbeDex.ZallaLio.MailStore.Sharing
{
	/// <summary>
	/// What a share connector points at in the owner's account.
	/// </summary>
	[Serializable]
	public enum ShareType
	{
		Mailbox,
		MailFolder,
		Folder,
		Webmail,
		Calendar,
		Contact,
		AddressBook,
		Task,
		Tasks,
		Notes,
		DocumentFolder
	}
}
