// Stand-in for Telerik RadControls: RadMenuItemCollection.
namespace Telerik.WebControls
{
	public class RadMenuItemCollection : NavigationItemCollection<RadMenuItem>
	{
		internal RadMenuItemCollection(NavigationItem parent) : base(parent)
		{
		}
	}
}
