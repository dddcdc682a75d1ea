using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using EvbeDex.Web.Controls;
using Telerik.WebControls;

namespace EvbeDex.Web
{
	/// <summary>
	/// Sets up the RadControls of a page the same way everywhere: the skin of the page's theme,
	/// localized tab texts, the sidebar's panel templates, the tree of the current page and the
	/// sizes and toggles saved in cookies. Tabs, menu, panel bar and tree items
	/// written with a resource ID as their text show that resource's text.
	/// </summary>
	public static class RadHelper
	{
		/// <summary>Name of the frame showing the pages (the content pane of the root master page).</summary>
		public const string ContentFrame = "PaneFrame";

		private static string SkinsPath(Control page)
		{
			Page p = page as Page ?? page.Page;
			return WebPath.VirtualSkinPath + (p != null ? p.Theme : "") + "/Controls/";
		}

		/// <summary>Localizes the tabs ('@' global, '$' page, '#' common resource), links the multipage and selects the first tab on a first load.</summary>
		public static void Setup(RadTabStrip tabStrip, RadMultiPage multiPage, Control page)
		{
			tabStrip.Skin = "TabStrip";
			tabStrip.SkinsPath = SkinsPath(page);
			if (multiPage != null)
				tabStrip.MultiPageID = multiPage.ID;
			foreach (Tab tab in tabStrip.Tabs)
				tab.Text = Localize(tab.Text, page);
			if (tabStrip.SelectedIndex < 0 && tabStrip.Tabs.Count > 0)
			{
				tabStrip.SelectedIndex = 0;
				if (multiPage != null)
					multiPage.SelectedIndex = 0;
			}
		}

		/// <summary>The text of a resource ID ('@' global, '$' page, '#' common resource); any other text as it is.</summary>
		public static string Localize(string text, Control page)
		{
			if (text == null || text.Length < 2)
				return text;
			if (text[0] == '@')
				return Localizer.Global(text);
			if (text[0] == '$')
				return Localizer.PageString(page, text.Substring(1));
			if (text[0] == '#')
				return Localizer.Global(text.Substring(1));
			return text;
		}

		/// <summary>Localizes the menu's items and the skin.</summary>
		public static void Setup(RadMenu menu, Control page)
		{
			menu.Skin = "Menu";
			menu.SkinsPath = SkinsPath(page);
			Localize(menu.Items, page);
		}

		private static void Localize(RadMenuItemCollection items, Control page)
		{
			foreach (RadMenuItem item in items)
			{
				item.Text = Localize(item.Text, page);
				Localize(item.Items, page);
			}
		}

		private static void Localize(RadPanelItemCollection items, Control page)
		{
			foreach (RadPanelItem item in items)
			{
				item.Text = Localize(item.Text, page);
				Localize(item.Items, page);
			}
		}

		private static void Localize(RadTreeNodeCollection nodes, Control page)
		{
			foreach (RadTreeNode node in nodes)
			{
				node.Text = Localize(node.Text, page);
				Localize(node.Nodes, page);
			}
		}

		public static void Setup(RadComboBox comboBox, Control page)
		{
			comboBox.Skin = "ComboBox";
			comboBox.SkinsPath = SkinsPath(page);
		}

		public static void Setup(RadPanelbar panelBar, Control page)
		{
			panelBar.Skin = "PanelBar";
			panelBar.SkinsPath = SkinsPath(page);
			Localize(panelBar.Items, page);
		}

		public static void Setup(RadTreeView tree, Control page)
		{
			tree.Skin = "TreeView";
			tree.SkinsPath = SkinsPath(page);
			Localize(tree.Nodes, page);
		}

		public static void Setup(RadSplitter splitter, Control page)
		{
			splitter.Skin = "Splitter";
			splitter.SkinsPath = SkinsPath(page);
		}

		public static void Setup(RadWindowManager manager, Control page)
		{
			manager.Skin = "Window";
			manager.SkinsPath = SkinsPath(page);
		}

		public static void Setup(RadProgressArea area, Control page)
		{
			area.Skin = "ProgressArea";
			area.SkinsPath = SkinsPath(page);
		}

		public static void Setup(RadEditor editor, Control page, HttpBrowserCapabilities browser)
		{
			editor.Skin = "Editor";
			editor.SkinsPath = SkinsPath(page);
			editor.EnableServerSideRendering = !EditorDownlevel(browser);
		}

		/// <summary>Whether the browser cannot run the rich editor (no script).</summary>
		public static bool EditorDownlevel(HttpBrowserCapabilities browser)
		{
			return browser == null || browser.EcmaScriptVersion.Major < 1;
		}

