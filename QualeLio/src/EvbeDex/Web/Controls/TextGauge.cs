using System;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace EvbeDex.Web.Controls
{
	/// <summary>A gauge showing its value as a number.</summary>
	public class TextGauge : Gauge
	{
		protected override HtmlTextWriterTag TagKey { get { return HtmlTextWriterTag.Span; } }

		protected override void RenderContents(HtmlTextWriter writer)
		{
			writer.WriteEncodedText(Value.ToString("N0", CultureInfo.CurrentCulture));
		}
	}
}
