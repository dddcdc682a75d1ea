using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace EvbeDex.Web.Controls
{
	/// <summary>The header's links to the sections of the interface (mail, collaboration, settings ...): "?section=" on the current page.</summary>
	public class HeaderNavigator : WebControl
	{
		/// <summary>"User" or "Admin": whose sections are shown.</summary>
		public string Type { get; set; } = "User";
		public bool ShowCollaboration { get; set; } = true;

		protected override HtmlTextWriterTag TagKey { get { return HtmlTextWriterTag.Div; } }

		protected override void RenderContents(HtmlTextWriter writer)
		{
			foreach (string section in Type == "Admin" ? new[] { "AdminManage", "AdminSettings", "AdminReports" } : new[] { "UserEmail", "UserCollaboration", "UserSettings", "UserReports" })
			{
				if (section == "UserCollaboration" && !ShowCollaboration)
					continue;
				writer.AddAttribute(HtmlTextWriterAttribute.Href, "?section=" + section);
				writer.RenderBeginTag(HtmlTextWriterTag.A);
				writer.WriteEncodedText(Localizer.Global("@Section_" + section));
				writer.RenderEndTag();
				writer.Write(" ");
			}
		}
	}
}
