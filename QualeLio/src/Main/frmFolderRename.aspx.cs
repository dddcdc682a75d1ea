/*
 * Renames one of the current user's mail folders from a popup; the folder is named by the "folder"
 * query string. Page_Load closes the popup when no folder is given, shows the old name, blocks
 * renaming of the standard folders and warns when the folder is shared. The save handler
 * normalizes and checks the new name, translates it with FolderNameTranslater and renames the
 * folder through RemoteWrapper. It then injects script that tells the parent page and the left bar
 * about the change.
 */
namespace QualeLio.Main
{
	using System;
	using System.Text;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using Telerik.WebControls;
	using EvbeDex.Common;
	using EvbeDex.Common.Text;
	using EvbeDex.Web;
	using EvbeDex.Web.Controls;
	using EvbeDex.ZallaLio.Remoting.Sharing;
	using QualeLio.HelperClasses;

	public class frmFolderRename : CustomPage
	{		
		/// <summary>
		/// Characters refused in a new folder name; CharsToString also lists them in the error
		/// message.
		/// </summary>
		private char[] InvalidChars = new char[] {'/',':','*','?','|'};
		private const string PAGE_ErrorEnterName = "ErrorEnterName";
		private const string PAGE_ErrorFolderExists = "ErrorFolderExists";
		private const string PAGE_ErrorFailedToRename = "ErrorFailedToRename";

		protected EvbeDex.Web.Controls.ButtonBarIcon CancelButton;
		protected EvbeDex.Web.Controls.ButtonBarIcon SaveTextImageButton;
		protected System.Web.UI.WebControls.Label InjectScript;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel5;
		protected EvbeDex.Web.Controls.GlobalizedLabel lblRenameSharedWarning;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel2;
		protected System.Web.UI.WebControls.Label lblOldFolderName;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel1;
		protected EvbeDex.Web.Controls.HyperTextBox txtFolderName;		
		
		protected override void OnInit(EventArgs e)
		{
			SaveTextImageButton.Click += new System.EventHandler(this.SaveTextImageButton_Click);
			Load += new System.EventHandler(this.Page_Load);
			base.OnInit(e);
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			PopupStyle = CustomPage.PopupType.DataEntry;
			Title = GlobalString("@Folder");

			string folderName = Request.QueryString["folder"];
			if (folderName == null || folderName.Trim().Length == 0)
			{
				// With no folder to rename, the injected script closes the popup and refreshes the
				// folder list instead of showing the form.
				InjectScript.Text = "<script>ClosePopup(); ReloadLeftBar();</script>";
				return;
			}
			else
			{
				this.lblOldFolderName.Text = HttpUtility.HtmlEncode(FolderNameTranslater.UnTranslate(folderName));
			}

			// The standard folders, matched case-insensitively on the raw query value, get no name
			// box and a label saying they may not be renamed.
			if (folderName.ToLowerInvariant() == "junk e-mail" ||
				folderName.ToLowerInvariant() == "deleted items" ||
				folderName.ToLowerInvariant() == "sent items" || 
				folderName.ToLowerInvariant() == "drafts" ||
				folderName.ToLowerInvariant() == "inbox")			
			{
				txtFolderName.Visible = false;
				Globalizedlabel5.ResourceIDPage = "MayNotRename";
			}
			
            // Shared folders show a warning above the form.
            bool isShared = RemoteWrapper.IsItemShared(Global.CurrentUser, SharingItem.Folder, folderName);
			if (isShared)
				lblRenameSharedWarning.Visible = true;
			else
				lblRenameSharedWarning.Visible = false;

			txtFolderName.Focus();
		}
		
		private bool ContainsInvalidCharacters(string text, params char[] invalidCharacters)
		{
			return (text.IndexOfAny(invalidCharacters) != -1); //characters found
		}
		
		/// <summary>
		/// Joins the characters in order, so {'/',':','*','?','|'} gives "/:*?|".
		/// </summary>
		private string CharsToString(params char[] chars)
		{
			StringBuilder builder = new StringBuilder();
			foreach (char c in chars)
			{
				builder.Append(c);
			}
			return builder.ToString();
		}
		
		private void SaveTextImageButton_Click(object sender, System.EventArgs e)
		{
			// Forward slashes become backslashes, and leading or trailing backslashes are
			// stripped, so "/Work/Old/" becomes "Work\Old".
			txtFolderName.Text = txtFolderName.Text.Replace("/","\\").Trim((char[])"\\".ToCharArray());
			if (ContainsInvalidCharacters(txtFolderName.Text, InvalidChars))
			{
				ResultFailure = string.Format(PageString("InvalidCharacters"), CharsToString(InvalidChars));
				return;
			}
            
			if (!VerifyInput()) return;			
			
			txtFolderName.Text = txtFolderName.Text.Trim();
			if (txtFolderName.Text.Length == 0)
			{
				ResultFailure = PageString(PAGE_ErrorEnterName);
				return;
			}
			try
			{
				string translatedFolderName = FolderNameTranslater.Translate(txtFolderName.Text);
                HelperClasses.RemoteWrapper.RenameFolder(Global.CurrentUser, Global.CurrentUser.EmailAddress , Request.QueryString["folder"], translatedFolderName);
				// Both folder names go through TextHelper.EscapeString before being placed inside
				// the JavaScript string literals; the parent receives the old name and the message
				// list URL of the new one.
				InjectScript.Text = "<script>parent.ChangeFoldersIfNeccesary('"+ TextHelper.EscapeString(Request.QueryString["folder"]) +"','"+ WebPath.VirtualAppPath + "Main/frmMessages.aspx?folder="+ TextHelper.EscapeString(translatedFolderName) +"'); ReloadLeftBar();</script>";
			}
			catch (Exception ex)
			{
				// The exception type is not checked: a message containing " already " is reported
				// as a name clash, and any other failure reports the typed name.
				if (ex.Message.ToLowerInvariant().IndexOf(" already ") != -1)
					ResultFailure = PageString(PAGE_ErrorFolderExists);
				else
					ResultFailure = string.Format(PageString(PAGE_ErrorFailedToRename), txtFolderName.Text);
			}
		}		
	}
}
