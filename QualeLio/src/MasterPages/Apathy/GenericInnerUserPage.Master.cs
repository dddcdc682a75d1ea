/*
 * Master page for user screens that copies the hosting CustomPage's tip text into litTipText at
 * render time. When the text is empty, the whole tip row is hidden instead.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using EvbeDex.Web.Controls;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.Web;
using QualeLio.UserControls;

namespace QualeLio.MasterPages.Apathy
{
	public class GenericInnerUserPage : MasterPage
	{
		protected CustomPageTitle CustomPageTitle1;
        protected Spacer Spacer0;
		protected System.Web.UI.HtmlControls.HtmlTableRow trTipText;
		protected System.Web.UI.HtmlControls.HtmlTableCell TipText;
        protected System.Web.UI.WebControls.Literal litTipText;
		protected System.Web.UI.WebControls.ContentPlaceHolder MPH;

		protected override void Render(HtmlTextWriter writer)
		{
			if((this.Page as HelperClasses.CustomPage).TipText.Length > 0)
				litTipText.Text = (this.Page as HelperClasses.CustomPage).TipText;
			else
			{
				trTipText.Visible = false;
			}

			base.Render(writer);
		}
	}
}
