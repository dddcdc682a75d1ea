using System;
using EvbeDex.Common;
using System.Collections.Generic;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// Represents a custom report that has been defined
	/// </summary>
	[Serializable]
	public class CustomReport
	{
		/// <summary>
		/// Unique key
		/// </summary>
		public string id = "";
		/// <summary>
		/// Name of the report
		/// </summary>
		public string name = "";
		/// <summary>
		/// Default date range that the report should run for
		/// </summary>
		public string defaultDateRange = "";
		/// <summary>
		/// List of items to use in the report
		/// </summary>
		public CustomReportItem[] reportItems = new CustomReportItem[0];
	}
}
