// Stand-in for Telerik RadControls: the bar between two panes (nothing to draw in plain HTML).
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.WebControls
{
	public class RadSplitBar : WebControl
	{
		protected override void Render(HtmlTextWriter writer)
		{
		}
	}
}
