// Stand-in for Telerik RadControls: the list of times a time picker offers.
using System;

namespace Telerik.WebControls
{
	public class RadTimeView
	{
		public TimeSpan StartTime { get; set; }
		public TimeSpan EndTime { get; set; }
		public TimeSpan Interval { get; set; }
		public int Columns { get; set; }
		public System.Web.UI.WebControls.Unit Width { get; set; }
	}
}
