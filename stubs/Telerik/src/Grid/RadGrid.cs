// Stand-in for Telerik RadControls: a data grid with template pager, sorting and custom paging.
using System;
using System.Collections;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.WebControls
{
	/// <summary>
	/// Renders a table: a heading row (sortable headings post back "sort"), one GridDataItem per
	/// item of DataSource (ItemCreated, ItemDataBound) and a pager row from the table view's
	/// PagerTemplate. Commands of controls in the rows raise ItemCommand; "Page" commands (First,
	/// Prev, Next, Last or a 1-based number) then raise PageIndexChanged. With VirtualItemCount set,
	/// DataSource holds the current page only. The pager row is made again on post back so that its
	/// commands arrive; data rows come from binding.
	/// </summary>
	[ParseChildren(true)]
	[PersistChildren(false)]
	public class RadGrid : RadSkinnedControl, INamingContainer, IPostBackEventHandler
	{
		private readonly GridTableView masterTableView = new GridTableView();
		private readonly GridPagerStyle pagerStyle = new GridPagerStyle();
		private readonly TableItemStyle itemStyle = new TableItemStyle();
		private readonly GridDataItemCollection items = new GridDataItemCollection();
		private Table table;

		public delegate void GridItemEventHandler(object sender, GridItemEventArgs e);
		public delegate void GridCommandEventHandler(object source, GridCommandEventArgs e);
		public delegate void GridPageChangedEventHandler(object source, GridPageChangedEventArgs e);
		public delegate void GridSortCommandEventHandler(object source, GridSortCommandEventArgs e);

		public event GridItemEventHandler ItemCreated;
		public event GridItemEventHandler ItemDataBound;
		public event GridCommandEventHandler ItemCommand;
		public event GridPageChangedEventHandler PageIndexChanged;
		public event GridSortCommandEventHandler SortCommand;
		public event EventHandler DataBound;

		[PersistenceMode(PersistenceMode.InnerProperty)]
		public GridTableView MasterTableView { get { return masterTableView; } }

		public GridPagerStyle PagerStyle { get { return pagerStyle; } }
		public TableItemStyle ItemStyle { get { return itemStyle; } }
		public GridDataItemCollection Items { get { return items; } }
		public object DataSource { get; set; }
		public bool AllowSorting { get; set; }
		public bool EnableAJAX { get; set; }

		/// <summary>Requests are whole-page post backs here, never partial ones.</summary>
		public bool IsAjaxRequest { get { return false; } }

		public int PageSize
		{
			get { object o = ViewState["PageSize"]; return o == null ? 10 : (int)o; }
			set { ViewState["PageSize"] = value; }
		}

		public int CurrentPageIndex
		{
			get { object o = ViewState["CurrentPageIndex"]; return o == null ? 0 : (int)o; }
			set { ViewState["CurrentPageIndex"] = value; }
		}

		/// <summary>Number of items of all pages (the data source holds one page).</summary>
		public int VirtualItemCount
		{
			get { object o = ViewState["VirtualItemCount"]; return o == null ? 0 : (int)o; }
			set { ViewState["VirtualItemCount"] = value; }
		}

		public int PageCount
		{
			get { return PageSize <= 0 ? 1 : Math.Max(1, (VirtualItemCount + PageSize - 1) / PageSize); }
		}

		protected override HtmlTextWriterTag TagKey { get { return HtmlTextWriterTag.Div; } }

		/// <summary>On a post back without binding, the rows come back from view state (their texts) before the pager.</summary>
		protected override void CreateChildControls()
		{
			Controls.Clear();
			table = new Table();
			table.ID = "Table";
			table.CellSpacing = 0;
			Controls.Add(table);
			ArrayList saved = ViewState["Rows"] as ArrayList;
			if (saved != null)
				for (int r = 0; r < saved.Count; r++)
				{
					string[] texts = (string[])saved[r];
					GridItem row = r == 0 ? (GridItem)new GridHeaderItem() : new GridDataItem();
					row.ID = r == 0 ? "Header" : "Row" + (r - 1);
					row.ItemIndex = r - 1;
					row.CssClass = texts[0];
					for (int i = 1; i < texts.Length; i++)
					{
						TableCell cell = r == 0 ? new TableHeaderCell() : new TableCell();
						cell.Text = texts[i];
						GridColumn column = i - 1 < masterTableView.Columns.Count ? masterTableView.Columns[i - 1] : null;
						if (column != null)
						{
							cell.Visible = column.Visible && column.Display;
							if (row is GridDataItem && !string.IsNullOrEmpty(column.UniqueName))
								((GridDataItem)row).cells[column.UniqueName] = cell;
						}
						row.Cells.Add(cell);
					}
					table.Rows.Add(row);
					if (row is GridDataItem)
						items.Add((GridDataItem)row);
				}
			AddPager();
		}

		/// <summary>Keeps the rows' texts (and classes) so that a post back shows them without binding.</summary>
		private void SaveRows()
		{
			ArrayList saved = new ArrayList();
			foreach (TableRow row in table.Rows)
			{
				if (!(row is GridHeaderItem) && !(row is GridDataItem))
					continue;
				string[] texts = new string[row.Cells.Count + 1];
				texts[0] = row.CssClass;
				for (int i = 0; i < row.Cells.Count; i++)
					texts[i + 1] = row.Cells[i].Text;
				saved.Add(texts);
			}
			ViewState["Rows"] = saved;
		}

		public override void DataBind()
		{
			OnDataBinding(EventArgs.Empty);
			Controls.Clear();
			table = new Table();
			table.ID = "Table";
			table.CellSpacing = 0;
			Controls.Add(table);
			items.Clear();

			GridHeaderItem header = new GridHeaderItem();
			header.ID = "Header";
			foreach (GridColumn column in masterTableView.Columns)
			{
				TableHeaderCell cell = new TableHeaderCell();
				cell.Visible = column.Visible && column.Display;
				if (AllowSorting && !string.IsNullOrEmpty(column.SortExpression) && Page != null)
					cell.Text = "<a href=\"" + Page.ClientScript.GetPostBackClientHyperlink(this, "sort:" + column.SortExpression) + "\">" + column.HeaderText + "</a>";
				else
					cell.Text = column.HeaderText;
				header.Cells.Add(cell);
			}
			table.Rows.Add(header);
			OnItemCreated(header);

			IEnumerable data = DataSource as IEnumerable;
			if (DataSource is System.ComponentModel.IListSource)
				data = ((System.ComponentModel.IListSource)DataSource).GetList();
			int index = 0;
			if (data != null)
				foreach (object dataItem in data)
				{
					GridDataItem row = new GridDataItem();
					row.ID = "Row" + index;
					row.ItemIndex = index++;
					row.DataItem = dataItem;
					foreach (GridColumn column in masterTableView.Columns)
					{
						TableCell cell = new TableCell();
						cell.Visible = column.Visible && column.Display;
						if (!string.IsNullOrEmpty(column.UniqueName))
							row.cells[column.UniqueName] = cell;
						row.Cells.Add(cell);
					}
					table.Rows.Add(row);
					items.Add(row);
					OnItemCreated(row);
					for (int i = 0; i < masterTableView.Columns.Count; i++)
						masterTableView.Columns[i].FillCell(row.Cells[i], dataItem);
					row.DataBind();
					if (ItemDataBound != null)
						ItemDataBound(this, new GridItemEventArgs(row));
					row.DataItem = null;
				}
			if (items.Count == 0 && !string.IsNullOrEmpty(masterTableView.NoMasterRecordsText))
			{
				TableRow empty = new TableRow();
				TableCell cell = new TableCell();
				cell.ColumnSpan = Math.Max(1, masterTableView.Columns.Count);
				cell.Text = masterTableView.NoMasterRecordsText;
				empty.Cells.Add(cell);
				table.Rows.Add(empty);
			}
			SaveRows();
			AddPager();
			ChildControlsCreated = true;
			if (DataBound != null)
				DataBound(this, EventArgs.Empty);
		}

		private void AddPager()
		{
			GridPagerItem pager = new GridPagerItem();
			pager.ID = "Pager";
			TableCell cell = new TableCell();
			cell.ColumnSpan = Math.Max(1, masterTableView.Columns.Count);
			pager.Cells.Add(cell);
			if (masterTableView.PagerTemplate != null)
				masterTableView.PagerTemplate.InstantiateIn(cell);
			else if (!string.IsNullOrEmpty(pagerStyle.PagerTextFormat))
				cell.Text = string.Format(pagerStyle.PagerTextFormat, CurrentPageIndex + 1, PageCount);
			table.Rows.Add(pager);
			OnItemCreated(pager);
		}

		private void OnItemCreated(GridItem item)
		{
			if (ItemCreated != null)
				ItemCreated(this, new GridItemEventArgs(item));
		}

		protected override bool OnBubbleEvent(object source, EventArgs args)
		{
			CommandEventArgs command = args as CommandEventArgs;
			if (command == null)
				return false;
			GridItem item = null;
			for (Control c = source as Control; c != null && c != this; c = c.Parent)
				if (c is GridItem)
				{
					item = (GridItem)c;
					break;
				}
			if (ItemCommand != null)
				ItemCommand(this, new GridCommandEventArgs(item, command.CommandName, command.CommandArgument));
			if (command.CommandName == "Page")
			{
				string argument = Convert.ToString(command.CommandArgument);
				int target;
				switch (argument)
				{
					case "First": target = 0; break;
					case "Prev": target = Math.Max(0, CurrentPageIndex - 1); break;
					case "Next": target = Math.Min(PageCount - 1, CurrentPageIndex + 1); break;
					case "Last": target = PageCount - 1; break;
					default: target = int.TryParse(argument, out target) ? target - 1 : CurrentPageIndex; break;
				}
				CurrentPageIndex = Math.Max(0, target);
				if (PageIndexChanged != null)
					PageIndexChanged(this, new GridPageChangedEventArgs(CurrentPageIndex));
			}
			return true;
		}

		void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
		{
			if (eventArgument == null || !eventArgument.StartsWith("sort:"))
				return;
			string expression = eventArgument.Substring(5);
			string last = (string)ViewState["SortExpression"];
			string sort = expression + (last == expression + " ASC" ? " DESC" : " ASC");
			ViewState["SortExpression"] = sort;
			if (SortCommand != null)
				SortCommand(this, new GridSortCommandEventArgs(sort));
		}

		protected override void Render(HtmlTextWriter writer)
		{
			EnsureChildControls();
			if (!string.IsNullOrEmpty(itemStyle.CssClass) && table != null)
				table.CssClass = itemStyle.CssClass;
			base.Render(writer);
		}
	}
}
