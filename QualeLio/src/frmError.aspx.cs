using System;
using QualeLio.HelperClasses;

namespace QualeLio
{
	/// <summary>
	/// Where a page sends a user it does not let in ("permerror"): says that the user has no access to it.
	/// </summary>
	public class frmError : CustomPage
	{
		protected System.Web.UI.WebControls.Label lblMessage;

		protected override void OnInit(EventArgs e)
		{
			// this page itself may be seen by everyone, or the refusal would send the user here again
			AllowEveryone = true;
			this.Load += new EventHandler(this.Page_Load);
			base.OnInit(e);
		}

		private void Page_Load(object sender, EventArgs e)
		{
			lblMessage.Text = GlobalString(Request.QueryString["permerror"] != null ? "@NoAccess" : "@Error");
		}
	}
}
