// Stand-in for Telerik RadControls: one page of a RadMultiPage.
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.WebControls
{
	[ParseChildren(false)]
	[PersistChildren(true)]
	public class PageView : WebControl
	{
		public bool Selected
		{
			get { object o = ViewState["Selected"]; return o != null && (bool)o; }
			set { ViewState["Selected"] = value; }
		}

		protected override HtmlTextWriterTag TagKey { get { return HtmlTextWriterTag.Div; } }

		/// <summary>The fields unindented: Mono writes a text area's closing tag after the indent, which then joins its text.</summary>
		protected override void RenderContents(HtmlTextWriter writer)
		{
			int indent = writer.Indent;
			writer.Indent = 0;
			base.RenderContents(writer);
			writer.Indent = indent;
		}
	}
}
