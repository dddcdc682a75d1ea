using System;
using System.Web;
using System.Web.UI.WebControls;
using EvbeDex.ZallaLio.Remoting.Sharing;
using QualeLio.HelperClasses;

namespace QualeLio.Main.Sharing
{
	/// <summary>
	/// The resources other users share with the current user; each opens on frmMappedFolder, which maps it. The
	/// mapped resources' page attaches from here, and frmMappedFolder comes back here once a resource is mapped.
	/// </summary>
	public class frmMyShares : CustomPage
	{
		protected EvbeDex.Web.Controls.ButtonBarIcon btnBack;
		protected System.Web.UI.WebControls.Table tblShares;

		protected override void OnInit(EventArgs e)
		{
			this.Load += new EventHandler(this.Page_Load);
			base.OnInit(e);
		}

		private void Page_Load(object sender, EventArgs e)
		{
			Title = GlobalString("@MappedResources");
			btnBack.NavigateURL = GetReturnPath("frmMappedFolders.aspx");
			foreach (ShareConnectorData share in RemoteWrapper.GetSharesAvailableToUser(Global.CurrentUser))
			{
				TableRow row = new TableRow();
				HyperLink link = new HyperLink();
				link.Text = HttpUtility.HtmlEncode(share.OwnerUsername + " - " + GlobalString("@" + share.ShareType));
				link.NavigateUrl = AppendReturnPath(string.Format("frmMappedFolder.aspx?owner={0}&type={1}&id={2}", HttpUtility.UrlEncode(share.OwnerUsername), share.ShareType, HttpUtility.UrlEncode(share.ItemID)), PagePathAndQuery);
				TableCell name = new TableCell();
				name.Controls.Add(link);
				row.Cells.Add(name);
				TableCell access = new TableCell();
				access.Text = GlobalString("@Sharing_" + share.Access);
				row.Cells.Add(access);
				tblShares.Rows.Add(row);
			}
		}
	}
}
