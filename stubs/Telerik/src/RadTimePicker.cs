// Stand-in for Telerik RadControls: a time field.
namespace Telerik.WebControls
{
	public class RadTimePicker : DatePickerBase
	{
		internal override string Format { get { return "HH:mm"; } }
	}
}
