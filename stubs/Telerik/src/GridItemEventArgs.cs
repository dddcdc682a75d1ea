// Stand-in for Telerik RadControls: GridItemEventArgs.
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.WebControls
{
	public class GridItemEventArgs : EventArgs
	{

	}
}
