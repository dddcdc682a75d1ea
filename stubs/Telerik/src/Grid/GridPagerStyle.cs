// Stand-in for Telerik RadControls: the pager's text format ({0} current page, {1} pages).
namespace Telerik.WebControls
{
	public class GridPagerStyle
	{
		public string PagerTextFormat { get; set; }
	}
}
