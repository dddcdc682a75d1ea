// Stand-in for Telerik RadControls: a data row of a RadGrid; its cells are found by column unique name.
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;

namespace Telerik.WebControls
{
	public class GridDataItem : GridItem
	{
		internal readonly Dictionary<string, TableCell> cells = new Dictionary<string, TableCell>(StringComparer.OrdinalIgnoreCase);

		public TableCell this[string uniqueName] { get { return cells[uniqueName]; } }
	}
}
