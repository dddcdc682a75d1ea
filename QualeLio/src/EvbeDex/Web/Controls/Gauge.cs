using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace EvbeDex.Web.Controls
{
	/// <summary>A display of one figure of the dashboard; a gauge manager gives it its value.</summary>
	public abstract class Gauge : WebControl
	{
		public long Value
		{
			get { object o = ViewState["Value"]; return o == null ? 0 : (long)o; }
			set { ViewState["Value"] = value; }
		}

		/// <summary>Highest value of the scale (for gauges that draw one).</summary>
		public long Maximum { get; set; } = 100;
	}
}
