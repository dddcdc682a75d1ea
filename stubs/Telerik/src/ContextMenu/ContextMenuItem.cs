// Stand-in for Telerik RadControls: an entry of a tree view's right-click menu.
namespace Telerik.WebControls.RadTreeViewContextMenu
{
	public class ContextMenuItem
	{
		public ContextMenuItem(string text)
		{
			Text = text;
		}

		public string Text { get; set; }
		public string ID { get; set; }
	}
}
