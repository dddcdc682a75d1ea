// Stand-in for Telerik RadControls: RadPanelItemCollection.
namespace Telerik.WebControls
{
	public class RadPanelItemCollection : NavigationItemCollection<RadPanelItem>
	{
		internal RadPanelItemCollection(NavigationItem parent) : base(parent)
		{
		}
	}
}
