// Stand-in for Telerik RadControls: a right-click menu of a tree view (its entries only).
using System.Collections.Generic;

namespace Telerik.WebControls.RadTreeViewContextMenu
{
	public class ContextMenu
	{
		private readonly List<ContextMenuItem> items = new List<ContextMenuItem>();

		public string Name { get; set; }
		public List<ContextMenuItem> Items { get { return items; } }
	}
}
