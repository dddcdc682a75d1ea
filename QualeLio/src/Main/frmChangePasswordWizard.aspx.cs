using System;
using EvbeDex.Common;
using EvbeDex.Web;
using EvbeDex.ZallaLio.Remoting;
using QualeLio.HelperClasses;

namespace QualeLio.Main
{
	/// <summary>
	/// Where login and every page send a user whose password does not meet the password requirements: it lists
	/// what the password lacks and takes a new one that meets them, then goes on to the user's start page.
	/// </summary>
	public class frmChangePasswordWizard : CustomPage
	{
		protected EvbeDex.Web.Controls.ButtonBarIcon btnSave;
		protected System.Web.UI.WebControls.TextBox txtPassword;
		protected System.Web.UI.WebControls.TextBox txtConfirmPassword;

		protected override void OnInit(EventArgs e)
		{
			// The weak-password redirect of every page must not send this page to itself
			AllowEveryone = true;
			btnSave.Click += new EventHandler(this.btnSave_Click);
			this.Load += new EventHandler(this.Page_Load);
			base.OnInit(e);
		}

		private void Page_Load(object sender, EventArgs e)
		{
			if (Global.CurrentUser == null)
			{
				Response.Redirect(WebPath.VirtualAppPath + "Login.aspx");
				return;
			}
			if (!IsPostBack)
			{
				string details;
				ResultFailure = PasswordStrength.GetRequirementsText(Global.CurrentUser.password, out details, true);
			}
		}

		private void btnSave_Click(object sender, EventArgs e)
		{
			if (txtPassword.Text != txtConfirmPassword.Text || txtPassword.Text.Length == 0)
			{
				ResultFailure = ResourceManager.GetGlobalResourceString("@PasswordsDoNotMatch");
				return;
			}
			string message;
			if (!PasswordStrength.CheckForPasswordRequirements(txtPassword.Text, out message, true))
			{
				ResultFailure = message;
				return;
			}

			UserData user = RemoteWrapper.GetUser(Global.CurrentUser, Global.CurrentUser.EmailAddress);
			RemoteWrapper.UpdateUser(Global.CurrentUser, Global.CurrentUser.EmailAddress, user.fullName, txtPassword.Text, user.passwordLocked);
			Global.CurrentUser.password = txtPassword.Text;
			Session["WeakPassword"] = false;
			Response.Redirect(WebPath.VirtualAppPath + EvbeDex.MasterPages.V5.Root.DefaultEntryPage);
		}
	}
}
