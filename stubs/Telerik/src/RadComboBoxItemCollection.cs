// Stand-in for Telerik RadControls: the entries of a RadComboBox.
using System.Collections.Generic;

namespace Telerik.WebControls
{
	public class RadComboBoxItemCollection : List<RadComboBoxItem>
	{
	}
}
