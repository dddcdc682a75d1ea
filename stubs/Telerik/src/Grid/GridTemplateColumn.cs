// Stand-in for Telerik RadControls: a RadGrid column whose cells come from a template.
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.WebControls
{
	public class GridTemplateColumn : GridColumn
	{
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[TemplateContainer(typeof(GridDataItem))]
		public ITemplate ItemTemplate { get; set; }

		internal override void FillCell(TableCell cell, object dataItem)
		{
			if (ItemTemplate != null)
				ItemTemplate.InstantiateIn(cell);
		}
	}
}
