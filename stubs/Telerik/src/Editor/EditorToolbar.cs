// Stand-in for Telerik RadControls: a toolbar of the editor.
namespace Telerik.WebControls
{
	public class EditorToolbar
	{
		private readonly EditorToolCollection tools = new EditorToolCollection();

		public string Name { get; set; }
		public EditorToolCollection Tools { get { return tools; } }
	}
}
