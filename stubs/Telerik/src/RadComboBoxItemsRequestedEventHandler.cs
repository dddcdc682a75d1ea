// Stand-in for Telerik RadControls: the handler of a request for matching entries.
namespace Telerik.WebControls
{
	public delegate void RadComboBoxItemsRequestedEventHandler(object o, RadComboBoxItemsRequestedEventArgs e);
}
