using System;

namespace EvbeDex.Common.Xml
{
	/// <summary>
	/// The pair of SyncML anchors (last and next synchronisation marks) a sync session keeps.
	/// </summary>
	[Serializable]
	public class SyncAnchor
	{
		public string Last = "";
		public string Next = "";
	}
}
