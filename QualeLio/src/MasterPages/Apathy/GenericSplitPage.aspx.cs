/*
 * Code-behind for two master pages. GenericSplitPage gives theme-relative script paths and, on
 * every request, sets the height of its grid cell from a cookie. GenericInnerAdminPageButtonBar
 * shows or hides its tip and footer rows from the content page's settings just before rendering.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using EvbeDex.Web.Controls;
using EvbeDex.ZallaLio;
using QualeLio.HelperClasses;

namespace QualeLio.MasterPages.Apathy
{
	public class GenericSplitPage : CustomMasterPage
	{
		protected EvbeDex.Web.Controls.CustomPageTitle CustomPageTitle1;
		protected QualeLio.UserControls.Spacer Spacer0;
		protected ContentPlaceHolder BPH;
		protected ContentPlaceHolder BrPH;
		protected ContentPlaceHolder SPH;
		protected Literal litGridTD;
		protected QualeLio.UserControls.TipText TipText1;
		protected ContentPlaceHolder MPH;
		protected Literal litGridEndTD;
		protected ContentPlaceHolder NavPH;
		protected ContentPlaceHolder CntPH;
		protected QualeLio.UserControls.Spacer Spacer4;
		protected ContentPlaceHolder M2PH;

		public string JScript2
		{
			// Both paths join the app's virtual root and the current page theme, so each theme
			// folder must provide its own copy of the script.
			get { return EvbeDex.Web.WebPath.VirtualAppPath + "App_Themes/" + Page.Theme + "/SplitResize.js"; }
		}
		
		public string JScript {
			get {
				// Change this to any JScript(.js) file name in App_Themes/[your site directory]/ 
				return EvbeDex.Web.WebPath.VirtualAppPath + "App_Themes/" + Page.Theme + "/PanelResize.js";
			}
		}

		#region General Page Events
		protected override void  OnInit(EventArgs e)
		{
            this.PreRender += new EventHandler(UserPage_PreRender);
            this.Load += new EventHandler(UserPage_Load);
			base.OnInit(e);
		}

        #endregion
		
		#region local User Functions

        private void UserPage_PreRender(object sender, EventArgs e)
        {
            // The cookie holds a pixel height; when absent or not an integer, the height stays
            // 400.
            HttpCookie settings = Request.Cookies["SMailSplitSize"];


            int currHeight = 400;
            try
            {
                if (settings != null)
                {
                    currHeight = int.Parse(settings.Value);
                }
            }
            catch
            { }

            // Opening and closing cell tags are separate literals so the markup between them lands
            // inside one cell of the chosen height; a cookie of 550 gives "height: 550px".
            litGridEndTD.Text = "</td>";
            litGridTD.Text = string.Format("<td colspan=\"2\" class=\"MessagesGrid\" id=\"GridArea\" style=\"height: {0}px;\">", currHeight);
        }


        private void UserPage_Load(object sender, EventArgs e)
		{
            
		}
		#endregion
	}

	public class GenericInnerAdminPageButtonBar : System.Web.UI.MasterPage
	{
		protected EvbeDex.Web.Controls.CustomPageTitle CustomPageTitle1;
		protected QualeLio.UserControls.Spacer Spacer0;
		protected ContentPlaceHolder BPH;
		protected ContentPlaceHolder BrPH;
		protected HtmlTableRow trTipText;
		protected HtmlTableCell TipText;
		protected Literal litTipText;
		protected ContentPlaceHolder MPH;
		protected HtmlTableRow trFooter;
		protected ContentPlaceHolder NavPH;
		protected ContentPlaceHolder CntPH;
		protected HtmlGenericControl Div1;
		protected ContentPlaceHolder M2PH;

		protected override void Render(System.Web.UI.HtmlTextWriter writer) 
		{
			// Page is cast to CustomPage, so a content page of another type throws
			// InvalidCastException. A non-empty tip fills the literal; otherwise the whole tip row
			// is hidden.
			if (((CustomPage)Page).TipText.Length > 0)
				this.litTipText.Text = ((CustomPage)Page).TipText;
			else
				trTipText.Visible = false;

			// Done in Render so values the content page sets late in its lifecycle still decide
			// the footer row.
			if (((CustomPage)Page).ShowGridFooter)
				trFooter.Visible = true;
			else
				trFooter.Visible = false;

			base.Render(writer);
		}
	}
}
