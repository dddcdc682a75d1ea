using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace QualeLio.UserControls
{
	/// <summary>A box of help text at the top of a page (shown only when it has content).</summary>
	public class TipText : WebControl
	{
		/// <summary>The tip's HTML.</summary>
		public string Content { get; set; }

		protected override HtmlTextWriterTag TagKey { get { return HtmlTextWriterTag.Div; } }

		protected override void Render(HtmlTextWriter writer)
		{
			if (string.IsNullOrEmpty(Content))
				return;
			CssClass = "TipText";
			base.Render(writer);
		}

		protected override void RenderContents(HtmlTextWriter writer)
		{
			writer.Write(Content);
		}
	}
}
