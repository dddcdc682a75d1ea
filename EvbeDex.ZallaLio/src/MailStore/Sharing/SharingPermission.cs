using System;

namespace EvbeDex.ZallaLio.MailStore.Sharing
{
	/// <summary>
	/// The rights a share gives on a folder, from none to the widest; stored by name in the
	/// folder's sharing.xml.
	/// </summary>
	[Serializable]
	public enum SharingPermission
	{
		None = 0,
		NoAccess = 1,
		AppendOnly = 2,
		Read = 3,
		ReadWrite = 4,
		Full = 5,
		Admin = 6
	}
}
