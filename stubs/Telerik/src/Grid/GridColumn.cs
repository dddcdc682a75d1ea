// Stand-in for Telerik RadControls: a column of a RadGrid.
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.WebControls
{
	public abstract class GridColumn
	{
		public string UniqueName { get; set; }
		public string HeaderText { get; set; }
		public string SortExpression { get; set; }
		/// <summary>Whether the column shows (its cells still exist when it does not).</summary>
		public bool Display { get; set; } = true;
		public bool Visible { get; set; } = true;

		/// <summary>Fills a data row's cell of this column.</summary>
		internal abstract void FillCell(TableCell cell, object dataItem);
	}
}
