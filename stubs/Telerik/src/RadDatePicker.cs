// Stand-in for Telerik RadControls: a date field.
namespace Telerik.WebControls
{
	public class RadDatePicker : DatePickerBase
	{
		internal override string Format { get { return "yyyy-MM-dd"; } }
	}
}
