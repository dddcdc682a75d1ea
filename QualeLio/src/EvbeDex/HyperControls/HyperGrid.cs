using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace EvbeDex.HyperControls
{
	/// <summary>
	/// A list of rows (a data table or objects) with check boxes, sortable headings and row links.
	/// The rows are rendered when bound and kept in view state; checked rows come back with the form;
	/// a click on a sortable heading posts back and raises SortChanged with the new sort string.
	/// </summary>
	public class HyperGrid : WebControl, IPostBackEventHandler
	{
		public delegate void RegenerateGridEventHandler(object sender, EventArgs args);
		public delegate void SortChangedEventHandler(object sender, SortChangedEventArgs args);

		public class SortChangedEventArgs : EventArgs
		{
			public SortChangedEventArgs(string sortString)
			{
				SortString = sortString;
			}

			public string SortString { get; private set; }
		}

		/// <summary>Page the preview pane shows when no row is chosen.</summary>
		public static string previewUrlDefault = "";

		private readonly HGColumnCollection columns = new HGColumnCollection();

		/// <summary>Raised when the grid's pager moved to another page: the page binds the grid again.</summary>
		public event RegenerateGridEventHandler RegenerateGrid;
		public event SortChangedEventHandler SortChanged;

		public HGColumnCollection Columns { get { return columns; } }
		public object DataSource { get; set; }

		/// <summary>The current sort string (one of the columns' sort strings).</summary>
		public string SortString { get; set; }
		public string SortUpImg { get; set; }
		public string SortDownImg { get; set; }

		/// <summary>Row (0-based, on this page) shown selected.</summary>
		public int SelectedIndex { get; set; } = -1;

		/// <summary>Column whose URL a row's link and double click open.</summary>
		public HGUrlColumn DoubleClickUrlColumn { get; set; }
		/// <summary>Column whose URL a click on a row passes to PreviewPaneCallback.</summary>
		public HGUrlColumn PreviewUrlColumn { get; set; }
		/// <summary>Column marking rows to show in bold.</summary>
		public HGFlagsColumn FlagsColumn { get; set; }
		/// <summary>Script function called with the row's URL on a double click (instead of opening it).</summary>
		public string DoubleClickCallback { get; set; }
		/// <summary>Script function called with the row's URL on a click.</summary>
		public string PreviewPaneCallback { get; set; }
		/// <summary>Script run when the Delete key is pressed on the grid.</summary>
		public string DeleteKeyCallback { get; set; }
		/// <summary>A grid whose rows are not selected or opened.</summary>
		public bool IsStaticGrid { get; set; }
		public bool UseAutoFocus { get; set; }
		public bool UseAutoSelect { get; set; }

		/// <summary>Keys of the rows bound (the check box column's, else the URL column's values).</summary>
		public List<string> rowIds
		{
			get
			{
				List<string> ids = (List<string>)ViewState["rowIds"];
				if (ids == null)
					ViewState["rowIds"] = ids = new List<string>();
				return ids;
			}
		}

		/// <summary>Values of the checked rows' check boxes, from the posted form.</summary>
		public List<string> CheckedRows
		{
			get
			{
				string[] values = Page == null ? null : Page.Request.Form.GetValues(CheckFieldName);
				return values == null ? new List<string>() : new List<string>(values);
			}
		}

		private string CheckFieldName { get { return UniqueID + "$check"; } }

		public T AddColumn<T>(T column) where T : HGColumn
		{
			columns.Add(column);
			return column;
		}

		/// <summary>Binds a list of objects whose properties (or fields) the columns name.</summary>
		public void QuickBind<T>(List<T> items)
		{
			DataSource = items;
			DataBind();
		}

		public void QuickBind(IEnumerable items)
		{
			DataSource = items;
			DataBind();
		}

		/// <summary>Tells the grid that its pager moved; the page then binds the grid again.</summary>
		internal void OnRegenerateGrid()
		{
			if (RegenerateGrid != null)
				RegenerateGrid(this, EventArgs.Empty);
		}

		public override void DataBind()
		{
			OnDataBinding(EventArgs.Empty);
			IEnumerable rows = DataSource as IEnumerable;
			DataTable table = DataSource as DataTable;
			if (table != null)
				rows = table.DefaultView;
			StringBuilder html = new StringBuilder();
			List<string> ids = rowIds;
			ids.Clear();
			HGColumn keyColumn = columns.Find(c => c is HGCheckBoxColumn) ?? (HGColumn)PreviewUrlColumn ?? DoubleClickUrlColumn;
			RenderHeader(html);
			int index = 0;
			if (rows != null)
				foreach (object row in rows)
				{
					if (keyColumn != null)
						ids.Add(Convert.ToString(HGColumn.GetValue(row, keyColumn.DataField)));
					RenderRow(html, row, index++);
				}
			ViewState["Html"] = html.ToString();
			columns.Bound = true;
		}

		private void RenderHeader(StringBuilder html)
		{
			html.Append("<tr class=\"GridHeader\">");
			foreach (HGColumn column in columns)
			{
				if (!column.Visible)
					continue;
				html.Append("<th" + CellAttributes(column) + ">");
				if (column is HGCheckBoxColumn)
					html.Append("<input type=\"checkbox\" onclick=\"var b=document.getElementsByName('" + CheckFieldName + "');for(var i=0;i<b.length;i++)b[i].checked=this.checked;\" />");
				else if (!string.IsNullOrEmpty(column.SortAscending) && Page != null)
				{
					string next = SortString == column.SortAscending ? column.SortDescending : SortString == column.SortDescending ? column.SortAscending : column.SortDefault;
					html.Append("<a href=\"" + HttpUtility.HtmlAttributeEncode(Page.ClientScript.GetPostBackClientHyperlink(this, "sort:" + next)) + "\">" + HttpUtility.HtmlEncode(column.HeaderText) + "</a>");
					string arrow = SortString == column.SortAscending ? SortUpImg : SortString == column.SortDescending ? SortDownImg : null;
					if (!string.IsNullOrEmpty(arrow))
						html.Append(" <img src=\"" + HttpUtility.HtmlAttributeEncode(arrow) + "\" alt=\"\" />");
				}
				else
					html.Append(HttpUtility.HtmlEncode(column.HeaderText));
				html.Append("</th>");
			}
			html.Append("</tr>");
		}

		private void RenderRow(StringBuilder html, object row, int index)
		{
			string url = DoubleClickUrlColumn == null ? null : DoubleClickUrlColumn.GetUrl(row);
			string previewUrl = PreviewUrlColumn == null ? null : PreviewUrlColumn.GetUrl(row);
			string css = (index % 2 == 1 ? "GridAltRow" : "GridRow") + (index == SelectedIndex ? " Selected" : "") + (FlagsColumn != null && FlagsColumn.IsFlagged(row) ? " Flagged" : "");
			html.Append("<tr class=\"" + css + "\"");
			if (!IsStaticGrid && url != null)
				html.Append(" ondblclick=\"" + HttpUtility.HtmlAttributeEncode(string.IsNullOrEmpty(DoubleClickCallback) ? "window.location.href='" + HttpUtility.JavaScriptStringEncode(url) + "';" : DoubleClickCallback + "('" + HttpUtility.JavaScriptStringEncode(url) + "');") + "\"");
			if (!IsStaticGrid && previewUrl != null && !string.IsNullOrEmpty(PreviewPaneCallback))
				html.Append(" onclick=\"" + HttpUtility.HtmlAttributeEncode("if (self." + PreviewPaneCallback + ") " + PreviewPaneCallback + "('" + HttpUtility.JavaScriptStringEncode(previewUrl) + "');") + "\"");
			html.Append(">");
			bool linked = false;
			foreach (HGColumn column in columns)
			{
				if (!column.Visible)
					continue;
				HGCheckBoxColumn check = column as HGCheckBoxColumn;
				if (check != null)
					check.FieldName = CheckFieldName;
				string cell = column.RenderCell(row);
				if (!linked && url != null && !IsStaticGrid && column.GetType() != typeof(HGCheckBoxColumn) && column.GetType() != typeof(HGImageColumn))
				{
					cell = "<a href=\"" + HttpUtility.HtmlAttributeEncode(url) + "\">" + cell + "</a>";
					linked = true;
				}
				html.Append("<td" + CellAttributes(column) + ">" + cell + "</td>");
			}
			html.Append("</tr>");
		}

		private static string CellAttributes(HGColumn column)
		{
			string attributes = string.IsNullOrEmpty(column.CssClass) ? "" : " class=\"" + HttpUtility.HtmlAttributeEncode(column.CssClass) + "\"";
			if (column.HorizontalAlign != HorizontalAlign.NotSet)
				attributes += " style=\"text-align:" + column.HorizontalAlign.ToString().ToLowerInvariant() + "\"";
			return attributes;
		}

		protected override HtmlTextWriterTag TagKey { get { return HtmlTextWriterTag.Table; } }

		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
			base.AddAttributesToRender(writer);
			if (string.IsNullOrEmpty(CssClass))
				writer.AddAttribute(HtmlTextWriterAttribute.Class, "HyperGrid");
			if (!string.IsNullOrEmpty(DeleteKeyCallback))
				writer.AddAttribute("onkeydown", "if (event.keyCode == 46) { " + DeleteKeyCallback + " }");
		}

		protected override void RenderContents(HtmlTextWriter writer)
		{
			writer.Write((string)ViewState["Html"] ?? "");
		}

		void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
		{
			if (eventArgument != null && eventArgument.StartsWith("sort:"))
			{
				SortString = eventArgument.Substring(5);
				if (SortChanged != null)
					SortChanged(this, new SortChangedEventArgs(SortString));
			}
		}
	}
}
