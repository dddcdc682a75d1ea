// Stand-in for Telerik RadControls: the heading row of a RadGrid.
namespace Telerik.WebControls
{
	public class GridHeaderItem : GridItem
	{
	}
}
