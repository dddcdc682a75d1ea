/*
 * Renders the sidebar box that shows who is signed in, with a role icon, a user or administrator
 * label, and navigation and logout links. LoggedInAs replaces the Label's normal output with HTML
 * that FillControl builds through a sidebar skin. LoggedInAsDesigner supplies fixed placeholder
 * HTML for the design surface.
 */
namespace QualeLio.UserControls
{
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.ComponentModel;
	using System.Web.UI;
    using QualeLio.HelperClasses;
    using EvbeDex.Common;
    using System.Drawing.Design;
    using System.Web.UI.Design;
    using System.Web.UI.Design.WebControls;

    public class LoggedInAsDesigner : ControlDesigner
	{
		/// <summary>
		/// Builds a static two-row preview with the same sidebar helper, so the designer needs no
		/// signed-in user.
		/// </summary>
		public override string GetDesignTimeHtml()
		{
			HelperClasses.SidebarSkin sbs = new HelperClasses.SidebarSkin("Logged In As");			
			sbs.StartRow();
			sbs.AddColumn("<b>Design Mode</b>");
			sbs.NewRow();
			sbs.AddColumn("<a href=\"\">Log Out</a>", "align=\"right\"");
			sbs.EndRow();
			return sbs.GenerateHTML();
		}
	}
    
    [DefaultProperty("Text"),
    ToolboxData("<{0}:LoggedInAs runat=server />"),
    Designer(typeof(LoggedInAsDesigner))]
    public class LoggedInAs : System.Web.UI.WebControls.Label
    {
        public QualeLio.HelperClasses.CustomPage ParentPage
        {
            // Walks up the Parent chain from this control and returns the first CustomPage found,
            // or null when the chain ends without one.
            get
            {
                HelperClasses.CustomPage parentPage = null;
                Control c = this;
                while (!(c is HelperClasses.CustomPage) && c != null)
                {
                    c = c.Parent;
                    if (c is HelperClasses.CustomPage)
                        parentPage = (HelperClasses.CustomPage)c;
                }
                return parentPage;
            }
        }

        protected string PageString(string ID)
        {
            // Resource keys are prefixed with this control's name, so PageString("Title") looks up
            // "Skins._controls.LoggedInAs_Title".
            return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Skins._controls.LoggedInAs_" + ID);
        }

        protected override void Render(HtmlTextWriter output)
        {
            // The base Label render is not called, so the control's Text and its span wrapper
            // never appear; only the generated box is written.
            output.Write(this.FillControl());
        }
        private string FillControl()
        {
            QualeLio.HelperClasses.CustomPage customPage = ParentPage;
            SidebarSkinNewLook sbs = new SidebarSkinNewLook("Logged In As");
            sbs.StartRow();
            // The icon comes from the first matching test, so a system administrator or an
            // impersonation session gets the system-admin icon even when the account is also a
            // domain admin.
            if (Global.CurrentUser.securityFlags.IsSystemAdmin || Global.IsImpersonating)
                sbs.AddColumn("<img width=\"40\" height=\"43\" src=\"" + EvbeDex.Web.WebPath.VirtualSkinPath + this.Page.Theme + "/Images/Icons/UserIcon_SystemAdmin.png\" alt=\"\" />", "UserImage");
            else if (Global.CurrentUser.securityFlags.IsDomainAdmin)
                sbs.AddColumn("<img width=\"40\" height=\"43\" src=\"" + EvbeDex.Web.WebPath.VirtualSkinPath + this.Page.Theme + "/Images/Icons/UserIcon_DomainAdmin.png\" alt=\"\" />", "UserImage");
            else
                sbs.AddColumn("<img width=\"40\" height=\"43\" src=\"" + EvbeDex.Web.WebPath.VirtualSkinPath + this.Page.Theme + "/Images/Icons/UserIcon_User.png\" alt=\"\" />", "UserImage");
            string myTodayPageLink = "";
            // With a CurrentAdmin present, the box names the user (HTML-encoded) and links to the
            // Today page; without one, it shows the system administrator label and links to
            // general settings instead.
            if (Global.CurrentAdmin != null)
            {
                myTodayPageLink = "<a href=\"" + EvbeDex.Web.WebPath.VirtualAppPath + "Main/frmToday.aspx\">" + EvbeDex.Common.ResourceManager.GetGlobalResourceString("@MyTodayPage") + "</a>";
                string userInfoString = "<b>" + HttpUtility.HtmlEncode(Global.CurrentUser.UserName) + "</b>";
                if (Global.CurrentUser.securityFlags.IsDomainAdmin)
                    userInfoString += "<br />" + EvbeDex.Common.ResourceManager.GetGlobalResourceString("@DomainAdmin");
                sbs.AddColumn(userInfoString);
            }
            else
            {
                myTodayPageLink = "<a href=\"" + EvbeDex.Web.WebPath.VirtualAppPath + "SystemAdmin/frmGeneralSettings.aspx\">" + EvbeDex.Common.ResourceManager.GetGlobalResourceString("@GeneralSettings") + "</a>";
                sbs.AddColumn("<b>" + EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SystemAdministrator") + "</b>");
            }
            sbs.NewRow();
            // The logout link is appended to whichever link was chosen above, giving one
            // second-row cell that spans two columns.
            myTodayPageLink += " | <a href=\"" + EvbeDex.Web.WebPath.VirtualAppPath + "Logout.aspx\">" + EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Logout") + "</a>";
            sbs.AddColumn(myTodayPageLink, 2, "LogOut");
            sbs.EndRow();
            return sbs.GenerateHTML();
        }
	}
}
