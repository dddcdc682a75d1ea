// Stand-in for Telerik RadControls: GridSortCommandEventArgs.
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.WebControls
{
	public class GridSortCommandEventArgs : EventArgs
	{

	}
}
