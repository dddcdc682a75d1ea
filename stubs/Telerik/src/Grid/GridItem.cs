// Stand-in for Telerik RadControls: a row of a RadGrid.
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.WebControls
{
	public abstract class GridItem : TableRow, INamingContainer
	{
		public int ItemIndex { get; internal set; } = -1;

		/// <summary>Whether the row is shown as the selected one.</summary>
		public bool Selected { get; set; }

		/// <summary>The data the row was bound to (during binding).</summary>
		public object DataItem { get; internal set; }

		protected override void Render(HtmlTextWriter writer)
		{
			if (Selected)
				CssClass = (CssClass + " Selected").Trim();
			base.Render(writer);
		}
	}
}
