/*
 * Sidebar user control that holds one SidebarRss field named VersionUpdate; its Page_Load body is
 * empty.
 */
namespace QualeLio.UserControls.PanelBarTemplates
{
	using System;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	
	/// <summary>
	///		Summary description for SidebarRSS.
	/// </summary>
	public class SidebarRSS : System.Web.UI.UserControl
	{
		protected SidebarRss VersionUpdate;

		protected void Page_Load(object sender, System.EventArgs e)
		{
		}
	}
}
