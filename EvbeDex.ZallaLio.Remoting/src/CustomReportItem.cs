using System;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// One report shown on a custom report, with the way it is to be displayed.
	/// </summary>
	[Serializable]
	public class CustomReportItem
	{
		public string id = "";
		public string idReport = "";

		public string name = "";
		public int rowsToShow = 10;

		public string sortBy = "";
		public int sortOrder = 0;

		public string chartType = "";
		public string chartValue1 = "";
		public string chartValue2 = "";

		public string groupBy = "";
	}
}
