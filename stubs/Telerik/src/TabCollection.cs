// Stand-in for Telerik RadControls: TabCollection.
namespace Telerik.WebControls
{
	public class TabCollection : NavigationItemCollection<Tab>
	{
		internal TabCollection(NavigationItem parent) : base(parent)
		{
		}
	}
}
