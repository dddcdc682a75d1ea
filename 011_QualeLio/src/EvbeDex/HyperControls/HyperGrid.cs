using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace EvbeDex.HyperControls
{
	public class HyperGrid : WebControl
	{
		public delegate void RegenerateGridEventHandler(object sender, EventArgs args);
		public delegate void SortChangedEventHandler(object sender, SortChangedEventArgs args);

		public class SortChangedEventArgs : EventArgs
		{
			public SortChangedEventArgs(string sortString)
			{
				SortString = sortString;
			}

			public string SortString { get; private set; }
		}
	}
}
