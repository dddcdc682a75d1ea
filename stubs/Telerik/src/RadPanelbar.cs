// Stand-in for Telerik RadControls: RadPanelbar.
using System;
using System.Web.UI;

namespace Telerik.WebControls
{
	public class RadPanelbar : NavigationControl
	{
		private readonly RootItem<RadPanelItem> root = new RootItem<RadPanelItem>();
		private readonly RadPanelItemCollection items;

		public RadPanelbar()
		{
			items = new RadPanelItemCollection(root);
			root.Items = items;
			root.Owner = this;
		}

		[PersistenceMode(PersistenceMode.InnerProperty)]
		public RadPanelItemCollection Items { get { return items; } }

		internal override NavigationItem Root { get { return root; } }

		public event EventHandler ItemClick;

		public RadPanelItem FindItemByValue(string value)
		{
			foreach (RadPanelItem item in AllItems(root))
				if (item.Value == value)
					return item;
			return null;
		}

		internal override void RenderAfterItem(HtmlTextWriter writer, NavigationItem item)
		{
			Control container = ((RadPanelItem)item).Container;
			if (container != null)
				container.RenderControl(writer);
		}

		/// <summary>Item controls render inside their items only.</summary>
		protected override void RenderChildren(HtmlTextWriter writer)
		{
		}

		internal override void OnItemClick(NavigationItem item)
		{
			foreach (RadPanelItem other in AllItems(root))
				other.Selected = other == item;
			if (ItemClick != null)
				ItemClick(this, EventArgs.Empty);
		}
	}
}
