// Stand-in for Telerik RadControls: RadPanelItem.
using System.Collections;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.WebControls
{
	[ParseChildren(true)]
	public class RadPanelItem : NavigationItem
	{
		private readonly RadPanelItemCollection children;

		public RadPanelItem()
		{
			children = new RadPanelItemCollection(this);
		}

		public RadPanelItem(string text) : this()
		{
			Text = text;
		}

		private Control container;

		/// <summary>Controls shown inside the item (a panel template); they join the panel bar's control tree.</summary>
		public ControlCollection Controls
		{
			get
			{
				if (container == null)
				{
					container = new PlaceHolder();
					Control owner = Owner;
					if (owner != null)
						owner.Controls.Add(container);
				}
				return container.Controls;
			}
		}

		internal Control Container { get { return container; } }

		internal override void Attach(Control owner)
		{
			if (container != null && container.Parent == null)
				owner.Controls.Add(container);
			base.Attach(owner);
		}

		[PersistenceMode(PersistenceMode.InnerProperty)]
		public RadPanelItemCollection Items { get { return children; } }

		internal override IList ChildList { get { return children; } }
		internal override NavigationItem NewChild() { return new RadPanelItem(); }
	}
}
