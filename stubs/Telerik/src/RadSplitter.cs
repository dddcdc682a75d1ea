// Stand-in for Telerik RadControls: lays out its panes side by side or one above the other.
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.WebControls
{
	[ParseChildren(false)]
	[PersistChildren(true)]
	public class RadSplitter : RadSkinnedControl
	{
		public RadSplitterOrientation Orientation { get; set; }
		public RadSplitterResizeMode ResizeMode { get; set; }
		public bool ResizeWithParentPane { get; set; }
		public bool ResizeWithBrowserWindow { get; set; }
		public bool VisibleDuringInit { get; set; }
		public int BorderSize { get; set; }

		/// <summary>The panes and split bars.</summary>
		public ControlCollection Items { get { return Controls; } }

		protected override HtmlTextWriterTag TagKey { get { return HtmlTextWriterTag.Table; } }

		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
			base.AddAttributesToRender(writer);
			writer.AddAttribute(HtmlTextWriterAttribute.Cellpadding, "0");
			writer.AddAttribute(HtmlTextWriterAttribute.Cellspacing, "0");
			writer.AddAttribute(HtmlTextWriterAttribute.Border, BorderSize.ToString());
		}

		protected override void RenderContents(HtmlTextWriter writer)
		{
			bool vertical = Orientation == RadSplitterOrientation.Vertical;
			if (vertical)
				writer.RenderBeginTag(HtmlTextWriterTag.Tr);
			foreach (Control c in Controls)
			{
				RadPane pane = c as RadPane;
				if (pane == null || !pane.Visible)
					continue;
				if (!vertical)
					writer.RenderBeginTag(HtmlTextWriterTag.Tr);
				writer.AddAttribute(HtmlTextWriterAttribute.Valign, "top");
				writer.RenderBeginTag(HtmlTextWriterTag.Td);
				pane.RenderControl(writer);
				writer.RenderEndTag();
				if (!vertical)
					writer.RenderEndTag();
			}
			if (vertical)
				writer.RenderEndTag();
		}
	}
}
