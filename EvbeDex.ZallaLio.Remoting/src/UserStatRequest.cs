using System;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// Represents a request for user statistic information
	/// </summary>
	[Serializable]
	public class UserStatRequest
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
		/// Zero-based index of the time zone if not server time, otherwise -1
		/// </summary>
		public int timeZoneIndex;

		/// <summary>
		/// The stat types to retrieve
		/// </summary>
		public UserStatType[] types = new UserStatType[0];
	}
}
