using System;

namespace EvbeDex.HyperControls
{
	/// <summary>A column showing a field's text.</summary>
	public class HGDataColumn : HGColumn
	{
		public HGDataColumn() : base(null, null)
		{
		}

		public HGDataColumn(string dataField, string headerText) : base(dataField, headerText)
		{
		}
	}
}
