/*
 * Supplies the design-time preview of SidebarRss without reading any feed. It is built with
 * SidebarSkin and shows two placeholder rows and a More Information link with an empty address.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;

using EvbeDex.Common.RSS;
using EvbeDex.Web;
using QualeLio.HelperClasses;

namespace QualeLio.UserControls
{
    public class SidebarRssDesigner : System.Web.UI.Design.ControlDesigner
    {

        public override string GetDesignTimeHtml()
        {
            SidebarSkin ss = new SidebarSkin("Sidebar RSS");
            ss.StartRow();
            ss.AddColumn("New release!");
            ss.NewRow();
            ss.AddColumn("Download now!");
            ss.NewRow();
            ss.AddColumn(String.Format("<a href=\"{0}\">{1}</a>", "", "More Information"), "align=\"right\"");
            ss.EndRow();
            return ss.GenerateHTML();
        }
    }

}
