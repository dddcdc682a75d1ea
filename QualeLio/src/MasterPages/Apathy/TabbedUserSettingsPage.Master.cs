/*
 * Master page for tabbed user settings pages: when it renders, it copies the content page's tip
 * text into its literal and shows or hides the tab strip from the page's flag.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace QualeLio.MasterPages.Apathy
{
    public partial class TabbedUserSettingsPage : System.Web.UI.MasterPage
    {
        protected override void Render(HtmlTextWriter writer)
        {
            // Evaluated in Render, after the content page's own lifecycle events, so late changes
            // to the tip are seen; no tip text means the tip row is hidden.
            if ((Page as HelperClasses.CustomPage).TipText.Length > 0)
            {
                litTipText.Text = (Page as HelperClasses.CustomPage).TipText;
            }
            else { trTipText.Visible = false; }

            // The strip cell and its break cell always share one visibility.
            if ((Page as HelperClasses.CustomPage).HideTabStripBreak)
            {
                trTabStrip.Visible = false;
                trTabStripBreak.Visible = false;
            }
            else
            {
                trTabStrip.Visible = true;
                trTabStripBreak.Visible = true;
            }

            base.Render(writer);
        }
    }
}
