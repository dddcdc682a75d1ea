using System;
using System.Collections.Generic;

namespace EvbeDex.Web.Controls
{
	/// <summary>The gauges of a gauge manager, each with the key of the figure it shows.</summary>
	public class GaugeCollection : List<KeyValuePair<Gauge, string>>
	{
		public void Add(Gauge gauge, string key)
		{
			Add(new KeyValuePair<Gauge, string>(gauge, key));
		}
	}
}
