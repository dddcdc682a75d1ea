// Stand-in for Telerik RadControls: how a menu item's child group shows.
using System.Web.UI.WebControls;

namespace Telerik.WebControls
{
	public class MenuGroupSettings
	{
		public Unit Height { get; set; }
	}
}
