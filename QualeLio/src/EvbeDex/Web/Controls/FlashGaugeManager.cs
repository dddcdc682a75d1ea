using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace EvbeDex.Web.Controls
{
	/// <summary>Gives each of its gauges the figure named by the gauge's key before the page renders.</summary>
	public class FlashGaugeManager : WebControl
	{
		private readonly GaugeCollection gauges = new GaugeCollection();
		private readonly Dictionary<string, long> data = new Dictionary<string, long>();

		public GaugeCollection Gauges { get { return gauges; } }

		/// <summary>The figures, by key.</summary>
		public Dictionary<string, long> Data { get { return data; } }

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			foreach (KeyValuePair<Gauge, string> gauge in gauges)
			{
				long value;
				if (data.TryGetValue(gauge.Value, out value))
					gauge.Key.Value = value;
			}
		}

		protected override void Render(HtmlTextWriter writer)
		{
		}
	}
}
