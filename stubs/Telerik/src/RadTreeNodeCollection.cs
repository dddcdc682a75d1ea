// Stand-in for Telerik RadControls: RadTreeNodeCollection.
namespace Telerik.WebControls
{
	public class RadTreeNodeCollection : NavigationItemCollection<RadTreeNode>
	{
		internal RadTreeNodeCollection(NavigationItem parent) : base(parent)
		{
		}
	}
}
