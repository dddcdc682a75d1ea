using System;

namespace EvbeDex.HyperControls
{
	/// <summary>A hidden column whose true value marks a row (shown in bold, e.g. unread).</summary>
	public class HGFlagsColumn : HGColumn
	{
		public HGFlagsColumn(string dataField) : base(dataField, "")
		{
		}

		public override bool Visible { get { return false; } }

		public bool IsFlagged(object row)
		{
			object value = GetValue(row, DataField);
			bool flag;
			return value is bool ? (bool)value : value != null && bool.TryParse(value.ToString(), out flag) && flag;
		}
	}
}
