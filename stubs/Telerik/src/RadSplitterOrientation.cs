// Stand-in for Telerik RadControls: the direction in which a splitter lays out its panes.
namespace Telerik.WebControls
{
	public enum RadSplitterOrientation
	{
		Vertical,
		Horizontal
	}
}
