// Stand-in for Telerik RadControls: the argument sent with an AJAX request.
using System;

namespace Telerik.WebControls
{
	public class AjaxRequestEventArgs : EventArgs
	{
		public AjaxRequestEventArgs(string argument)
		{
			Argument = argument;
		}

		public string Argument { get; private set; }
	}
}
