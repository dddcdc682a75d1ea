// Stand-in for Telerik RadControls: holds the page's pop-up windows.
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.WebControls
{
	[ParseChildren(false)]
	[PersistChildren(true)]
	public class RadWindowManager : RadSkinnedControl
	{
		public ControlCollection Windows { get { return Controls; } }

		protected override void Render(HtmlTextWriter writer)
		{
		}
	}
}
