using System;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// Represents a stat requested for a domain
	/// </summary>
	[Serializable]
	public class DomainStatData
	{
		/// <summary>
		/// Identifies the stat
		/// </summary>
		public DomainStatType type;

		/// <summary>
		/// Array of values that correspond to the dates in the date set
		/// </summary>
		public int[] values = new int[0];
	}
}
