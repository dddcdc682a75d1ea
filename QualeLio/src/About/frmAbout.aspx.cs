/*
 * Fills the about page on each load with the application's friendly name and version, and points
 * the STLink anchor at an external address; during initialization it sets AllowEveryone and
 * registers the load handler before handing off to the base page.
 */
namespace QualeLio.About
{
	using System;
	using System.ComponentModel;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	using QualeLio.HelperClasses;
	using EvbeDex.Web;
	using EvbeDex.Web.Controls;

	public class frmAbout : QualeLio.HelperClasses.CustomPage
	{
		protected System.Web.UI.HtmlControls.HtmlForm form1;
		protected System.Web.UI.WebControls.Literal ProductName;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel4;
		protected System.Web.UI.WebControls.Literal ProductVersion;
		protected EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel1;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel2;
		protected System.Web.UI.HtmlControls.HtmlAnchor STLink;

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			this.AllowEveryone = true;
			this.Load += new EventHandler(this.frmAbout_Load);
			base.OnInit(e);
		}
		#endregion

		private void frmAbout_Load(object sender, System.EventArgs e)
		{
			ProductName.Text = CustomMailPage.ApplicationFriendlyName;
			ProductVersion.Text = ApplicationVersion;

			STLink.HRef = string.Format(@"http://www.vendor.example/", VersionForHelp());
		}

		public static string VersionForHelp()
		{
			return System.Reflection.Assembly.GetExecutingAssembly().GetName(false).Version.ToString(3);
		}
	}
}
