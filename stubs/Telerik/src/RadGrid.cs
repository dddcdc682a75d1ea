// Stand-in for Telerik RadControls: RadGrid.
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.WebControls
{
	public class RadGrid : WebControl
	{

	}
}
