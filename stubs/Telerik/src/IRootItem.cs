// Stand-in for Telerik RadControls: marks the invisible root item of a navigation control.
using System.Web.UI;

namespace Telerik.WebControls
{
	internal interface IRootItem
	{
		Control Owner { get; }
	}
}
