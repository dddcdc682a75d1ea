/*
 * Runs the add-folder popup: it normalizes the typed path, rejects bad input, then creates each
 * level of the path in turn. OnInit wires the save click and Load, and Page_Load sets the popup
 * style, the title and the focus. Save reports errors through ResultFailure and finishes by
 * writing a script that reloads the left bar.
 */
using QualeLio.HelperClasses;
using System;
using System.Text;
using System.Web.UI.WebControls;
using EvbeDex.Common.Text;
using EvbeDex.Web;
using EvbeDex.Web.Controls;

namespace QualeLio.UserControls.Popups
{
	public class frmAddFolder : CustomPage
	{
		protected ButtonBarIcon CancelButton;
		protected ButtonBarIcon SaveButton;
        protected Label InjectScript;
        protected GlobalizedLabel Globalizedlabel5;
        protected GlobalizedLabel Globalizedlabel1;
        protected HyperTextBox txtFolderName;

        protected override void OnInit(EventArgs e)
		{
			SaveButton.Click += SaveTextImageButton_Click;

            Load += Page_Load;
			base.OnInit(e);
		}

        private void Page_Load(object sender, EventArgs e)
        {
            PopupStyle = PopupType.DataEntry;
            Title = GlobalString("@Folder");
            
            txtFolderName.Focus();
        }
        /// <summary>
        /// Characters refused in folder names. CharsToString lists them in the InvalidCharacters
        /// message as /:*?|.
        /// </summary>
        private readonly char[] InvalidChars = new [] { '/', ':', '*', '?', '|' };
        private bool ContainsInvalidCharacters(string text, params char[] invalidCharacters)
        {
            return (text.IndexOfAny(invalidCharacters) != -1);
        }

        private string CharsToString(params char[] chars)
        {
            var builder = new StringBuilder();
            foreach(var chr in chars)
            {
                builder.Append(chr);
            }
            return builder.ToString();
        }
		
		private void SaveTextImageButton_Click(object sender, EventArgs e)
		{
            // Slashes become backslashes, then spaces and outer backslashes are trimmed. Example:
            // ' /Projects/Q1/ ' becomes Projects\Q1. Input made only of separators ends up empty
            // and hits the empty-name check below.
            txtFolderName.Text = txtFolderName.Text.Replace("/", "\\").Trim().Trim('\\');

            if (ContainsInvalidCharacters(txtFolderName.Text, InvalidChars))
            {
                ResultFailure = string.Format(PageString("InvalidCharacters"), CharsToString(InvalidChars));
                return;
            }

            if (txtFolderName.Text.Length == 0)
            {
                ResultFailure = PageString("ErrorEnterFolderName");
                return;
            }

            string[] folderNames = FolderNameTranslater.Translate(txtFolderName.Text).Split('\\');
            var fullPath = "";
            // Each level is created from the root down, so Projects\Q1 adds Projects and then
            // Projects\Q1, and each parent is requested before its child.
            for (var i = 0; i < folderNames.Length; i++)
            {
                fullPath = String.Join("\\", folderNames, 0, i + 1);
                try
                {
                    RemoteWrapper.AddFolder(Global.CurrentUser, Global.CurrentUser.EmailAddress, fullPath);
                }
                catch (Exception ex)
                {
                    // Failures on parent levels are ignored, so an existing parent does not stop
                    // the loop. Only the last level's failure is reported, and ' already exists'
                    // is matched case-insensitively.
                    if (i == folderNames.Length - 1)
                    {
                        if (ex.Message.ToLowerInvariant().IndexOf(" already exists", StringComparison.Ordinal) > -1)
                        {
                            ResultFailure = PageString("ErrorAlreadyExists");
                        }
                        else
                        {
                            ResultFailure = string.Format(PageString("ErrorFailedToAdd"), txtFolderName.Text);
                        }      
                    }
                }
            }
            // Set whether or not a failure was recorded above.
            InjectScript.Text = "<script>ReloadLeftBar();</script>";
        }
	}
}
