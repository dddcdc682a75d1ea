using System;

namespace EvbeDex.ZallaLio.MailStore.Sharing
{
	/// <summary>
	/// The rights a share gives on a folder; stored by name in the folder's sharing.xml.
	/// </summary>
	[Serializable]
	public enum SharingPermission
	{
		None = 0,
		NoAccess = 1,
		Read = 2,
		AppendOnly = 3,
		ReadWrite = 4,
		Full = 5,
		Admin = 6
	}
}
