// Stand-in for Telerik RadControls: a button of an editor toolbar.
namespace Telerik.WebControls
{
	public class EditorTool
	{
		public string Name { get; set; }
		public string CommandName { get; set; }
	}
}
