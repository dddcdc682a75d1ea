/*
 * Holds the settings for a report table's footer row: name, visibility, alignment, title, column
 * span and the columns to total. It has no behaviour of its own; every value is a read/write
 * property, and visibility and column span are kept as strings with no parsing or checking here.
 */
using System.Web;
using System.Web.UI;
using System.Collections.Generic;

namespace EvbeDex.ReportEngine.Definition
{
	public class ReportTableFooter
	{
		#region Custom Control Fields

		string footerName;
		string footerVisible;
		string footerAlign;
		string footerTitle;
		string footerColSpan;
		List<string> footerColumnsTotal;

		#endregion


		#region CTORs

		/// <summary>
		/// This is the default constructor.
		/// </summary>
		public ReportTableFooter()
		{
			this.footerName = "";
			this.footerVisible = "";
			this.footerAlign = "";
			this.footerTitle = "";
			this.footerColSpan = "";
			// The list of column names to total starts empty rather than null, so callers can add
			// to it straight away, though the setter can still replace it with any list or null.
			this.footerColumnsTotal = new List<string>();
		}

		#endregion


		#region Custom Properties

		public string FooterName
		{
			get { return this.footerName; }
			set { this.footerName = value; }
		}

		public string FooterVisible
		{
			get { return this.footerVisible; }
			set { this.footerVisible = value; }
		}

		public string FooterAlign
		{
			get { return this.footerAlign; }
			set { this.footerAlign = value; }
		}

		public string FooterTitle
		{
			get { return this.footerTitle; }
			set { this.footerTitle = value; }
		}

		public string FooterColSpan
		{
			get { return this.footerColSpan; }
			set { this.footerColSpan = value; }
		}
		
		public List<string> FooterColumnsTotal
		{
			get { return this.footerColumnsTotal; }
			set { this.footerColumnsTotal = value; }
		}

		#endregion
	}
}
