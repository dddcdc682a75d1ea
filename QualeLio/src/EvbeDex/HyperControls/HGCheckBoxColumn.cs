using System;
using System.Web;

namespace EvbeDex.HyperControls
{
	/// <summary>A column of check boxes; a checked box posts back its row's field value (see HyperGrid.CheckedRows).</summary>
	public class HGCheckBoxColumn : HGColumn
	{
		public HGCheckBoxColumn(string dataField) : base(dataField, "")
		{
		}

		/// <summary>Name of the posted field; the grid sets it to its own.</summary>
		internal string FieldName;

		public override string RenderCell(object row)
		{
			return "<input type=\"checkbox\" name=\"" + HttpUtility.HtmlAttributeEncode(FieldName) + "\" value=\"" + HttpUtility.HtmlAttributeEncode(Convert.ToString(GetValue(row, DataField))) + "\" />";
		}
	}
}
