// Stand-in for Telerik RadControls: the editor's toolbars, found by name.
using System.Collections.Generic;

namespace Telerik.WebControls
{
	public class EditorToolbarCollection : List<EditorToolbar>
	{
		/// <summary>The toolbar of that name (added when not there yet).</summary>
		public EditorToolbar this[string name]
		{
			get
			{
				EditorToolbar bar = Find(t => t.Name == name);
				if (bar == null)
					Add(bar = new EditorToolbar { Name = name });
				return bar;
			}
		}
	}
}
