// Stand-in for Telerik RadControls: RadTreeView.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Web.UI;

namespace Telerik.WebControls
{
	/// <summary>
	/// A tree of links. Nodes may carry check boxes (posted back with the form) and may be expanded
	/// on the server (NodeExpand) when their ExpandMode asks for it.
	/// </summary>
	public class RadTreeView : NavigationControl, IPostBackDataHandler
	{
		public delegate void RadTreeViewEventHandler(object o, RadTreeNodeEventArgs e);

		private readonly RootItem<RadTreeNode> root = new RootItem<RadTreeNode>();
		private readonly RadTreeNodeCollection items;
		private readonly List<RadTreeViewContextMenu.ContextMenu> contextMenus = new List<RadTreeViewContextMenu.ContextMenu>();

		public RadTreeView()
		{
			items = new RadTreeNodeCollection(root);
			root.Items = items;
			root.Owner = this;
		}

		[PersistenceMode(PersistenceMode.InnerProperty)]
		public RadTreeNodeCollection Nodes { get { return items; } }

		internal override NavigationItem Root { get { return root; } }

		public event RadTreeViewEventHandler NodeClick;
		public event RadTreeViewEventHandler NodeExpand;

		/// <summary>Whether checkable nodes show check boxes.</summary>
		public bool CheckBoxes { get; set; }

		public List<RadTreeViewContextMenu.ContextMenu> ContextMenus { get { return contextMenus; } }

		public ArrayList CheckedNodes
		{
			get
			{
				ArrayList list = new ArrayList();
				foreach (RadTreeNode node in AllItems(root))
					if (node.Checked)
						list.Add(node);
				return list;
			}
		}

		public RadTreeNode FindNodeByValue(string value)
		{
			foreach (RadTreeNode node in AllItems(root))
				if (node.Value == value)
					return node;
			return null;
		}

		/// <summary>Replaces the nodes with those of an XML file (an element with a Text attribute is a node).</summary>
		public void LoadContentFile(string virtualPath)
		{
			string path = Page != null ? Page.Server.MapPath(virtualPath) : virtualPath;
			LoadXml(System.IO.File.ReadAllText(path));
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			if (CheckBoxes && Page != null)
				Page.RegisterRequiresPostBack(this);
		}

		internal override void RenderBeforeItem(HtmlTextWriter writer, NavigationItem item, string path)
		{
			RadTreeNode node = (RadTreeNode)item;
			if (CheckBoxes && node.Checkable)
			{
				writer.AddAttribute(HtmlTextWriterAttribute.Type, "checkbox");
				writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID + "$check");
				writer.AddAttribute(HtmlTextWriterAttribute.Value, path);
				if (node.Checked)
					writer.AddAttribute(HtmlTextWriterAttribute.Checked, "checked");
				writer.RenderBeginTag(HtmlTextWriterTag.Input);
				writer.RenderEndTag();
			}
			if (node.ExpandMode == ExpandMode.ServerSideCallBack && node.Nodes.Count == 0 && Page != null)
			{
				writer.AddAttribute(HtmlTextWriterAttribute.Href, Page.ClientScript.GetPostBackClientHyperlink(this, "expand:" + path));
				writer.AddAttribute(HtmlTextWriterAttribute.Class, "expand");
				writer.RenderBeginTag(HtmlTextWriterTag.A);
				writer.Write("+");
				writer.RenderEndTag();
			}
		}

		internal override void OnItemClick(NavigationItem item)
		{
			foreach (RadTreeNode other in AllItems(root))
				other.Selected = other == item;
			if (NodeClick != null)
				NodeClick(this, new RadTreeNodeEventArgs((RadTreeNode)item));
		}

		internal override bool OnCommand(string argument)
		{
			if (!argument.StartsWith("expand:"))
				return false;
			RadTreeNode node = FindByPath(argument.Substring(7)) as RadTreeNode;
			if (node != null)
			{
				node.Expanded = true;
				if (NodeExpand != null)
					NodeExpand(this, new RadTreeNodeEventArgs(node));
			}
			return true;
		}

		bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
		{
			string[] checkedPaths = postCollection.GetValues(UniqueID + "$check") ?? new string[0];
			foreach (RadTreeNode node in AllItems(root))
				if (node.Checkable)
					node.Checked = false;
			foreach (string path in checkedPaths)
			{
				NavigationItem node = FindByPath(path);
				if (node != null)
					node.Checked = true;
			}
			return false;
		}

		void IPostBackDataHandler.RaisePostDataChangedEvent()
		{
		}
	}
}
