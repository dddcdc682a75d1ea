using System;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// Represents the request parameters to make to retrieve statistics
	/// </summary>
	[Serializable]
	public class StatisticData2Request
	{
		/// <summary>
		/// The granular step of the request.
		/// </summary>
		public StatisticData2Step step;
		/// <summary>
		/// The types of statistics to retrieve.
		/// </summary>
		public StatisticData2Type[] types = new StatisticData2Type[0];
		
		/// <summary>
		/// The start date of the request.
		/// </summary>
		public DateTime startDate = DateTime.Now;
		/// <summary>
		/// The end date of the request.
		/// </summary>
		public DateTime endDate = DateTime.Now;

		/// <summary>
		/// Create a new StatisticData2Request.
		/// </summary>
		public StatisticData2Request(){}
	}

	/// <summary>
	/// A collection of StatisticData2 objects.
	/// </summary>
	[Serializable]
	public class StatisticDataResult
	{
		/// <summary>
		/// An array of DateTimes that apply to the stats collections results.
		/// </summary>
		public DateTime[] resultDates = new DateTime[0];
		/// <summary>
		/// An array of StatisticData2 objects containing the results.
		/// </summary>
		public StatisticData2[] results = new StatisticData2[0];
		/// <summary>
		/// Create a new StatisticDataResult.
		/// </summary>
		public StatisticDataResult(){}
	}

	/// <summary>
	/// Container for statistic data.
	/// </summary>
	[Serializable]
	public class StatisticData2
	{
		/// <summary>
		/// The type of statistic.
		/// </summary>
		public StatisticData2Type type;
		/// <summary>
		/// The recorded values. The values will match with a DateTime array available in the containing StatisticDataResult.
		/// </summary>
		public int[] values = new int[0];
		
		/// <summary>
		/// Create a new StatisticData2.
		/// </summary>
		public StatisticData2(){}
	}
}
