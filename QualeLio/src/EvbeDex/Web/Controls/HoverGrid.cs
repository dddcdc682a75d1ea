using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace EvbeDex.Web.Controls
{
	/// <summary>A data grid of the skin's look whose rows light up under the mouse.</summary>
	public class HoverGrid : DataGrid
	{
		public HoverGrid()
		{
			AutoGenerateColumns = false;
			CssClass = "HoverGrid";
		}

		protected override void OnItemCreated(DataGridItemEventArgs e)
		{
			if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
			{
				e.Item.Attributes["onmouseover"] = "this.className+=' Hover';";
				e.Item.Attributes["onmouseout"] = "this.className=this.className.replace(' Hover','');";
			}
			base.OnItemCreated(e);
		}
	}
}
