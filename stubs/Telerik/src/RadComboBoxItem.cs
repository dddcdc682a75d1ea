// Stand-in for Telerik RadControls: an entry of a RadComboBox.
namespace Telerik.WebControls
{
	public class RadComboBoxItem
	{
		public RadComboBoxItem()
		{
		}

		public RadComboBoxItem(string text)
		{
			Text = text;
			Value = text;
		}

		public string Text { get; set; }
		public string Value { get; set; }
	}
}
