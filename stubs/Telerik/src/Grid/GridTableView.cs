// Stand-in for Telerik RadControls: the table of a RadGrid (columns, empty text, pager template).
using System;
using System.Web.UI;

namespace Telerik.WebControls
{
	[ParseChildren(true)]
	public class GridTableView
	{
		private readonly GridColumnCollection columns = new GridColumnCollection();

		[PersistenceMode(PersistenceMode.InnerProperty)]
		public GridColumnCollection Columns { get { return columns; } }

		/// <summary>Text shown when there are no rows.</summary>
		public string NoMasterRecordsText { get; set; }

		/// <summary>Content of the pager row (its link buttons raise "Page" commands).</summary>
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[TemplateContainer(typeof(GridPagerItem))]
		public ITemplate PagerTemplate { get; set; }
	}
}