		/// <summary>Adds to the panel bar an item titled <paramref name="title"/> holding the user control of <paramref name="templatePath"/>.</summary>
		public static void AddPanelTemplate(RadPanelbar panelBar, Page page, string templatePath, string title, string value, string currentPage)
		{
			RadPanelItem item = new RadPanelItem(title);
			item.Value = value;
			panelBar.Items.Add(item);
			Control template = page.LoadControl(templatePath);
			SmarterPanelItem panel = template as SmarterPanelItem;
			if (panel != null)
				panel.PageURL = currentPage;
			item.Controls.Add(template);
		}

		/// <summary>Selects the node leading to the URL (the best match, see UrlComparer) and expands its parents.</summary>
		public static void FindAndExpandCurrentNode(RadTreeNodeCollection nodes, string url, out RadTreeNode node)
		{
			node = null;
			if (string.IsNullOrEmpty(url))
				return;
			QualeLio.HelperClasses.Sharing.UrlComparer comparer = new QualeLio.HelperClasses.Sharing.UrlComparer(url);
			int bestScore = 0;
			FindBest(nodes, comparer, ref bestScore, ref node);
			if (bestScore <= 20)
			{
				node = null;
				return;
			}
			node.Selected = true;
			for (RadTreeNode parent = node.Parent; parent != null; parent = parent.Parent)
				parent.Expanded = true;
		}

		private static void FindBest(RadTreeNodeCollection nodes, QualeLio.HelperClasses.Sharing.UrlComparer comparer, ref int bestScore, ref RadTreeNode best)
		{
			foreach (RadTreeNode node in nodes)
			{
				int score = string.IsNullOrEmpty(node.NavigateUrl) ? 0 : comparer.Compare(node.NavigateUrl);
				if (score > bestScore)
				{
					bestScore = score;
					best = node;
				}
				FindBest(node.Nodes, comparer, ref bestScore, ref best);
			}
		}

		/// <summary>Makes the nodes' links open in the content frame, relative ones from the application's root.</summary>
		public static void SetupURLsForFrame(RadTreeNodeCollection nodes)
		{
			foreach (RadTreeNode node in nodes)
			{
				string url = node.NavigateUrl;
				if (!string.IsNullOrEmpty(url) && !url.StartsWith("javascript:", StringComparison.OrdinalIgnoreCase))
				{
					if (url.StartsWith("~/"))
						url = WebPath.VirtualAppPath + url.Substring(2);
					else if (!url.StartsWith("/") && url.IndexOf("://", StringComparison.Ordinal) < 0)
						url = WebPath.VirtualAppPath + url;
					node.NavigateUrl = url;
					node.Target = ContentFrame;
				}
				SetupURLsForFrame(node.Nodes);
			}
		}

		/// <summary>Expands or collapses the nodes as the user left them (the session keeps the states CookieParser read).</summary>
		public static void PerformTreeToggle(RadTreeView tree, HttpSessionState session, string prefix)
		{
			if (session == null)
				return;
			PerformTreeToggle(tree.Nodes, session, prefix);
		}

		private static void PerformTreeToggle(RadTreeNodeCollection nodes, HttpSessionState session, string prefix)
		{
			foreach (RadTreeNode node in nodes)
			{
				object state = session[TreeToggleKey(prefix, node.Value ?? node.Text)];
				if (state is bool)
					node.Expanded = (bool)state;
				PerformTreeToggle(node.Nodes, session, prefix);
			}
		}

		/// <summary>Session key of a tree node's toggle state.</summary>
		public static string TreeToggleKey(string prefix, string node)
		{
			return "TreeToggle:" + prefix + ":" + node;
		}

		/// <summary>Gives the pane the width saved in the cookie of that name (pixels).</summary>
		public static void ReadCookiedValues(RadPane pane, string name, HttpRequest request)
		{
			int size;
			HttpCookie cookie = request.Cookies[name];
			if (cookie != null && int.TryParse(cookie.Value, out size) && size > 0)
				pane.Width = System.Web.UI.WebControls.Unit.Pixel(size);
		}

		/// <summary>Gives the pane the width (vertical split) or height saved in the cookie of that name.</summary>
		public static void ReadCookiedValuesSplit(RadPane pane, string name, HttpRequest request, bool vertical)
		{
			int size;
			HttpCookie cookie = request.Cookies[name];
			if (cookie == null || !int.TryParse(cookie.Value, out size) || size <= 0)
				return;
			if (vertical)
				pane.Width = System.Web.UI.WebControls.Unit.Pixel(size);
			else
				pane.Height = System.Web.UI.WebControls.Unit.Pixel(size);
		}
	}
}
