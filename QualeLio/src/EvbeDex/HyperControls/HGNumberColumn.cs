using System;
using System.Globalization;
using System.Web;

namespace EvbeDex.HyperControls
{
	/// <summary>A column showing a field as a number (with group separators when it is one).</summary>
	public class HGNumberColumn : HGColumn
	{
		public HGNumberColumn(string dataField, string headerText) : base(dataField, headerText)
		{
		}

		public override string RenderCell(object row)
		{
			object value = GetValue(row, DataField);
			if (value is int || value is long || value is uint || value is ulong || value is short)
				return Convert.ToInt64(value).ToString("N0", CultureInfo.CurrentCulture);
			return base.RenderCell(row);
		}
	}
}
