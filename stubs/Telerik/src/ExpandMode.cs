// Stand-in for Telerik RadControls: how a tree node gets its children.
namespace Telerik.WebControls
{
	public enum ExpandMode
	{
		ClientSide,
		ServerSideCallBack
	}
}
