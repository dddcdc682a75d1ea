using System;
using System.Web;
using System.Web.UI.WebControls;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.ZallaLio.Remoting.Sharing;
using QualeLio.HelperClasses;
using QualeLio.HelperClasses.Contacts;
using QualeLio.HelperClasses.Sharing;

namespace QualeLio.Main
{
	/// <summary>
	/// The contact list of the user's address book, or of the shared one named by "user" and "mapped", in the
	/// category named by "category" or of the contacts without one ("nocategory"); the panel bar, the contact
	/// page and compose link here. Each contact opens on frmContact.
	/// </summary>
	public class frmContacts : CustomPage
	{
		protected EvbeDex.Web.Controls.ButtonBarIcon btnAddContact;
		protected EvbeDex.Web.Controls.ButtonBarIcon btnImportVcard;
		protected System.Web.UI.WebControls.Table tblContacts;

		protected override void OnInit(EventArgs e)
		{
			this.Load += new EventHandler(this.Page_Load);
			base.OnInit(e);
		}

		private void Page_Load(object sender, EventArgs e)
		{
			Title = Request.QueryString["friendlyName"] != null ? HttpUtility.HtmlEncode(HttpUtility.HtmlDecode(Request.QueryString["friendlyName"])) : GlobalString("@MyContacts");

			bool shared;
			ShareAccess access;
			try
			{
				WebHelper.Current.VerifyAccess(SharingItem.AddressBook, string.Empty, out shared, out access);
			}
			catch (Exception ex)
			{
				ResultFailure = ex.Message;
				return;
			}

			string query = "mapped=" + HttpUtility.UrlEncode(Request.QueryString["mapped"] ?? "false") + "&user=" + HttpUtility.UrlEncode(Request.QueryString["user"] ?? "");
			if (Request.QueryString["category"] != null)
				query += "&category=" + HttpUtility.UrlEncode(Request.QueryString["category"]);
			if (Request.QueryString["nocategory"] != null)
				query += "&nocategory=" + HttpUtility.UrlEncode(Request.QueryString["nocategory"]);
			btnAddContact.NavigateURL = "frmContact.aspx?nc=true&" + query;
			btnAddContact.Visible = !shared || access == ShareAccess.Full;
			btnImportVcard.NavigateURL = AppendReturnPath("frmImportVcard.aspx", PagePathAndQuery);
			btnImportVcard.Visible = !shared;

			// The service reads a single space as "contacts without a category"
			string category = Request.QueryString["nocategory"] != null ? " " : (Request.QueryString["category"] ?? "");
			AddressBook ab = WebHelper.Current.GetUserAddressBook(0, int.MaxValue, category);
			foreach (ContactData contact in ab.GetContacts())
			{
				TableRow row = new TableRow();
				HyperLink link = new HyperLink();
				link.Text = HttpUtility.HtmlEncode(contact.DisplayAs.Length > 0 ? contact.DisplayAs : contact.fullName);
				link.NavigateUrl = "frmContact.aspx?guid=" + HttpUtility.UrlEncode(contact.guid) + "&" + query;
				TableCell name = new TableCell();
				name.Controls.Add(link);
				row.Cells.Add(name);
				TableCell email = new TableCell();
				email.Text = HttpUtility.HtmlEncode(contact.email);
				row.Cells.Add(email);
				tblContacts.Rows.Add(row);
			}
		}
	}
}
