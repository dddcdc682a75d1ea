// Stand-in for Telerik RadControls: the argument of a menu item click.
using System;

namespace Telerik.WebControls
{
	public class RadMenuEventArgs : EventArgs
	{
		public RadMenuEventArgs(RadMenuItem item)
		{
			Item = item;
		}

		public RadMenuItem Item { get; private set; }
	}
}
