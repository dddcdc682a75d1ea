// Stand-in for Telerik RadControls: RadTabStrip.
using System;
using System.Web.UI;

namespace Telerik.WebControls
{
	public class RadTabStrip : NavigationControl
	{
		private readonly RootItem<Tab> root = new RootItem<Tab>();
		private readonly TabCollection items;

		public RadTabStrip()
		{
			items = new TabCollection(root);
			root.Items = items;
			root.Owner = this;
		}

		[PersistenceMode(PersistenceMode.InnerProperty)]
		public TabCollection Tabs { get { return items; } }

		internal override NavigationItem Root { get { return root; } }

		public event EventHandler TabClick;

		/// <summary>ID (or unique ID) of the RadMultiPage whose page view follows the selected tab.</summary>
		public string MultiPageID { get; set; }

		public int SelectedIndex
		{
			get
			{
				for (int i = 0; i < items.Count; i++)
					if (items[i].Selected)
						return i;
				return -1;
			}
			set
			{
				for (int i = 0; i < items.Count; i++)
					items[i].Selected = i == value;
			}
		}

		public Tab SelectedTab
		{
			get { int i = SelectedIndex; return i < 0 ? null : items[i]; }
		}

		internal RadMultiPage MultiPage
		{
			get
			{
				if (string.IsNullOrEmpty(MultiPageID))
					return null;
				Control c = NamingContainer != null ? NamingContainer.FindControl(MultiPageID) : null;
				if (c == null && Page != null)
					c = Page.FindControl(MultiPageID);
				return c as RadMultiPage;
			}
		}

		internal override void OnItemClick(NavigationItem item)
		{
			SelectedIndex = items.IndexOf((Tab)item);
			RadMultiPage multiPage = MultiPage;
			if (multiPage != null && SelectedIndex >= 0)
				multiPage.SelectedIndex = SelectedIndex;
			if (TabClick != null)
				TabClick(this, EventArgs.Empty);
		}
	}
}
