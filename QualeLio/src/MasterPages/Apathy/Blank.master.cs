/*
 * Master page with a form and four content placeholders, BPH, BrPH, MPH and FPH, for content pages
 * to fill. It adds no behaviour of its own, as Page_Load is empty.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace QualeLio.MasterPages.Apathy
{
	/// <summary>
	/// Blank master page.
	/// </summary>
	public class Blank : System.Web.UI.MasterPage
	{
		protected System.Web.UI.HtmlControls.HtmlForm form1;
		protected System.Web.UI.WebControls.ContentPlaceHolder BPH;
	    protected System.Web.UI.WebControls.ContentPlaceHolder BrPH;
        protected System.Web.UI.WebControls.ContentPlaceHolder MPH;
		protected System.Web.UI.WebControls.ContentPlaceHolder FPH;

		protected void Page_Load(object sender, System.EventArgs e)
		{
		}
	}
}
