/*
 * Sets up a tab strip for a page: it selects the first tab and view, links the strip to its
 * multipage, points the skin at the theme's Controls folder, then swaps marked tab captions for
 * resource strings.
 */
using System.Web;
using EvbeDex.Common;
using Telerik.WebControls;

namespace QualeLio.HelperClasses
{
    /// <summary>
    /// Handles automatic localization of radtabstrip resources
    /// </summary>
    public class RadTabStripHelper
    {
        /// <summary>
        /// Localizes tabs on a RadTabStrip
        /// </summary>
        public static void LocalizeTabs(RadTabStrip RTS, RadMultiPage MP1, CustomPage thePage)
        {
            RTS.SelectedIndex = 0;
            MP1.SelectedIndex = 0;
            RTS.MultiPageID = MP1.UniqueID;
            RTS.Skin = "TabStrip";
            RTS.SkinsPath = EvbeDex.Web.WebPath.VirtualSkinPath + thePage.Theme + "/Controls/";

            foreach (Tab t in RTS.Tabs)
            {
                // Captions of one character, such as a lone "@", are left as they are, so a bare
                // marker is never looked up.
                if (t.Text != null && t.Text.Length > 1)
                {
                    // '@' keys reach the global lookup with the marker kept, while '#' keys lose
                    // it first, so the two prefixes pass different keys to the same call.
                    if (t.Text[0] == '@')
                    {
                        //  Application Resource
                        t.Text = ResourceManager.GetGlobalResourceString(t.Text);
                    }
                    else if (t.Text[0] == '$')
                    {
                        //  Page Resource
                        t.Text = thePage.PageString(t.Text.Substring(1));
                    }
                    else if (t.Text[0] == '#')
                    {
                        //  Common Resource
                        t.Text = ResourceManager.GetGlobalResourceString(t.Text.Substring(1));
                    }
                }
            }
        }

    }
}
