using System;
using System.Web;

namespace EvbeDex.HyperControls
{
	/// <summary>A column showing an image whose URL is the format with the field's value.</summary>
	public class HGImageColumn : HGColumn
	{
		public HGImageColumn(string dataField, string urlFormat) : base(dataField, "")
		{
			UrlFormat = urlFormat;
		}

		public string UrlFormat { get; set; }

		public override string RenderCell(object row)
		{
			string value = Convert.ToString(GetValue(row, DataField));
			if (value.Length == 0)
				return "";
			return "<img src=\"" + HttpUtility.HtmlAttributeEncode(string.Format(UrlFormat, value)) + "\" alt=\"\" />";
		}
	}
}
