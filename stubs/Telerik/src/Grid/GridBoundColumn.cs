// Stand-in for Telerik RadControls: a RadGrid column showing a field.
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.WebControls
{
	public class GridBoundColumn : GridColumn
	{
		public string DataField { get; set; }
		public string DataFormatString { get; set; }
		/// <summary>Whether the value is written as HTML (else encoded).</summary>
		public bool HtmlEncode { get; set; } = true;

		internal override void FillCell(TableCell cell, object dataItem)
		{
			object value = string.IsNullOrEmpty(DataField) ? null : DataBinder.Eval(dataItem, DataField);
			string text = value == null ? "" : string.IsNullOrEmpty(DataFormatString) ? Convert.ToString(value) : string.Format(DataFormatString, value);
			cell.Text = HtmlEncode ? HttpUtility.HtmlEncode(text) : text;
		}
	}
}
