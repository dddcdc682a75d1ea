// Stand-in for Telerik RadControls: which panes a splitter bar resizes.
namespace Telerik.WebControls
{
	public enum RadSplitterResizeMode
	{
		AdjacentPane
	}
}
