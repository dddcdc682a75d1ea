using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace EvbeDex.Web.Controls
{
	/// <summary>Shows the page's title (or the text set) as the page heading.</summary>
	public class CustomPageTitle : WebControl
	{
		public string Text { get; set; }

		protected override HtmlTextWriterTag TagKey { get { return HtmlTextWriterTag.H1; } }

		protected override void RenderContents(HtmlTextWriter writer)
		{
			writer.Write(!string.IsNullOrEmpty(Text) ? Text : Page != null ? Page.Title : "");
		}
	}
}
