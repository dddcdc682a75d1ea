// Stand-in for Telerik RadControls: the argument of a move to another page.
using System;

namespace Telerik.WebControls
{
	public class GridPageChangedEventArgs : EventArgs
	{
		public GridPageChangedEventArgs(int newPageIndex)
		{
			NewPageIndex = newPageIndex;
		}

		public int NewPageIndex { get; private set; }
	}
}
