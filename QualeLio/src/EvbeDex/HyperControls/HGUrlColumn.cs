using System;

namespace EvbeDex.HyperControls
{
	/// <summary>A hidden column giving each row a URL (the format with the field's value): where the row leads.</summary>
	public class HGUrlColumn : HGColumn
	{
		public HGUrlColumn(string dataField) : this(dataField, "{0}")
		{
		}

		public HGUrlColumn(string dataField, string urlFormat) : base(dataField, "")
		{
			UrlFormat = urlFormat;
		}

		public string UrlFormat { get; set; }

		public override bool Visible { get { return false; } }

		/// <summary>The row's URL, or null when the field is empty.</summary>
		public string GetUrl(object row)
		{
			string value = Convert.ToString(GetValue(row, DataField));
			return value.Length == 0 ? null : string.Format(UrlFormat, value);
		}
	}
}
