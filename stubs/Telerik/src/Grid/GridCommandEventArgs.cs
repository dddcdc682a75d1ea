// Stand-in for Telerik RadControls: the argument of a command raised by a control of a row.
using System;

namespace Telerik.WebControls
{
	public class GridCommandEventArgs : EventArgs
	{
		public GridCommandEventArgs(GridItem item, string commandName, object commandArgument)
		{
			Item = item;
			CommandName = commandName;
			CommandArgument = commandArgument;
		}

		public GridItem Item { get; private set; }
		public string CommandName { get; private set; }
		public object CommandArgument { get; private set; }
		public bool Canceled { get; set; }
	}
}
