using System;
using System.Collections;
using System.Data;
using System.Reflection;
using System.Web;
using System.Web.UI.WebControls;

namespace EvbeDex.HyperControls
{
	/// <summary>A column of a HyperGrid: the field it shows, its heading, look and sort orders.</summary>
	public abstract class HGColumn
	{
		protected HGColumn(string dataField, string headerText)
		{
			DataField = dataField;
			HeaderText = headerText;
		}

		public string DataField { get; set; }
		public string HeaderText { get; set; }
		public string CssClass { get; set; }
		public HorizontalAlign HorizontalAlign { get; set; }

		/// <summary>Shows a dash in place of an empty value.</summary>
		public bool DashOnEmpty { get; set; }

		/// <summary>Lets long words break (a break opportunity every few characters).</summary>
		public bool InsertWBRs { get; set; }

		/// <summary>Sort strings of this column (empty when it does not sort).</summary>
		public string SortAscending { get; private set; }
		public string SortDescending { get; private set; }
		public string SortDefault { get; private set; }

		/// <summary>Whether the column takes a cell of the table (hidden columns only carry data).</summary>
		public virtual bool Visible { get { return true; } }

		public HGColumn EnableSorting(string ascending, string descending)
		{
			return EnableSorting(ascending, descending, ascending);
		}

		/// <summary>Lets the heading sort the grid; a first click sorts by the default order.</summary>
		public HGColumn EnableSorting(string ascending, string descending, string defaultSort)
		{
			SortAscending = ascending;
			SortDescending = descending;
			SortDefault = defaultSort;
			return this;
		}

		/// <summary>The HTML of this column's cell for a row.</summary>
		public virtual string RenderCell(object row)
		{
			return FormatText(Convert.ToString(GetValue(row, DataField)));
		}

		/// <summary>
		/// The cell's HTML for a text, with DashOnEmpty and InsertWBRs applied. The pages put HTML in their rows (check
		/// boxes, links, icons) and encode the text that needs it, so a cell's value is its HTML.
		/// </summary>
		protected string FormatText(string text)
		{
			if (string.IsNullOrEmpty(text))
				return DashOnEmpty ? "-" : "";
			if (!InsertWBRs)
				return text;
			System.Text.StringBuilder html = new System.Text.StringBuilder();
			for (int i = 0; i < text.Length; i += 4)
				html.Append(HttpUtility.HtmlEncode(text.Substring(i, Math.Min(4, text.Length - i)))).Append("<wbr>");
			return html.ToString();
		}

		/// <summary>The value of a field of a row: a data row's column, a dictionary entry, or a property or field of an object.</summary>
		public static object GetValue(object row, string field)
		{
			if (row == null || string.IsNullOrEmpty(field))
				return null;
			DataRowView view = row as DataRowView;
			if (view != null)
				row = view.Row;
			DataRow dataRow = row as DataRow;
			if (dataRow != null)
				return dataRow.Table.Columns.Contains(field) && dataRow[field] != DBNull.Value ? dataRow[field] : null;
			IDictionary dictionary = row as IDictionary;
			if (dictionary != null)
				return dictionary[field];
			const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase;
			PropertyInfo property = row.GetType().GetProperty(field, flags);
			if (property != null)
				return property.GetValue(row, null);
			FieldInfo member = row.GetType().GetField(field, flags);
			return member == null ? null : member.GetValue(row);
		}
	}
}
