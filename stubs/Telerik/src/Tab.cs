// Stand-in for Telerik RadControls: Tab.
using System.Collections;
using System.Web.UI;

namespace Telerik.WebControls
{
	[ParseChildren(true)]
	public class Tab : NavigationItem
	{
		private readonly TabCollection children;

		public Tab()
		{
			children = new TabCollection(this);
		}

		public Tab(string text) : this()
		{
			Text = text;
		}

		/// <summary>ID of the page view this tab shows.</summary>
		public string PageViewID { get; set; }

		internal override object SaveExtra() { return PageViewID; }
		internal override void LoadExtra(object state) { PageViewID = (string)state; }

		[PersistenceMode(PersistenceMode.InnerProperty)]
		public TabCollection Tabs { get { return children; } }

		internal override IList ChildList { get { return children; } }
		internal override NavigationItem NewChild() { return new Tab(); }
	}
}
