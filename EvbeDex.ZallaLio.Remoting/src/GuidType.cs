using System;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// The kind of item a SyncML id mapping stands for.
	/// </summary>
	[Serializable]
	public enum GuidType
	{
		Contact,
		Calendar,
		Task,
		Note
	}
}
