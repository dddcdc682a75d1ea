// Stand-in for Telerik RadControls: the columns of a RadGrid, found by unique name.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Telerik.WebControls
{
	public class GridColumnCollection : List<GridColumn>
	{
		public GridColumn FindByUniqueName(string uniqueName)
		{
			return Find(c => string.Equals(c.UniqueName, uniqueName, StringComparison.OrdinalIgnoreCase));
		}
	}
}
