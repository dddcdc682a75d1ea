// Stand-in for Telerik RadControls: the pager row of a RadGrid.
namespace Telerik.WebControls
{
	public class GridPagerItem : GridItem
	{
	}
}
