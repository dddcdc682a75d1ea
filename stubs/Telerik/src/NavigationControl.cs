// Stand-in for Telerik RadControls: the common part of the tab strip, menu, panel bar and tree view.
using System;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.WebControls
{
	/// <summary>
	/// Renders its items as nested lists of links, keeps them in view state and raises a click event
	/// when an item without a link is clicked.
	/// </summary>
	[ParseChildren(true)]
	[PersistChildren(false)]
	public abstract class NavigationControl : WebControl, IPostBackEventHandler
	{
		public string Skin { get; set; }
		public string SkinsPath { get; set; }
		public bool AutoPostBack { get; set; }
		public bool CausesValidation { get; set; }

		internal abstract NavigationItem Root { get; }

		protected override HtmlTextWriterTag TagKey { get { return HtmlTextWriterTag.Div; } }

		protected override object SaveViewState()
		{
			return new Pair(base.SaveViewState(), Root.Save());
		}

		protected override void LoadViewState(object savedState)
		{
			Pair p = savedState as Pair;
			if (p == null)
				return;
			base.LoadViewState(p.First);
			if (p.Second != null)
				Root.Load(p.Second);
		}

		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
			base.AddAttributesToRender(writer);
			if (CssClass.Length == 0 && !string.IsNullOrEmpty(Skin))
				writer.AddAttribute(HtmlTextWriterAttribute.Class, Skin);
		}

		protected override void RenderContents(HtmlTextWriter writer)
		{
			RenderItems(writer, Root, "");
		}

		private void RenderItems(HtmlTextWriter writer, NavigationItem parent, string path)
		{
			IList items = parent.ChildList;
			if (items.Count == 0)
				return;
			writer.RenderBeginTag(HtmlTextWriterTag.Ul);
			for (int i = 0; i < items.Count; i++)
			{
				NavigationItem item = (NavigationItem)items[i];
				if (!item.Visible)
					continue;
				string itemPath = path.Length == 0 ? i.ToString() : path + ":" + i;
				string css = ((item.Selected ? "selected " : "") + (item.CssClass ?? "")).Trim();
				if (css.Length > 0)
					writer.AddAttribute(HtmlTextWriterAttribute.Class, css);
				writer.RenderBeginTag(HtmlTextWriterTag.Li);
				RenderBeforeItem(writer, item, itemPath);
				string href = item.NavigateUrl;
				if (string.IsNullOrEmpty(href) && item.PostBack && item.Enabled && Page != null)
					href = ClickHref(item, itemPath);
				if (!string.IsNullOrEmpty(href) && item.Enabled)
					writer.AddAttribute(HtmlTextWriterAttribute.Href, href);
				if (!string.IsNullOrEmpty(item.Target))
					writer.AddAttribute(HtmlTextWriterAttribute.Target, item.Target);
				if (!string.IsNullOrEmpty(item.ToolTip))
					writer.AddAttribute(HtmlTextWriterAttribute.Title, item.ToolTip);
				writer.RenderBeginTag(HtmlTextWriterTag.A);
				if (!string.IsNullOrEmpty(item.ImageUrl))
				{
					writer.AddAttribute(HtmlTextWriterAttribute.Src, ResolveClientUrl(item.ImageUrl));
					writer.AddAttribute(HtmlTextWriterAttribute.Alt, "");
					writer.RenderBeginTag(HtmlTextWriterTag.Img);
					writer.RenderEndTag();
				}
				// a tree node's text is HTML, as Telerik's tree renders it (the folders' and feeds' unread counts)
				if (item is RadTreeNode)
					writer.Write(item.Text);
				else
					writer.WriteEncodedText(item.Text ?? "");
				writer.RenderEndTag();
				RenderAfterItem(writer, item);
				RenderItems(writer, item, itemPath);
				writer.RenderEndTag();
			}
			writer.RenderEndTag();
		}

		/// <summary>The link of an item without a URL of its own: a post back naming the item's path.</summary>
		internal virtual string ClickHref(NavigationItem item, string path)
		{
			return Page.ClientScript.GetPostBackClientHyperlink(this, path);
		}

		/// <summary>Writes what stands before an item's link (a check box, an expand link).</summary>
		internal virtual void RenderBeforeItem(HtmlTextWriter writer, NavigationItem item, string path)
		{
		}

		/// <summary>Writes what stands after an item's link (the controls an item holds).</summary>
		internal virtual void RenderAfterItem(HtmlTextWriter writer, NavigationItem item)
		{
		}

		/// <summary>Reads items (Text, Value, NavigateUrl, ImageUrl ... as attributes) from XML; other attributes go to Attributes.</summary>
		internal void LoadXml(string xml)
		{
			System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
			doc.LoadXml(xml);
			Root.ChildList.Clear();
			LoadXml(doc.DocumentElement, Root);
		}

		private void LoadXml(System.Xml.XmlElement element, NavigationItem parent)
		{
			foreach (System.Xml.XmlNode node in element.ChildNodes)
			{
				System.Xml.XmlElement child = node as System.Xml.XmlElement;
				if (child == null)
					continue;
				if (child.Attributes["Text"] == null)
				{
					// a grouping element: its items belong to the parent
					LoadXml(child, parent);
					continue;
				}
				NavigationItem item = parent.NewChild();
				foreach (System.Xml.XmlAttribute a in child.Attributes)
				{
					System.Reflection.PropertyInfo prop = item.GetType().GetProperty(a.Name);
					if (prop != null && prop.CanWrite && prop.PropertyType == typeof(string))
						prop.SetValue(item, a.Value, null);
					else if (prop != null && prop.CanWrite && prop.PropertyType == typeof(bool))
						prop.SetValue(item, bool.Parse(a.Value), null);
					else
						item.Attributes[a.Name] = a.Value;
				}
				parent.ChildList.Add(item);
				LoadXml(child, item);
			}
		}

		internal NavigationItem FindByPath(string path)
		{
			NavigationItem item = Root;
			foreach (string part in path.Split(':'))
			{
				int i;
				if (!int.TryParse(part, out i) || i < 0 || i >= item.ChildList.Count)
					return null;
				item = (NavigationItem)item.ChildList[i];
			}
			return item;
		}

		internal IEnumerable AllItems(NavigationItem parent)
		{
			foreach (NavigationItem item in parent.ChildList)
			{
				yield return item;
				foreach (NavigationItem child in AllItems(item))
					yield return child;
			}
		}

		void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
		{
			if (OnCommand(eventArgument ?? ""))
				return;
			NavigationItem item = FindByPath(eventArgument ?? "");
			if (item == null)
				return;
			if (CausesValidation && Page != null)
				Page.Validate();
			OnItemClick(item);
		}

		/// <summary>Handles a post-back argument other than an item path; true when handled.</summary>
		internal virtual bool OnCommand(string argument)
		{
			return false;
		}

		/// <summary>Called when an item was clicked in the browser.</summary>
		internal abstract void OnItemClick(NavigationItem item);
	}
}
