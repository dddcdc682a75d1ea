// Stand-in for Telerik RadControls: the button that opens a picker's pop-up (its look only).
using System.Web.UI;

namespace Telerik.WebControls
{
	public class PickerPopupButton
	{
		private readonly AttributeCollection attributes = new AttributeCollection(new StateBag());

		public string ImageUrl { get; set; }
		public string HoverImageUrl { get; set; }
		public AttributeCollection Attributes { get { return attributes; } }
	}
}
