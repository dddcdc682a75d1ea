/*
 * Adds or edits a POP retrieval account for the current user: a "guid" query value selects edit
 * mode for an existing account, and its absence selects add mode. Page_Load sets the labels on
 * every request, and on the first load it fills the folder list before SetFields so the saved
 * download folder can be selected. The save handler checks the input, builds a PopAccount
 * (starting from the stored one when editing), adds or updates it through RemoteWrapper, and
 * returns to the account list.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.Web.Controls;
using QualeLio.HelperClasses;

namespace QualeLio.Main
{
	/// <summary>
	///		Pop retrieval settings
	/// </summary>
	public class frmPopRetrievalSettings : CustomPage
	{
		// webcontrols
		protected ButtonBarIcon SaveTextImageButton;
		protected ButtonBarIcon btnCancel;
		protected HtmlTable tblPopRetrievalSettings;
		protected GlobalizedLabel Globalizedlabel1;
		protected TextBox txtServerAddress;
		protected GlobalizedLabel Globalizedlabel3;
		protected TextBox txtPort;
		protected GlobalizedLabel Globalizedlabel2;
		protected TextBox txtUserName;
		protected GlobalizedLabel Globalizedlabel4;
		protected TextBox txtPassword;
		protected CheckBox chkApopAuthentication;
		protected CheckBox chkLeaveMessageOnServer;
		protected GlobalizedCheckbox chkUseSSL;
		protected GlobalizedLabel GlobalizedLabel6;
		protected DropDownList lstFolders;

		/// <summary>
		/// InitializeComponent runs before base.OnInit, so the Load and Save handlers are attached
		/// before the load phase.
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.Load += new System.EventHandler(this.Page_Load);
			this.SaveTextImageButton.Click += new System.EventHandler(this.SaveTextImageButton_Click);
		}

		protected void Page_Load(object sender, System.EventArgs e)
		{
			SetLabels();

			Title = GlobalString("@PopRetrieval");
			if (!IsPostBack)
			{
				LoadFolderList();
				SetFields();
			}
		}

		private void SetLabels()
		{
			chkApopAuthentication.Text = PageString("APOP");
			chkLeaveMessageOnServer.Text = PageString("LeaveCopyOnServer");
			// In edit mode the password field is labelled as a change, because the save handler
			// keeps the stored password when the field is left blank.
			string guid = Request.QueryString["guid"];
			if (guid != null)
				Globalizedlabel4.Text = GlobalString("@ChangePassword");		
			else
				Globalizedlabel4.Text = GlobalString("@Password");
		}

		private void SetFields()
		{
			string guid = Request.QueryString["guid"];

			if (guid != null)
			{
				PopAccount acc = RemoteWrapper.GetUsersPopAccount(Global.CurrentUser, Global.CurrentUser.EmailAddress, guid);
				txtServerAddress.Text = acc.server;
				txtPort.Text = acc.port.ToString();
				txtUserName.Text = acc.userName;
				txtPassword.Text = acc.password;
				chkLeaveMessageOnServer.Checked = acc.leaveMailOnServer;
				chkApopAuthentication.Checked = acc.useAPOP;
				chkUseSSL.Checked = acc.useSSL;
				try
				{
					// DropDownList throws when the stored folder is not in the list; the catch
					// leaves the default selection in place.
					lstFolders.SelectedValue = acc.downloadToFolder;
				}
				catch{}
			}
		}

		private void LoadFolderList()
		{
			Folder[] folders = RemoteWrapper.ListFolders(Global.CurrentUser, Global.CurrentUser.EmailAddress);
			lstFolders.Items.Clear();

			// The translated name is shown while the raw Name is kept as the value, and the raw
			// Name is what downloadToFolder stores.
			foreach (Folder folder in folders)
				lstFolders.Items.Add(new ListItem(folder.TranslatedName, folder.Name));
		}

		private void SaveTextImageButton_Click(object sender, System.EventArgs e)
		{	
			PopAccount acc = new PopAccount();
			string guid = Request.QueryString["guid"];
			if (guid != null)
			{ // editing an existing account, so get it first to populate the object
				// Starting from the stored account keeps any fields that this form does not edit.
				acc = RemoteWrapper.GetUsersPopAccount(Global.CurrentUser, Global.CurrentUser.EmailAddress, guid);
			}

			acc.server = txtServerAddress.Text.Trim();
			// The port must parse as an int and be positive; for example, "abc" and "0" are
			// rejected and "110" is accepted.
			if (!int.TryParse(txtPort.Text, out acc.port) || acc.port <= 0)
			{
				ResultFailure = PageString("ERROR_InvalidPopPort");
				return;
			}
			acc.userName = txtUserName.Text.Trim();
			acc.leaveMailOnServer = chkLeaveMessageOnServer.Checked;
			acc.useAPOP = chkApopAuthentication.Checked;
			acc.useSSL = chkUseSSL.Checked;
			acc.downloadToFolder = lstFolders.SelectedValue;
			string pw = txtPassword.Text.Trim();

			if (acc.userName.Length == 0 || acc.server.Length == 0)
			{
				ResultFailure = PageString("ERROR_InvalidServerOrUsername");
				return;
			}

			// On update, a blank password field keeps the stored password, and a non-blank one
			// replaces it.
			if (guid != null)
			{ // updating
				if (pw.Length > 0)
					acc.password = pw;
				RemoteWrapper.UpdateUserPopAccount(Global.CurrentUser, Global.CurrentUser.EmailAddress, acc);
			}
			else
			{ // adding
				// A new account needs a password, so a blank field stops the save before anything
				// is sent.
				acc.password = pw;
				if (pw.Length == 0)
				{
					ResultFailure = PageString("ERROR_BlankPassword");
					return;
				}
                
				try
				{
					// A domain limit error becomes a page message; any other exception is not
					// caught here.
					RemoteWrapper.AddUserPopAccount(Global.CurrentUser, Global.CurrentUser.EmailAddress, acc);
				}
				catch (DomainLimitExceededException)
				{
					ResultFailure = PageString("ERROR_DomainMaxPopRetrievalAccountsExceeded");
					return;
				}
			}

			Response.Redirect("frmPopRetrievalList.aspx");
		}
    }
}
