// Stand-in for Telerik RadControls: the common part of tabs, menu items, panel items and tree nodes.
using System;
using System.Collections;
using System.Web.UI;

namespace Telerik.WebControls
{
	/// <summary>An entry of a navigation control: text, value, link, image, state and child entries.</summary>
	public abstract class NavigationItem
	{
		private readonly AttributeCollection attributes = new AttributeCollection(new StateBag(true));
		internal NavigationItem parentItem;
		internal Control owner;

		public string Text { get; set; }
		public string Value { get; set; }
		public string NavigateUrl { get; set; }
		public string ImageUrl { get; set; }
		public string Target { get; set; }
		public string ToolTip { get; set; }
		public string CssClass { get; set; }
		public string Category { get; set; }
		public bool Selected { get; set; }
		public bool Enabled { get; set; } = true;
		public bool Visible { get; set; } = true;
		public bool Expanded { get; set; }
		public bool Checked { get; set; }
		public bool PostBack { get; set; } = true;
		public string ID { get; set; }
		public AttributeCollection Attributes { get { return attributes; } }

		/// <summary>The item this one is a child of (null for a top item).</summary>
		internal NavigationItem ParentItem
		{
			get { return parentItem is IRootItem ? null : parentItem; }
		}

		/// <summary>The control the item belongs to, once it is in one.</summary>
		internal Control Owner
		{
			get
			{
				NavigationItem item = this;
				while (item.parentItem != null)
					item = item.parentItem;
				IRootItem root = item as IRootItem;
				return root == null ? null : root.Owner;
			}
		}

		/// <summary>Called when the item (or an ancestor) joins a control; items holding controls add them there.</summary>
		internal virtual void Attach(Control owner)
		{
			foreach (NavigationItem child in ChildList)
				child.Attach(owner);
		}

		/// <summary>State of the item's own kind, kept with the rest.</summary>
		internal virtual object SaveExtra() { return null; }
		internal virtual void LoadExtra(object state) { }

		internal abstract IList ChildList { get; }
		internal abstract NavigationItem NewChild();

		internal int Index
		{
			get
			{
				IList siblings = parentItem != null ? parentItem.ChildList : null;
				return siblings == null ? -1 : siblings.IndexOf(this);
			}
		}

		/// <summary>Position path from the root, e.g. "0:2:1", used as post-back argument.</summary>
		internal string Path;

		internal object Save()
		{
			ArrayList attrs = new ArrayList();
			foreach (string key in attributes.Keys)
			{
				attrs.Add(key);
				attrs.Add(attributes[key]);
			}
			ArrayList children = new ArrayList();
			foreach (NavigationItem child in ChildList)
				children.Add(child.Save());
			return new object[] { Text, Value, NavigateUrl, ImageUrl, Target, ToolTip, CssClass, Category,
				Selected, Enabled, Visible, Expanded, Checked, PostBack, ID, attrs, children, SaveExtra() };
		}

		internal void Load(object state)
		{
			object[] s = (object[])state;
			Text = (string)s[0]; Value = (string)s[1]; NavigateUrl = (string)s[2]; ImageUrl = (string)s[3];
			Target = (string)s[4]; ToolTip = (string)s[5]; CssClass = (string)s[6]; Category = (string)s[7];
			Selected = (bool)s[8]; Enabled = (bool)s[9]; Visible = (bool)s[10]; Expanded = (bool)s[11];
			Checked = (bool)s[12]; PostBack = (bool)s[13]; ID = (string)s[14];
			ArrayList attrs = (ArrayList)s[15];
			for (int i = 0; i < attrs.Count; i += 2)
				attributes[(string)attrs[i]] = (string)attrs[i + 1];
			LoadExtra(s[17]);
			ChildList.Clear();
			foreach (object childState in (ArrayList)s[16])
			{
				NavigationItem child = NewChild();
				child.Load(childState);
				ChildList.Add(child);
			}
		}
	}
}
