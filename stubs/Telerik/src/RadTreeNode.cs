// Stand-in for Telerik RadControls: RadTreeNode.
using System.Collections;
using System.Web.UI;

namespace Telerik.WebControls
{
	[ParseChildren(true)]
	public class RadTreeNode : NavigationItem
	{
		private readonly RadTreeNodeCollection children;

		public RadTreeNode()
		{
			children = new RadTreeNodeCollection(this);
		}

		public RadTreeNode(string text) : this()
		{
			Text = text;
		}

		public RadTreeNode(string text, string value) : this(text)
		{
			Value = value;
		}

		public RadTreeNode(string text, string value, string navigateUrl) : this(text, value)
		{
			NavigateUrl = navigateUrl;
		}

		/// <summary>Whether the node shows a check box (when its tree has CheckBoxes on).</summary>
		public bool Checkable { get; set; } = true;

		public ExpandMode ExpandMode { get; set; }

		public RadTreeNode Parent { get { return ParentItem as RadTreeNode; } }

		internal override object SaveExtra() { return new Pair(Checkable, (int)ExpandMode); }

		internal override void LoadExtra(object state)
		{
			Pair p = (Pair)state;
			Checkable = (bool)p.First;
			ExpandMode = (ExpandMode)(int)p.Second;
		}

		[PersistenceMode(PersistenceMode.InnerProperty)]
		public RadTreeNodeCollection Nodes { get { return children; } }

		internal override IList ChildList { get { return children; } }
		internal override NavigationItem NewChild() { return new RadTreeNode(); }
	}
}
