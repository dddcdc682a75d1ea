// Stand-in for Telerik RadControls: the handler of a menu item click.
namespace Telerik.WebControls
{
	public delegate void RadMenuEventHandler(object sender, RadMenuEventArgs e);
}
