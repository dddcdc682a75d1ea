// Stand-in for Telerik RadControls: the invisible root that holds a navigation control's top items.
using System.Collections;
using System.Web.UI;

namespace Telerik.WebControls
{
	internal class RootItem<T> : NavigationItem, IRootItem where T : NavigationItem, new()
	{
		internal IList Items;

		public Control Owner { get; set; }

		internal RootItem()
		{
		}

		internal override IList ChildList { get { return Items; } }
		internal override NavigationItem NewChild() { return new T(); }
	}
}
