/*
 * Master page that, before rendering, shows the hosting page's tip text or hides the tip row, and
 * shows or hides the footer row from the page's ShowGridFooter flag.
 */
namespace QualeLio.MasterPages.Apathy
{
	#region Using Directives

	using System.Web;
	using System.Web.Security;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	using EvbeDex.ZallaLio.Remoting;
	using EvbeDex.Web;
	using EvbeDex.Web.Controls;
	using QualeLio.UserControls;
	using HelperClasses;

	#endregion
	/// <summary>
	/// Summary description for GenericInnerUserPageButtonBar.
	/// </summary>
	public class GenericInnerUserPageButtonBar : MasterPage
	{
		#region Page modifications
		protected CustomPageTitle CustomPageTitle1;
		protected Spacer Spacer0;
		protected ContentPlaceHolder BPH;
		protected ContentPlaceHolder BrPH;
		protected ContentPlaceHolder SPH;
		protected HtmlTableRow trTipText;
		protected HtmlTableCell TipText;
		protected Literal litTipText;
		protected ContentPlaceHolder MPH;
		protected HtmlTableRow trFooter;
		protected ContentPlaceHolder NavPH;
		protected ContentPlaceHolder CntPH;
		protected ContentPlaceHolder M2PH;
		#endregion

		protected override void Render(HtmlTextWriter writer)
		{
			// Requires the hosting page to be a CustomPage, because the as-cast yields null for
			// any other page type. An empty tip hides the whole row.
			if ((this.Page as CustomPage).TipText.Length > 0)
				this.litTipText.Text = (this.Page as CustomPage).TipText;
			else
				trTipText.Visible = false;
			if ((this.Page as CustomPage).ShowGridFooter)
				trFooter.Visible = true;
			else
				trFooter.Visible = false;

			// Any exception raised during rendering is swallowed, so output written before the
			// failure is sent without an error page.
			try
			{
				base.Render(writer);
			}
			catch {} // sometimes HTML doesn't validate
		}
	}
}
