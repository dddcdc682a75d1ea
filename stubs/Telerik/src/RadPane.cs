// Stand-in for Telerik RadControls: one pane of a RadSplitter; with a ContentUrl it shows that page in a frame.
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.WebControls
{
	[ParseChildren(false)]
	[PersistChildren(true)]
	public class RadPane : WebControl
	{
		public int MinWidth { get; set; }

		/// <summary>Page shown in the pane's frame (the frame is named after the pane's ID).</summary>
		public string ContentUrl
		{
			get { return (string)ViewState["ContentUrl"]; }
			set { ViewState["ContentUrl"] = value; }
		}

		protected override HtmlTextWriterTag TagKey { get { return HtmlTextWriterTag.Div; } }

		protected override void RenderContents(HtmlTextWriter writer)
		{
			if (!string.IsNullOrEmpty(ContentUrl))
			{
				writer.AddAttribute(HtmlTextWriterAttribute.Src, ResolveClientUrl(ContentUrl));
				writer.AddAttribute(HtmlTextWriterAttribute.Name, ID);
				writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_frame");
				writer.AddAttribute(HtmlTextWriterAttribute.Width, "100%");
				writer.AddAttribute(HtmlTextWriterAttribute.Height, "100%");
				writer.AddAttribute("frameborder", "0");
				writer.RenderBeginTag(HtmlTextWriterTag.Iframe);
				writer.RenderEndTag();
			}
			base.RenderContents(writer);
		}
	}
}
