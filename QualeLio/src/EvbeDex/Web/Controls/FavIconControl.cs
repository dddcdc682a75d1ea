using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace EvbeDex.Web.Controls
{
	/// <summary>Links the page to the skin's favicon.ico.</summary>
	public class FavIconControl : WebControl
	{
		protected override void Render(HtmlTextWriter writer)
		{
			string href = WebPath.VirtualSkinPath + (Page != null ? Page.Theme : "") + "/favicon.ico";
			writer.Write("<link rel=\"shortcut icon\" href=\"" + href + "\" />");
		}
	}
}
