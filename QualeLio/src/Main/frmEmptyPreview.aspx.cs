/*
 * Casts the page's master to the inner preview master page and removes its margins on every
 * request.
 */
using System;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;


namespace QualeLio.Main
{
	public partial class frmEmptyPreview : HelperClasses.CustomPage
	{
		protected void Page_Load(object sender, EventArgs e)
		{
            ((EvbeDex.MasterPages.V5.InnerPreview)this.Master).SetNoMargins();
		}
	}
}
