using System;
using System.Collections.Generic;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace EvbeDex.HyperControls
{
	/// <summary>
	/// Page links for a HyperGrid: a click posts back, sets CurrentPageIndex and raises the grid's
	/// RegenerateGrid so the page binds the new page.
	/// </summary>
	public class HyperPager : WebControl, IPostBackEventHandler
	{
		/// <summary>Client ID of the grid this pager pages.</summary>
		public string HyperGridControl
		{
			get { return (string)ViewState["HyperGridControl"]; }
			set { ViewState["HyperGridControl"] = value; }
		}

		public int CurrentPageIndex
		{
			get { object o = ViewState["CurrentPageIndex"]; return o == null ? 0 : (int)o; }
			set { ViewState["CurrentPageIndex"] = value; }
		}

		public int PageSize
		{
			get { object o = ViewState["PageSize"]; return o == null ? 0 : (int)o; }
			set { ViewState["PageSize"] = value; }
		}

		public int TotalItems
		{
			get { object o = ViewState["TotalItems"]; return o == null ? 0 : (int)o; }
			set { ViewState["TotalItems"] = value; }
		}

		public int TotalPages
		{
			get { return PageSize <= 0 ? 1 : Math.Max(1, (TotalItems + PageSize - 1) / PageSize); }
		}

		/// <summary>Folder of the arrow images (text arrows when not set).</summary>
		public string PagerImageFolder { get; set; }

		/// <summary>Sets the page size and number of items; the current page is kept within them.</summary>
		public void SetupPageLimits(int pageSize, int totalItems)
		{
			PageSize = pageSize;
			TotalItems = totalItems;
			if (CurrentPageIndex >= TotalPages)
				CurrentPageIndex = TotalPages - 1;
			if (CurrentPageIndex < 0)
				CurrentPageIndex = 0;
		}

		/// <summary>The items of the current page.</summary>
		public List<T> GetPageInList<T>(List<T> items)
		{
			if (PageSize <= 0)
				return items;
			int start = CurrentPageIndex * PageSize;
			if (start >= items.Count)
				return new List<T>();
			return items.GetRange(start, Math.Min(PageSize, items.Count - start));
		}

		protected override HtmlTextWriterTag TagKey { get { return HtmlTextWriterTag.Div; } }

		protected override void RenderContents(HtmlTextWriter writer)
		{
			int page = CurrentPageIndex, pages = TotalPages;
			RenderLink(writer, 0, page > 0, "First", "&laquo;");
			RenderLink(writer, page - 1, page > 0, "Previous", "&lsaquo;");
			writer.Write(" " + (page + 1).ToString(CultureInfo.CurrentCulture) + " / " + pages.ToString(CultureInfo.CurrentCulture) + " ");
			RenderLink(writer, page + 1, page < pages - 1, "Next", "&rsaquo;");
			RenderLink(writer, pages - 1, page < pages - 1, "Last", "&raquo;");
		}

		private void RenderLink(HtmlTextWriter writer, int target, bool enabled, string image, string text)
		{
			if (enabled && Page != null)
				writer.AddAttribute(HtmlTextWriterAttribute.Href, Page.ClientScript.GetPostBackClientHyperlink(this, target.ToString(CultureInfo.InvariantCulture)));
			writer.RenderBeginTag(HtmlTextWriterTag.A);
			if (!string.IsNullOrEmpty(PagerImageFolder))
				writer.Write("<img src=\"" + PagerImageFolder + image + ".gif\" alt=\"" + text + "\" />");
			else
				writer.Write(text);
			writer.RenderEndTag();
		}

		void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
		{
			int target;
			if (!int.TryParse(eventArgument, NumberStyles.Integer, CultureInfo.InvariantCulture, out target))
				return;
			CurrentPageIndex = Math.Max(0, Math.Min(TotalPages - 1, target));
			HyperGrid grid = FindGrid(Page);
			if (grid != null)
				grid.OnRegenerateGrid();
		}

		private HyperGrid FindGrid(Control parent)
		{
			if (parent == null)
				return null;
			foreach (Control c in parent.Controls)
			{
				if (c is HyperGrid && c.ClientID == HyperGridControl)
					return (HyperGrid)c;
				HyperGrid found = FindGrid(c);
				if (found != null)
					return found;
			}
			return null;
		}
	}
}
