// Stand-in for Telerik RadControls: the argument of a picker's date change.
using System;

namespace Telerik.WebControls
{
	public class SelectedDateChangedEventArgs : EventArgs
	{
	}
}
