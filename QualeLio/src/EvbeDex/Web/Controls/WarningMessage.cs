using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace EvbeDex.Web.Controls
{
	/// <summary>A warning box: its text, or the text of its global resource ID.</summary>
	public class WarningMessage : WebControl
	{
		public string Text { get; set; }
		public string ResourceIDGlobal { get; set; }

		protected override HtmlTextWriterTag TagKey { get { return HtmlTextWriterTag.Div; } }

		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
			if (string.IsNullOrEmpty(CssClass))
				writer.AddAttribute(HtmlTextWriterAttribute.Class, "WarningMessage");
			base.AddAttributesToRender(writer);
		}

		protected override void RenderContents(HtmlTextWriter writer)
		{
			writer.Write(!string.IsNullOrEmpty(Text) ? Text : Localizer.Text(this, ResourceIDGlobal, null) ?? "");
			base.RenderContents(writer);
		}
	}
}
