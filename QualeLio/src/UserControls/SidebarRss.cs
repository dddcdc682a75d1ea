/*
 * Sidebar control that announces newer releases read from Global.RssItems, whose item titles are
 * version strings. GetItemsToDisplay picks the highest release at or above the running version and
 * the highest release within the same major version. RenderContents shows the same-major release
 * first and, when it differs, the overall latest one below a spacer row. ShowControl runs the same
 * selection on a throwaway instance, so callers can tell beforehand whether anything would be
 * shown.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using EvbeDex.Common.RSS;
using EvbeDex.Web;
using QualeLio.HelperClasses;


using System.Web.UI.Design; // For the designer class.

namespace QualeLio.UserControls
{
    /// <summary>
    /// Implements a control that reads the feed xml and renders the feeds in channels with a limit to the items per channel.
    /// </summary>
    [ToolboxData("<{0}:SidebarRss runat=server></{0}:SidebarRss>")]
    [Designer(typeof(SidebarRssDesigner))]
    [DefaultProperty("Text")]
    public class SidebarRss : System.Web.UI.WebControls.WebControl
    {
        public static bool ShowControl()
        {
            RSSItem latestItem = null;
            RSSItem latestItemMatchingThisVersion = null;
            SidebarRss sidebarRss = new SidebarRss();
            sidebarRss.GetItemsToDisplay(ref latestItem, ref latestItemMatchingThisVersion);
            if (latestItem == null && latestItemMatchingThisVersion == null)
                return false;
            // When there is no same-major item, latestItem must be set, because the case with both
            // null has already returned. When both picks have the same title, only the
            // current-major block is shown.
            bool showUpdate = latestItemMatchingThisVersion == null || ((latestItem != null) && (latestItem.Title != latestItemMatchingThisVersion.Title));
            bool showCurUpdate = (latestItemMatchingThisVersion != null);
            return showUpdate || showCurUpdate;
        }

        protected override void RenderContents(HtmlTextWriter output)
        {
            // The HTML is written in one call at the end, so any exception, such as a title that
            // is not a version string, is swallowed and nothing is rendered.
            try
            {
                RSSItem latestItem = null;
                RSSItem latestItemMatchingThisVersion = null;
                GetItemsToDisplay(ref latestItem, ref latestItemMatchingThisVersion);
                if (!Visible || (latestItem == null && latestItemMatchingThisVersion == null))
                {
                    return;
                }

                bool showUpdate = latestItemMatchingThisVersion == null || ((latestItem != null) && (latestItem.Title != latestItemMatchingThisVersion.Title));
                bool showCurUpdate = (latestItemMatchingThisVersion != null);

                SidebarSkinNewLook ss = new SidebarSkinNewLook(PageString("RssUpdateHeader"));
                ss.StartRow();
                if (showCurUpdate)
                {
                    ss.AddColumn(latestItemMatchingThisVersion.PubDate.ToString("MMM dd, yyyy"), "Label");
                    ss.NewRow();
                    ss.AddColumn(latestItemMatchingThisVersion.Description, "Text");
                    ss.NewRow();
                    ss.AddColumn(String.Format("<a href=\"{0}\" target=\"_blank\">{1}</a>", HttpUtility.HtmlAttributeEncode(latestItemMatchingThisVersion.Link), PageString("MoreInformation")), "LogOut");
                }
                if (showCurUpdate)
                {
                    if (showUpdate)
                    {
                        ss.NewRow();
                        ss.AddColumn("&nbsp;");
                        ss.NewRow();
                    }
                }

                if (showUpdate)
                {
                    ss.AddColumn("<b>" + latestItem.PubDate.ToString("MMM dd, yyyy") + "</b>", "Label");
                    ss.NewRow();
                    ss.AddColumn(latestItem.Description, "Text");
                    ss.NewRow();
                    ss.AddColumn(String.Format("<a href=\"{0}\" target=\"_blank\">{1}</a></td></tr>", HttpUtility.HtmlAttributeEncode(latestItem.Link), PageString("MoreInformation")), "LogOut");
                }
                ss.EndRow();
                output.Write(ss.GenerateHTML());
            }
            catch
            {

            }
        }

        protected string PageString(string ID)
        {
            // Global resource strings for this control are looked up with the "UserControls_"
            // prefix.
            return SidebarCommon.GlobalString("UserControls_" + ID);
        }

        private void GetItemsToDisplay(ref RSSItem latestItem, ref RSSItem latestItemMatchingThisVersion)
        {
            Version curVersion = new Version(CustomPage.ApplicationFullVersion);
            int curMajorVer = curVersion.Major;
            RSSItem[] items = Global.RssItems;

            Version latestItemVer = null;
            Version latestItemMatchingThisVersionVer = null;
            // Items older than the running version are skipped. Running 9.2 with items 9.2.1, 9.3
            // and 10.0 gives latestItem 10.0 and same-major item 9.3, so both sections render. The
            // scan runs backwards and the test is a strict <, so of two equal versions the one
            // nearer the end of the array is kept.
            for (int i = items.Length - 1; i >= 0; i--)
            {
                // new Version throws FormatException for a title that is not a version string, and
                // ShowControl does not catch it.
                Version itemVer = new Version(items[i].Title);
                if (itemVer < curVersion)
                    continue;
                if (latestItemVer == null || latestItemVer < itemVer)
                {
                    latestItem = items[i];
                    latestItemVer = itemVer;
                }
                if (itemVer.Major == curMajorVer)
                {
                    if (latestItemMatchingThisVersionVer == null || latestItemMatchingThisVersionVer < itemVer)
                    {
                        latestItemMatchingThisVersion = items[i];
                        latestItemMatchingThisVersionVer = itemVer;
                    }
                }
            }
        }
    }

}
