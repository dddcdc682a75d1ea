// Stand-in for Telerik RadControls: the argument of a request for the entries matching typed text.
using System;

namespace Telerik.WebControls
{
	public class RadComboBoxItemsRequestedEventArgs : EventArgs
	{
		public RadComboBoxItemsRequestedEventArgs(string text)
		{
			Text = text;
		}

		public string Text { get; private set; }
	}
}
