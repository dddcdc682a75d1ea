/*
 * Holds the shared settings for one report item: a CSS class, a query name, a sort column and
 * direction, a row and column position, and a data item identifier. The class is abstract, so it
 * is used through derived item types, and every setting is a plain read/write property with no
 * validation. The only behaviour is SortData, which turns the Sort and SortOrder settings into a
 * DataTable.Select sort expression and returns the table's rows in that order.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Data;

namespace EvbeDex.ReportEngine.Definition
{
	public abstract class ReportItemConfig
	{
		#region Custom Control Fields

		string cssClass;
		string queryName;
		string sort;
		string sortOrder;
		int rowLoc;
		int colLoc;
		string dataItemGuid;

		#endregion


		#region CTORs

		/// <summary>
		/// This is the default constructor.
		/// </summary>
		public ReportItemConfig()
		{
			// Strings start as empty rather than null, so SortData's Sort != "" test treats a new
			// item as unsorted and returns the rows in table order.
			this.cssClass = "";
			this.queryName = "";
			this.sort = "";
			this.sortOrder = "";
			this.rowLoc = 0;
			this.colLoc = 0;
			this.dataItemGuid = "";
		}

		public ReportItemConfig(string cssClass, string queryName, string sort, string sortOrder, int rowLoc, 
			int colLoc, string dataItemGuid)
		{
			this.cssClass = cssClass;
			this.queryName = queryName;
			this.sort = sort;
			this.sortOrder = sortOrder;
			this.rowLoc = rowLoc;
			this.colLoc = colLoc;
			this.dataItemGuid = dataItemGuid;
		}

		#endregion


		#region Custom Methods

		/// <summary>
		/// This method runs the passed data set through a select statement to enforce sorting if sorting have been applied
		/// </summary>
		/// <param name="dt">This is the datatable containing the data to sort.</param>
		/// <returns>The sorted datarow</returns>
		public DataRow[] SortData(DataTable dt)
		{
			// Any failure, such as a Sort naming a column the table lacks, is rethrown as a plain
			// Exception that keeps only the original message.
			try
			{
				if(Sort != "")
				{
					// The column name is wrapped in brackets so names with spaces still parse; for
					// example, Sort "Unit Price" and SortOrder "DESC" give "[Unit Price] DESC",
					// and an empty SortOrder leaves the default ascending order.
					return dt.Select("", "[" + Sort + "] " + SortOrder);
				}
				else
				{
					return dt.Select();
				}
			}
			catch(Exception e)
			{
				throw new Exception(e.Message);
			}
		}

		#endregion


		#region Custom Properties

		public string CSSClass
		{
			get { return this.cssClass; }
			set { this.cssClass = value; }
		}

		public string QueryName
		{
			get { return this.queryName; }
			set { this.queryName = value; }
		}

		public string Sort
		{
			get { return this.sort; }
			set { this.sort = value; }
		}

		public string SortOrder
		{
			get { return this.sortOrder; }
			set { this.sortOrder = value; }
		}

		public int RowLoc
		{
			get { return this.rowLoc; }
			set { this.rowLoc = value; }
		}


		public int ColLoc
		{
			get { return this.colLoc; }
			set { this.colLoc = value; }
		}

		public string DataItemGuid
		{
			get { return this.dataItemGuid; }
			set { this.dataItemGuid = value; }
		}
		#endregion
	}
}
