// Stand-in for Telerik RadControls: the buttons of an editor toolbar, found by name.
using System.Collections.Generic;

namespace Telerik.WebControls
{
	public class EditorToolCollection : List<EditorTool>
	{
		/// <summary>The tool of that name (added when not there yet).</summary>
		public EditorTool this[string name]
		{
			get
			{
				EditorTool tool = Find(t => t.Name == name);
				if (tool == null)
					Add(tool = new EditorTool { Name = name, CommandName = name });
				return tool;
			}
		}
	}
}
