// Stand-in for Telerik RadControls: the argument of a tree node event.
using System;

namespace Telerik.WebControls
{
	public class RadTreeNodeEventArgs : EventArgs
	{
		public RadTreeNodeEventArgs(RadTreeNode node)
		{
			NodeClicked = node;
		}

		public RadTreeNode NodeClicked { get; private set; }
	}
}
