using System;
using System.Web.UI.WebControls;
using EvbeDex.Web;
using EvbeDex.ZallaLio.Remoting;
using QualeLio.HelperClasses;

namespace QualeLio.DomainAdmin
{
	/// <summary>
	/// The digest settings of the domain's list named by "listname" (its subject, attachment stripping, and the
	/// digest header, separator and footer with their texts); frmListSettings sends the domain administrator here.
	/// Saving, or sending the waiting digest now, returns to the list's settings.
	/// </summary>
	public class frmListDigestSettings : CustomPage
	{
		protected EvbeDex.Web.Controls.ButtonBarIcon SaveTextImageButton;
		protected EvbeDex.Web.Controls.ButtonBarIcon SendNowImageButton;
		protected EvbeDex.Web.Controls.ButtonBarIcon CancelTextImageButton;
		protected Label lblListName;
		protected TextBox txtSubject;
		protected CheckBox chkStripAttachments;
		protected CheckBox chkUseHeader;
		protected TextBox txtHeader;
		protected CheckBox chkUseSeparator;
		protected TextBox txtSeparator;
		protected CheckBox chkUseFooter;
		protected TextBox txtFooter;

		protected override void OnInit(EventArgs e)
		{
			SaveTextImageButton.Click += new EventHandler(SaveTextImageButton_Click);
			SendNowImageButton.Click += new EventHandler(SendNowImageButton_Click);
			this.Load += new EventHandler(Page_Load);
			base.OnInit(e);
		}

		/// <summary>
		/// The list's local part, as frmListSettings passes it.
		/// </summary>
		private string ListName
		{
			get { return (Request.QueryString["listname"] ?? "").Split('@')[0]; }
		}

		private string ListAddress
		{
			get { return ListName + "@" + Global.CurrentUser.domain; }
		}

		private string ReturnUrl
		{
			get { return WebPath.VirtualAppPath + "DomainAdmin/frmListSettings.aspx?listname=" + Server.UrlEncode(ListName); }
		}

		private void Page_Load(object sender, EventArgs e)
		{
			Title = GlobalString("@MailingLists");
			CancelTextImageButton.NavigateURL = ReturnUrl;
			chkUseHeader.Text = GlobalString("@Header");
			chkUseFooter.Text = GlobalString("@Footer");
			if (IsPostBack)
				return;

			lblListName.Text = System.Web.HttpUtility.HtmlEncode(ListAddress);
			MailListDigestSettings settings = RemoteWrapper.GetMailListDigestSettings(Global.CurrentUser, ListAddress);
			txtSubject.Text = settings.subject;
			chkStripAttachments.Checked = settings.stripNonTextAttachments;
			chkUseHeader.Checked = settings.useHeader;
			chkUseSeparator.Checked = settings.useSeparator;
			chkUseFooter.Checked = settings.useTrailer;
			txtHeader.Text = RemoteWrapper.GetMailListFile(Global.CurrentUser, ListAddress, MailListFileType.DigestHeader);
			txtSeparator.Text = RemoteWrapper.GetMailListFile(Global.CurrentUser, ListAddress, MailListFileType.DigestSeparator);
			txtFooter.Text = RemoteWrapper.GetMailListFile(Global.CurrentUser, ListAddress, MailListFileType.DigestFooter);
		}

		private void SaveTextImageButton_Click(object sender, EventArgs e)
		{
			MailListDigestSettings settings = RemoteWrapper.GetMailListDigestSettings(Global.CurrentUser, ListAddress);
			settings.subject = txtSubject.Text;
			settings.stripNonTextAttachments = chkStripAttachments.Checked;
			settings.useHeader = chkUseHeader.Checked;
			settings.useSeparator = chkUseSeparator.Checked;
			settings.useTrailer = chkUseFooter.Checked;
			try
			{
				RemoteWrapper.SetMailListDigestSettings(Global.CurrentUser, ListAddress, settings);
				RemoteWrapper.SetMailListFile(Global.CurrentUser, ListAddress, MailListFileType.DigestHeader, txtHeader.Text);
				RemoteWrapper.SetMailListFile(Global.CurrentUser, ListAddress, MailListFileType.DigestSeparator, txtSeparator.Text);
				RemoteWrapper.SetMailListFile(Global.CurrentUser, ListAddress, MailListFileType.DigestFooter, txtFooter.Text);
			}
			catch (Exception ex)
			{
				ResultFailure = GlobalString("@FailedToSaveSettings");
				Utility.LogError(ex, "Failed to save the digest settings of mail list: " + ListAddress);
				return;
			}
			Response.Redirect(ReturnUrl);
		}

		private void SendNowImageButton_Click(object sender, EventArgs e)
		{
			try
			{
				RemoteWrapper.SendDigestList(Global.CurrentUser, ListAddress);
			}
			catch (Exception ex)
			{
				ResultFailure = ex.Message;
				Utility.LogError(ex, "Failed to send the digest of mail list: " + ListAddress);
				return;
			}
			Response.Redirect(ReturnUrl);
		}
	}
}
