// Stand-in for Telerik RadControls: the handler of a picker's date change.
namespace Telerik.WebControls
{
	public delegate void SelectedDateChangedEventHandler(object sender, SelectedDateChangedEventArgs e);
}
