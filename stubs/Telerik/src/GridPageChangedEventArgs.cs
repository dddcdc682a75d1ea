// Stand-in for Telerik RadControls: GridPageChangedEventArgs.
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.WebControls
{
	public class GridPageChangedEventArgs : EventArgs
	{

	}
}
