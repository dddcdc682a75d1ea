using System;
using System.Globalization;
using System.Web;

namespace EvbeDex.HyperControls
{
	/// <summary>A column showing a UTC date and time field moved to the user's time zone.</summary>
	public class HGDateTimeColumn : HGColumn
	{
		public HGDateTimeColumn(string dataField, string headerText) : base(dataField, headerText)
		{
		}

		/// <summary>Minutes added to the stored UTC time to give the user's local time.</summary>
		public int MinutesToAdjustTimeFromUTC { get; set; }

		public override string RenderCell(object row)
		{
			object value = GetValue(row, DataField);
			if (!(value is DateTime))
				return base.RenderCell(row);
			DateTime time = (DateTime)value;
			if (time == DateTime.MinValue)
				return "";
			return HttpUtility.HtmlEncode(time.AddMinutes(MinutesToAdjustTimeFromUTC).ToString("g", CultureInfo.CurrentCulture));
		}
	}
}
