/*
 * Gives a Telerik grid the same skinning as the calendar helper: the current theme's skin folder
 * plus the grid skin.
 */
using Telerik.WebControls;

namespace QualeLio.HelperClasses
{
	/// <summary>
	/// Summary description for RadGridHelper.
	/// </summary>
	public class RadGridHelper
	{
		public static void Setup(RadGrid grid, CustomPage thePage)
		{
			grid.SkinsPath = EvbeDex.Web.WebPath.VirtualSkinPath + thePage.Theme + "/Controls/";
			grid.Skin = "Grid";
		}
	}
}
