using System;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// Represents a result to a stat request
	/// </summary>
	[Serializable]
	public class DomainStatDataResult
	{
		/// <summary>
		/// An arrary of dates for the result set. Will be requested step apart
		/// </summary>
		public DateTime[] resultDates = new DateTime[0];

		/// <summary>
		/// An array of results corresponding to the requested types
		/// </summary>
		public DomainStatData[] results = new DomainStatData[0];
	}
}
