using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace EvbeDex.Web.Controls
{
	/// <summary>Shows the product's name and version; the application sets both at start.</summary>
	public class ProductNameAndVersion : WebControl
	{
		/// <summary>Global resource ID of the product's name.</summary>
		public static string ProductNameResourceID = "";

		public static Version ProductVersion = new Version(0, 0, 0, 0);

		protected override HtmlTextWriterTag TagKey { get { return HtmlTextWriterTag.Span; } }

		protected override void RenderContents(HtmlTextWriter writer)
		{
			writer.WriteEncodedText(Localizer.Global(ProductNameResourceID) + " " + ProductVersion.ToString(3));
		}
	}
}
