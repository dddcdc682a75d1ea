// Stand-in for Telerik RadControls: RadMenu.
using System;
using System.Web.UI;

namespace Telerik.WebControls
{
	public class RadMenu : NavigationControl
	{
		private readonly RootItem<RadMenuItem> root = new RootItem<RadMenuItem>();
		private readonly RadMenuItemCollection items;

		public RadMenu()
		{
			items = new RadMenuItemCollection(root);
			root.Items = items;
			root.Owner = this;
		}

		[PersistenceMode(PersistenceMode.InnerProperty)]
		public RadMenuItemCollection Items { get { return items; } }

		internal override NavigationItem Root { get { return root; } }

		public event RadMenuEventHandler ItemClick;

		private readonly AnimationSettings expandAnimation = new AnimationSettings();
		private readonly AnimationSettings collapseAnimation = new AnimationSettings();

		public bool EnableScreenBoundaryDetection { get; set; }
		public int ExpandDelay { get; set; }
		public int CollapseDelay { get; set; }
		public AnimationSettings ExpandAnimation { get { return expandAnimation; } }
		public AnimationSettings CollapseAnimation { get { return collapseAnimation; } }

		/// <summary>Replaces the items with those of an XML document (an element with a Text attribute is an item).</summary>
		public void LoadXmlString(string xml)
		{
			LoadXml(xml);
		}

		internal override void OnItemClick(NavigationItem item)
		{
			if (ItemClick != null)
				ItemClick(this, new RadMenuEventArgs((RadMenuItem)item));
		}
	}
}
