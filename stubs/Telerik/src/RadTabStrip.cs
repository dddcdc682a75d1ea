// Stand-in for Telerik RadControls: RadTabStrip.
using System;
using System.Collections.Specialized;
using System.Web.UI;

namespace Telerik.WebControls
{
	/// <summary>
	/// Without AutoPostBack a strip with a multipage switches its page views in the browser, as Telerik's does (a post
	/// back would lose what the page built for itself); a hidden field posts the selected tab.
	/// </summary>
	public class RadTabStrip : NavigationControl, IPostBackDataHandler
	{
		private const string SelectScript = @"function RadTabStripSelect(strip, index, views) {
	document.getElementById(strip + '_selected').value = index;
	var links = document.getElementById(strip).getElementsByTagName('a');
	for (var i = 0; i < links.length; i++) {
		var href = links[i].getAttribute('href') || '';
		if (href.indexOf('RadTabStripSelect(') >= 0)
			links[i].parentNode.classList.toggle('selected', href.indexOf(',' + index + ',[') >= 0);
	}
	for (var i = 0; i < views.length; i++)
		if (document.getElementById(views[i]))
			document.getElementById(views[i]).style.display = i == index ? '' : 'none';
}";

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

		private bool SwitchesInBrowser { get { return !AutoPostBack && MultiPage != null; } }

		internal override string ClickHref(NavigationItem item, string path)
		{
			if (!SwitchesInBrowser || item.ParentItem != null)
				return base.ClickHref(item, path);
			string views = "";
			foreach (Control view in MultiPage.Controls)
				views += (views.Length == 0 ? "'" : ",'") + view.ClientID + "'";
			return "javascript:RadTabStripSelect('" + ClientID + "'," + path + ",[" + views + "])";
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			if (SwitchesInBrowser)
				Page.ClientScript.RegisterClientScriptBlock(typeof(RadTabStrip), "select", SelectScript, true);
		}

		protected override void RenderContents(HtmlTextWriter writer)
		{
			base.RenderContents(writer);
			if (!SwitchesInBrowser)
				return;
			writer.AddAttribute(HtmlTextWriterAttribute.Type, "hidden");
			writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
			writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_selected");
			writer.AddAttribute(HtmlTextWriterAttribute.Value, SelectedIndex.ToString());
			writer.RenderBeginTag(HtmlTextWriterTag.Input);
			writer.RenderEndTag();
		}

		/// <summary>Selects the tab (and page view) chosen in the browser.</summary>
		bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
		{
			int index;
			if (int.TryParse(postCollection[postDataKey], out index) && index >= 0 && index < items.Count && MultiPage != null)
			{
				SelectedIndex = index;
				MultiPage.SelectedIndex = index;
			}
			return false;
		}

		void IPostBackDataHandler.RaisePostDataChangedEvent()
		{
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
