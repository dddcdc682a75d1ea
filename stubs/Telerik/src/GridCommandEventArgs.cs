// Stand-in for Telerik RadControls: GridCommandEventArgs.
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.WebControls
{
	public class GridCommandEventArgs : EventArgs
	{

	}
}
