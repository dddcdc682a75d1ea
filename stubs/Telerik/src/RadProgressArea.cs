// Stand-in for Telerik RadControls: upload progress display (nothing to show in plain HTML).
using System.Web.UI;

namespace Telerik.WebControls
{
	public class RadProgressArea : RadSkinnedControl
	{
		protected override void Render(HtmlTextWriter writer)
		{
		}
	}
}
