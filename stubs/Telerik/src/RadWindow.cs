// Stand-in for Telerik RadControls: a pop-up window opened from script (rendered as nothing).
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.WebControls
{
	public class RadWindow : WebControl
	{
		public string Title { get; set; }
		public string NavigateUrl { get; set; }

		protected override void Render(HtmlTextWriter writer)
		{
		}
	}
}
