using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace EvbeDex.Web.Controls
{
	/// <summary>The header's user name and its links: alerts and log out.</summary>
	public class HeaderActions : WebControl
	{
		public string UserName { get; set; }
		public string LogoutURL { get; set; }
		public string AlertsURL { get; set; }
		public bool ShowAlerts { get; set; }

		protected override HtmlTextWriterTag TagKey { get { return HtmlTextWriterTag.Div; } }

		protected override void RenderContents(HtmlTextWriter writer)
		{
			writer.WriteEncodedText(UserName ?? "");
			if (ShowAlerts && !string.IsNullOrEmpty(AlertsURL))
				RenderLink(writer, AlertsURL, "@Alerts");
			if (!string.IsNullOrEmpty(LogoutURL))
				RenderLink(writer, LogoutURL, "@Logout");
		}

		private static void RenderLink(HtmlTextWriter writer, string url, string resourceId)
		{
			writer.Write(" | ");
			writer.AddAttribute(HtmlTextWriterAttribute.Href, url);
			writer.RenderBeginTag(HtmlTextWriterTag.A);
			writer.WriteEncodedText(Localizer.Global(resourceId));
			writer.RenderEndTag();
		}
	}
}
