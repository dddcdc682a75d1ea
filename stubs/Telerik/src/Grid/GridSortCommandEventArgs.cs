// Stand-in for Telerik RadControls: the argument of a click on a sortable heading.
using System;

namespace Telerik.WebControls
{
	public class GridSortCommandEventArgs : EventArgs
	{
		public GridSortCommandEventArgs(string sortExpression)
		{
			SortExpression = sortExpression;
		}

		/// <summary>The column's sort expression and direction, e.g. "Subject ASC".</summary>
		public string SortExpression { get; private set; }

		/// <summary>Set by a handler that did the sorting itself.</summary>
		public bool Canceled { get; set; }
	}
}
