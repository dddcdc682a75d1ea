/*
 * Models a report as a named list of charts, each chart with a time offset, an offset type and a
 * time span, and each chart as a list of items that pair a reporting type with a color.
 */
using System;
using System.Collections.Generic;

namespace EvbeDex.ZallaLio.Remoting
{
	[Serializable()]
	public class ReportingItem
	{
		public ReportingItems type;

		public string color;
}

	[Serializable()]
	public class ReportingChart
	{
		public string name;

		public int offsetTime;

		public ReportingOffsetType offsetType;

		public ReportingTimeSpan timeSpan;

		public List<ReportingItem> reports = new List<ReportingItem>();
	}

	[Serializable()]
	public class ReportingReport
	{
		public string guid;

		public string name;

		public List<ReportingChart> charts = new List<ReportingChart>();
	}
}
