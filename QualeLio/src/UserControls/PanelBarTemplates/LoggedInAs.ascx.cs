/*
 * Panel bar template that only hosts the LoggedInAs user control LIA. Its load handler does
 * nothing.
 */
namespace QualeLio.UserControls.PanelBarTemplates
{
    using System;
    using System.Web;
    using System.Web.Security;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;

	public class LoggedInAs : UserControl
	{
		protected QualeLio.UserControls.LoggedInAs LIA;

		protected void Page_Load(object sender, System.EventArgs e)
		{

		}
	}
}
