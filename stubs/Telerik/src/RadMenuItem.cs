// Stand-in for Telerik RadControls: RadMenuItem.
using System.Collections;
using System.Web.UI;

namespace Telerik.WebControls
{
	[ParseChildren(true)]
	public class RadMenuItem : NavigationItem
	{
		private readonly RadMenuItemCollection children;

		public RadMenuItem()
		{
			children = new RadMenuItemCollection(this);
		}

		public RadMenuItem(string text) : this()
		{
			Text = text;
		}

		private readonly MenuGroupSettings groupSettings = new MenuGroupSettings();

		/// <summary>How the item's child group shows.</summary>
		public MenuGroupSettings GroupSettings { get { return groupSettings; } }

		[PersistenceMode(PersistenceMode.InnerProperty)]
		public RadMenuItemCollection Items { get { return children; } }

		internal override IList ChildList { get { return children; } }
		internal override NavigationItem NewChild() { return new RadMenuItem(); }
	}
}
