using System;
using System.Web;
using System.Web.UI.WebControls;
using EvbeDex.ZallaLio.Remoting.DataClasses;
using QualeLio.HelperClasses;

namespace QualeLio.Main
{
	/// <summary>
	/// The global address list: the users of the current user's domain, each opening on frmContact as a
	/// global entry; the panel bar, the contact page and compose link here.
	/// </summary>
	public class frmGAL : CustomPage
	{
		protected System.Web.UI.WebControls.Table tblUsers;

		protected override void OnInit(EventArgs e)
		{
			this.Load += new EventHandler(this.Page_Load);
			base.OnInit(e);
		}

		private void Page_Load(object sender, EventArgs e)
		{
			Title = GlobalString("@GlobalAddressList");
			GALCache gal = RemoteWrapper.GetGAL(Global.CurrentUser, Global.CurrentUser.domain);
			foreach (GALUser user in gal.GetUserList(false))
			{
				TableRow row = new TableRow();
				HyperLink link = new HyperLink();
				link.Text = HttpUtility.HtmlEncode(user.DisplayAs.Length > 0 ? user.DisplayAs : user.FullName);
				link.NavigateUrl = "frmContact.aspx?ab=global&mapped=true&guid=" + HttpUtility.UrlEncode(user.guid);
				TableCell name = new TableCell();
				name.Controls.Add(link);
				row.Cells.Add(name);
				TableCell email = new TableCell();
				email.Text = HttpUtility.HtmlEncode(user.email);
				row.Cells.Add(email);
				tblUsers.Rows.Add(row);
			}
		}
	}
}
