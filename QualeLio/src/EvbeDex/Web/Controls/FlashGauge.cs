using System;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace EvbeDex.Web.Controls
{
	/// <summary>A gauge drawn as a bar filled to its value's share of the maximum.</summary>
	public class FlashGauge : Gauge
	{
		protected override HtmlTextWriterTag TagKey { get { return HtmlTextWriterTag.Div; } }

		protected override void RenderContents(HtmlTextWriter writer)
		{
			long percent = Maximum <= 0 ? 0 : Math.Max(0, Math.Min(100, Value * 100 / Maximum));
			writer.AddAttribute(HtmlTextWriterAttribute.Class, "GaugeBar");
			writer.AddStyleAttribute(HtmlTextWriterStyle.Width, percent + "%");
			writer.RenderBeginTag(HtmlTextWriterTag.Div);
			writer.WriteEncodedText(Value.ToString(CultureInfo.CurrentCulture));
			writer.RenderEndTag();
		}
	}
}
