using System;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// Represents a user defined report
	/// </summary>
	[Serializable]
	public class FavoriteReport
	{
		/// <summary>
		/// The relative order of this report versus any other favorite reports
		/// </summary>
		public int sortOrder;

		/// <summary>
		/// A GUID for this report
		/// </summary>
		public string id = ""; 

		/// <summary>
		/// A friendly name of this report
		/// </summary>
		public string name = "";

		/// <summary>
		/// The GUID of the report type
		/// </summary>
		public string idReport = "";

		/// <summary>
		/// The default date range for this report
		/// </summary>
		public string defaultDateRange = "";

		/// <summary>
		/// The number of rows to show of the query
		/// </summary>
		public int rowsToShow = 10;

		/// <summary>
		/// The column to sort by
		/// </summary>
		public string sortBy = "";

		/// <summary>
		/// The type of chart to show with this report, custom to the report
		/// </summary>
		public string chartType = "";

		/// <summary>
		/// For Reports that can show charts, this value have a specific meaning custom to each report
		/// </summary>
		public string chartValue1 = "";

		/// <summary>
		/// For Reports that can show charts, this value have a specific meaning custom to each report
		/// </summary>
		public string chartValue2 = "";

		/// <summary>
		/// The column to group the report by
		/// </summary>
		public string groupBy = "";
	}
}
