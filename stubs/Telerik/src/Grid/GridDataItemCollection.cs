// Stand-in for Telerik RadControls: the data rows of a RadGrid.
using System.Collections.Generic;

namespace Telerik.WebControls
{
	public class GridDataItemCollection : List<GridDataItem>
	{
	}
}
