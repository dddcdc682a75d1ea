// Stand-in for Telerik RadControls: the argument of a row being created or bound.
using System;

namespace Telerik.WebControls
{
	public class GridItemEventArgs : EventArgs
	{
		public GridItemEventArgs(GridItem item)
		{
			Item = item;
		}

		public GridItem Item { get; private set; }
	}
}
