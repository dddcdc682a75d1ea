// Stand-in for Telerik RadControls: a date and time field.
namespace Telerik.WebControls
{
	public class RadDateTimePicker : DatePickerBase
	{
		internal override string Format { get { return "yyyy-MM-dd HH:mm"; } }
	}
}
