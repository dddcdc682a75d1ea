/*
 * Points a Telerik calendar control at the skin folder of the page's current theme and selects its
 * calendar skin.
 */
using Telerik.WebControls;

namespace QualeLio.HelperClasses
{
	/// <summary>
	/// Summary description for RadCalendarHelper.
	/// </summary>
	public class RadCalendarHelper
	{
		public RadCalendarHelper()
		{
		}
		public static void Setup(RadCalendar cal, CustomPage thePage)
		{
			cal.SkinsPath = EvbeDex.Web.WebPath.VirtualSkinPath + thePage.Theme + "/Controls/";
			cal.Skin = "Calendar";
		}
	}
}
