using System;
using System.Text;
using System.Web;

namespace EvbeDex.HyperControls
{
	/// <summary>A column showing several fields (comma-separated names) one above the other.</summary>
	public class HGMultiLineData : HGColumn
	{
		/// <summary>The heading of one line of a multi-line column.</summary>
		public class HGMultiHeaderItem
		{
			public HGMultiHeaderItem(string text)
			{
				Text = text;
			}

			public string Text { get; set; }
		}

		private readonly HGMultiHeaderItem[] headers;

		public HGMultiLineData(string dataFields, params HGMultiHeaderItem[] headers) : base(dataFields, "")
		{
			this.headers = headers;
			string[] texts = new string[headers.Length];
			for (int i = 0; i < headers.Length; i++)
				texts[i] = headers[i].Text;
			HeaderText = string.Join(" / ", texts);
		}

		/// <summary>Whether long lines are cut at the cell's width.</summary>
		public bool HideOverflow { get; set; }

		public override string RenderCell(object row)
		{
			StringBuilder html = new StringBuilder();
			foreach (string field in DataField.Split(','))
				html.Append("<div" + (HideOverflow ? " style=\"overflow:hidden;white-space:nowrap\"" : "") + ">" + HttpUtility.HtmlEncode(Convert.ToString(GetValue(row, field.Trim()))) + "</div>");
			return html.ToString();
		}
	}
}
