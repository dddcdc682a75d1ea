// Stand-in for Telerik RadControls: how a menu opens and closes.
namespace Telerik.WebControls
{
	public enum AnimationType
	{
		None
	}
}
