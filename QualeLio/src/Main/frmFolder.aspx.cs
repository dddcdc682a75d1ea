/*
 * Lets the user create a mail folder, including nested folders written with backslashes. OnInit
 * wires the save button, Page_Load and PreRender, and Page_Load sets the folder box's minimum
 * length and forbidden characters on first load. On save the name is checked, trimmed and
 * translated. Every prefix of the path is then created in turn through RemoteWrapper.AddFolder,
 * and the page redirects to the folder list once the last level succeeds.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using EvbeDex.Common;
using EvbeDex.Standards;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.Web;
using QualeLio.HelperClasses;
using Telerik.WebControls;
using QualeLio.UserControls;

namespace QualeLio.Main
{
	/// <summary>
	/// frmFolder gives the user the option to add a new folder to his email account.
	/// </summary>
	public class frmFolder : HelperClasses.CustomPage
	{
		#region Event Handlers
		/// <summary>
		/// Initializes the page
		/// </summary>
		/// <param name="e"></param>
		protected override void OnInit(EventArgs e)
		{
			this.SaveTextImageButton.Click += new System.EventHandler(this.SaveTextImageButton_Click);
			this.Load += new System.EventHandler(this.Page_Load);
			this.PreRender += new EventHandler(frmFolder_PreRender);
			base.OnInit(e);
		}

		/// <summary>
		/// Call on page load
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
			SetLinks();
			if(!IsPostBack)
			{
				txtFolderName.MinTextLength = 1;
				// The save handler reads InvalidChars back on postback to build its check and its
				// error text.
				txtFolderName.InvalidChars = new char[] {'/', ':', '*', '?', '|'};
			}
		}
		#endregion

		#region Member Variables
		/// <summary>
		/// Resource keys passed to PageString for the messages shown through ResultFailure.
		/// </summary>
		private const string PAGE_ErrorEnterFolderName = "ErrorEnterFolderName";
		private const string PAGE_ErrorAlreadyExists = "ErrorAlreadyExists";
		private const string PAGE_ErrorFailedToAdd = "ErrorFailedToAdd";
		#endregion

		#region Private Methods

		/// <summary>
		/// Creates the header links
		/// </summary>
		public void SetLinks()
		{
		}
		#endregion

		#region Properties
		private string Referrer
		{
			get
			{
				return ViewState["___Referrer"].ToString();
			}
			set
			{
				ViewState["___Referrer"] = value;
			}
		}
		#endregion

		#region Events
		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			Response.Redirect(Referrer);
		}
		#endregion
		#region Web Form Designer generated code
		/// <summary>
		/// Designer Variables
		/// </summary>
		protected QualeLio.UserControls.SkinTextImageButton SaveTextImageButton;
		protected QualeLio.UserControls.SkinTextImageButton CancelTextImageButton;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel5;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel1;
		protected EvbeDex.Web.Controls.ValidatedTextBox txtFolderName;
		#endregion

		/// <summary>
		/// Call on pre render
		/// </summary>
		private void frmFolder_PreRender(object sender, System.EventArgs e)
		{
		}

		private bool ContainsInvalidCharacters(string text, params char[] invalidCharacters)
		{
			return (text.IndexOfAny(invalidCharacters) != -1);
		}
		/// <summary>
		/// Joins the characters with no separator, so the default set gives "/:*?|" for the
		/// invalid-character message.
		/// </summary>
		private string CharsToString(params char[] chars)
		{
			System.Text.StringBuilder builder = new System.Text.StringBuilder();
			foreach (char invalidChar in chars)
			{
				builder.Append(invalidChar);
			}
			return builder.ToString();
		}

		private void SaveTextImageButton_Click(object sender, System.EventArgs e)
		{
			//change / to \, because an easy mistake is to not know the backslash is needed (it is a new naming rule with IMail 8)
			txtFolderName.Text = txtFolderName.Text.Replace("/", "\\");
			// Forward slashes have already been turned into backslashes above, so a '/' in
			// InvalidChars never triggers this error.
			if (ContainsInvalidCharacters(txtFolderName.Text, txtFolderName.InvalidChars))
			{
				ResultFailure = string.Format(PageString("InvalidCharacters"), CharsToString(txtFolderName.InvalidChars));
				return;
			}

			if (!VerifyInput()) return;

			txtFolderName.Text = txtFolderName.Text.Trim();
			if (txtFolderName.Text.Length == 0)
			{
				ResultFailure = PageString(PAGE_ErrorEnterFolderName);
				return;
			}
			string text = EvbeDex.Common.Text.FolderNameTranslater.Translate(txtFolderName.Text);
			// Each prefix is added in order, so "A\B\C" creates "A", then "A\B", then "A\B\C".
			// Blank parts leave currentPath equal to dirCheck and are skipped.
			string[] folderParts = text.Split('\\');
			string dirCheck = "";
			for (int i = 0; i < folderParts.Length; i++)
			{
				string currentPath = dirCheck;
				if (currentPath.Length > 0 && folderParts[i].Trim().Length > 0)
					currentPath = currentPath + "\\";
				currentPath = currentPath + folderParts[i].Trim();
				if (currentPath != dirCheck)
				{
					dirCheck = currentPath;
					try
					{
						RemoteWrapper.AddFolder(Global.CurrentUser, Global.CurrentUser.EmailAddress, dirCheck);
						if (i == folderParts.Length - 1)
							Response.Redirect("frmFolders.aspx");

					}
					catch (Exception exc)
					{
						// Failures on intermediate levels are ignored, and only the last level
						// reports an error. The text " already exists" in the lower-cased
						// exception message picks the already-exists message over the generic one.
						if (i == folderParts.Length - 1)
						{
							if (exc.Message.ToLowerInvariant().IndexOf(" already exists") > -1)
							{
								ResultFailure = PageString(PAGE_ErrorAlreadyExists);
							}
							else
							{
								ResultFailure = String.Format(PageString(PAGE_ErrorFailedToAdd), txtFolderName.Text);
							}
						}
					}

				}
			}

		}
	}
}
