using System;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// Represents a request for domain statistic information
	/// </summary>
	[Serializable]
	public class DomainStatRequest
	{
		/// <summary>
		/// How detailed the results should be (server time, daily, hourly, etc)
		/// </summary>
		public StatisticData2Step step;

		/// <summary>
		/// Start date of the requested date range
		/// </summary>
		public DateTime startDate = DateTime.Now;
		
		/// <summary>
		/// End date of the requested date range
		/// </summary>
		public DateTime endDate = DateTime.Now;
		
		/// <summary>
		/// Zero-based index of the time zone if not server time, otherwise must equal -1
		/// If not server time, this index assume the time zone index is the latest
		/// as retrieved from GetTimeZones (i.e. must not be reloaded if zone changes)
		/// </summary>
		public int timeZoneIndex;

		/// <summary>
		/// The stat types to retrieve
		/// </summary>
		public DomainStatType[] types = new DomainStatType[0];
	}
}
