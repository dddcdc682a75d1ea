using System;
using System.Text;
using System.ComponentModel;
using System.Resources;
using System.Web;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.WebControls;
using EvbeDex.HyperControls;
using EvbeDex.Web;
using EvbeDex.Web.Controls;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.Licensing;
using EvbeDex.Common;
using QualeLio.HelperClasses;
using QualeLio.HelperClasses.Licensing;

namespace QualeLio.UserControls
{
    public class SidebarFreeVersionDesigner : ControlDesigner
    {
        public override string GetDesignTimeHtml()
        {
            SidebarSkinHighlight ssh = new SidebarSkinHighlight("Free Version");
            ssh.StartRow();
            ssh.AddColumn("SmarterMail is currently running as FREE Edition, limited to one domain with up to ten users.");
            ssh.NewRow();
            ssh.AddColumn("If you have purchased a license, click below.");
            ssh.NewRow();
            ssh.AddColumn(String.Format("<a href=\"{0}\">{1}</a>", "", "Activate License"), "align=\"right\"");
            ssh.EndRow();
            return ssh.GenerateHTML();
        }
    }

    [Designer(typeof(SidebarFreeVersionDesigner)),
        DefaultProperty("Text"), 
		ToolboxData("<{0}:SidebarFreeVersion runat=server></{0}:SidebarFreeVersion>")]
    public class SidebarFreeVersion : WebControl
    {
        protected string PageString(string ID)
        {
            return SidebarCommon.GlobalString("Skins._controls.SidebarFreeVersion_" + ID);
        }


        protected override void RenderContents(HtmlTextWriter output)
        {
            StringBuilder sb = new StringBuilder();
            try
            {
                if (Licensing.IsLicenseActivated == false || Licensing.CurrentLicenseKey == "" || Licensing.CurrentLicenseKey == "7F1AA3-60508A-8B4926-B57AC5-FC9434-FD2F63")
                {
                    SidebarSkinHighlight ssh = new SidebarSkinHighlight(PageString("Header"));
                    ssh.StartRow();
                    ssh.AddColumn(PageString("BodyText"));
                    ssh.NewRow();
                    ssh.AddColumn(PageString("BodyText2"));
                    ssh.NewRow();
                    ssh.AddColumn(String.Format("<a href=\"{0}\">{1}</a>", WebPath.VirtualAppPath + "SystemAdmin/frmLicensing.aspx", PageString("MoreInformation")), "align=\"right\"");
                    ssh.EndRow();
                    sb.Append(ssh.GenerateHTML());
                }
            }
            catch { }

            output.Write(sb.ToString());
        }
    }
}
