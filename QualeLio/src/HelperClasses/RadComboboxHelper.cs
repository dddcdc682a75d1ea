/*
 * Sets a combo box to the "Combobox" skin, taken from the page's current theme folder.
 */
using System.Web.UI.WebControls;
using QualeLio.HelperClasses;
using EvbeDex.Web;
using Telerik.WebControls;

namespace  QualeLio.HelperClasses
{
    public class RadComboboxHelper
    {
        public static void SetSkin(RadComboBox rcb, CustomPage thePage)
        {
            rcb.Skin = "Combobox";
            // The page's theme name sits between the virtual skin root and "/Controls/".
            rcb.SkinsPath = WebPath.VirtualSkinPath + thePage.Theme + "/Controls/";
        }
    }
}
