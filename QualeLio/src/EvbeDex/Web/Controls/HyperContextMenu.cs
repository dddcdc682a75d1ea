using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using EvbeDex.HyperControls;
using Telerik.WebControls;

namespace EvbeDex.Web.Controls
{
	/// <summary>
	/// The right-click menu of a HyperGrid: the same commands as the page's button bar (and the
	/// entries of its menus), shown as a list the grid's rows open.
	/// </summary>
	public class HyperContextMenu : WebControl
	{
		private readonly List<object> entries = new List<object>();
		private HyperGrid grid;
		private RadMenuEventHandler menuHandler;

		/// <summary>Builds the menu of the grid from buttons (ButtonBarIcon) and menus (RadMenu).</summary>
		public void CreateMenu(HyperGrid grid, RadMenuEventHandler menuHandler, params object[] items)
		{
			this.grid = grid;
			this.menuHandler = menuHandler;
			entries.Clear();
			entries.AddRange(items);
		}

		protected override HtmlTextWriterTag TagKey { get { return HtmlTextWriterTag.Ul; } }

		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
			base.AddAttributesToRender(writer);
			writer.AddAttribute(HtmlTextWriterAttribute.Class, "HyperContextMenu");
			writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
			if (grid != null)
				writer.AddAttribute("data-grid", grid.ClientID);
		}

		protected override void RenderContents(HtmlTextWriter writer)
		{
			foreach (object entry in entries)
			{
				ButtonBarIcon button = entry as ButtonBarIcon;
				if (button != null && button.Visible)
					RenderEntry(writer, "javascript:" + button.GetJavascriptCommand(), button.DisplayText);
				RadMenu menu = entry as RadMenu;
				if (menu != null && menu.Visible)
					foreach (RadMenuItem item in menu.Items)
						foreach (RadMenuItem child in item.Items)
							if (child.Visible && !string.IsNullOrEmpty(child.NavigateUrl))
								RenderEntry(writer, child.NavigateUrl, child.Text);
			}
		}

		private static void RenderEntry(HtmlTextWriter writer, string href, string text)
		{
			writer.RenderBeginTag(HtmlTextWriterTag.Li);
			writer.AddAttribute(HtmlTextWriterAttribute.Href, href);
			writer.RenderBeginTag(HtmlTextWriterTag.A);
			writer.WriteEncodedText(text ?? "");
			writer.RenderEndTag();
			writer.RenderEndTag();
		}
	}
}
