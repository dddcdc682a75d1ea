// Stand-in for Telerik RadControls: a web control with a skin name and skin folder.
using System.Web.UI.WebControls;

namespace Telerik.WebControls
{
	public abstract class RadSkinnedControl : WebControl
	{
		public string Skin { get; set; }
		public string SkinsPath { get; set; }
	}
}
