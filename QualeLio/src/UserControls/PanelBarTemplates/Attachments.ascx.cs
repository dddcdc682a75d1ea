/*
 * Runs an attachment panel that keeps a list of uploaded files between requests, shows it as a
 * table, and lets the user add or remove entries. The list is loaded lazily on first access. It
 * comes from session state when the query string has an AttachGuid, and otherwise from a base64
 * hidden text box. Every change writes it back to the same place. Uploads are saved under
 * App_Data\Temp with a random name. Removal arrives as a custom postback carrying the base64 file
 * name. After each change, a startup script passes the new count to the parent window.
 */
namespace QualeLio.UserControls.PanelBarTemplates
{
	using System;
	using System.Collections.Generic;
	using System.IO;
    using System.Text;
	using System.Web;
	using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;

	using EvbeDex.Web;
    using EvbeDex.Web.Controls;
    using EvbeDex.Common;
    using EvbeDex.Common.Text;

	using QualeLio.HelperClasses;

	using Telerik.WebControls;
	
	public class Attachments : UserControl
	{
		protected GlobalizedLabel Gl0;
		protected HtmlInputFile fiUpload;
		protected ButtonBarIcon UploadButton;
		protected GlobalizedLabel GlobalizedLabel1;
		protected Table tblAttachments;
		protected Literal NoAttachmentsLabel;
		protected RadProgressManager Radprogressmanager1;
		protected RadProgressArea RadprogressArea1;
		protected TextBox txtAttachmentData;

		#region Events/Form Handlers

		private List<AttachmentItem> _attachmentList;
        /// <summary>
        /// Loads the list on first access, so callers always get a list, possibly empty, and never
        /// null.
        /// </summary>
        public List<AttachmentItem> AttachmentList
		{
			get
			{
                if (_attachmentList == null)
                    LoadAttachmentList();
				return _attachmentList;
			}
		}

        private void LoadAttachmentList()
        {
            // New list
            _attachmentList = new List<AttachmentItem>();

            string encodedStr = "";
            bool WebAttachment = true;
            string SessionID = Request.QueryString["AttachGuid"];
            if (!string.IsNullOrEmpty(SessionID))
            {
                // The session copy is stored as plain text, so it is decoded without base64 and
                // its paths are not checked against the temp folder.
                encodedStr = (string)Session["Attachment" + SessionID];
                WebAttachment = false;
            }
            else
	            encodedStr = txtAttachmentData.Text.Trim();

	        // Cancel if there are no attachments in the data.
			if (string.IsNullOrEmpty(encodedStr))
				return;

			// Decode attachments
			_attachmentList = DecodeAttachmentString(encodedStr, WebAttachment);
        }

        /// <summary>
        /// Concatenates each item's ToString output and stores the result in the same place
        /// LoadAttachmentList reads from. Errors while saving are ignored. If the list was never
        /// loaded, nothing is written.
        /// </summary>
        private void SaveAttachmentList()
        {
     		if (_attachmentList == null)
                return;

            try
            {
				StringBuilder sb = new StringBuilder();
				foreach(AttachmentItem att in _attachmentList)
					sb.Append(att.ToString());

                string encodedStr = sb.ToString();
                string SessionID = Request.QueryString["AttachGuid"];

                if (!string.IsNullOrEmpty(SessionID))
                {
                    Session["Attachment" + SessionID] = encodedStr;
                }
                else
                {
                    txtAttachmentData.Text = ConvertHelper.ToBase64(encodedStr);
                }
            }
            catch
            {
            }
        }

		protected void Page_Load(object sender, EventArgs e)
		{
			// The list is only loaded and drawn on the first request. After that, the upload and
			// remove handlers reload and redraw it.
			if( !IsPostBack )
			{
                LoadAttachmentList();
				WriteAttachments();
			}

			// The progress area is set up and the custom event checked on every request, including
			// postbacks.
			RadHelper.Setup(RadprogressArea1, this.Page);
            HandleCustomEvent();
		}

        private void HandleCustomEvent()
        {
            string eventTarget = Request.Params["__EVENTTARGET"];
            string eventArgument = Request.Params["__EVENTARGUMENT"];

            if (eventTarget == null)
                return;

            // The target name is matched without regard to case. Any other target is ignored.
            switch (eventTarget.Trim().ToLowerInvariant())
            {
                case "removeattachlink":
                    OnRemoveAttachLinkClick(eventArgument);
                    break;
            }
        }

        /// <summary>
        /// Decodes the base64 argument, then removes only the first entry found from the end of the
        /// list whose trimmed, lower-cased name matches. If no name matches, the list is saved and
        /// redrawn unchanged.
        /// </summary>
        private void OnRemoveAttachLinkClick(string fileNameEncoded)
        {
            string fileNameDecoded = ConvertHelper.FromBase64(fileNameEncoded);

            // Remove attach link
            string fileNameToCompare = fileNameDecoded.Trim().ToLowerInvariant();
            List<AttachmentItem> attList = this.AttachmentList;
            for (int i = attList.Count - 1; i >= 0; i--)
            {
                if (fileNameToCompare == attList[i].fileName.Trim().ToLowerInvariant())
                {
                    attList.RemoveAt(i);
                    break;
                }
            }

            // Save list and redraw UI
            SaveAttachmentList();
            this.WriteAttachments();
        }

		protected void UploadButton_Click(object sender, EventArgs e)
		{
	        string tempLocalPath = "";
            string fileName = "";
			try 
			{
                // Get the data from the file
				RadUploadContext radContext = RadUploadContext.Current;
				// When the Telerik upload module has captured the request, the file comes from its
				// context. Otherwise it is read from the plain posted file.
				if( radContext != null )
				{
					UploadedFile uploadedFile = radContext.UploadedFiles[fiUpload.UniqueID];
					// A missing or empty upload stops here. The finally block still saves and
					// redraws the list.
					if( uploadedFile == null || uploadedFile.ContentLength == 0 )
						return;

					fileName = Path.GetFileName(uploadedFile.FileName);
					// The random file name keeps the original extension.
					tempLocalPath = WebPath.PhysicalAppPath + @"App_Data\Temp\att_" + Guid.NewGuid().ToString("n") + Path.GetExtension(fileName);

                    // Keep file name unique, so it does not get overwritten later in the compose process
                    foreach( AttachmentItem att in this.AttachmentList )
                    {
                        // A name that matches an existing attachment, ignoring case, also returns
                        // before saving. No file is written and the list is unchanged.
                        if( att.fileName.ToLowerInvariant() == fileName.ToLowerInvariant() )
                            return;
                    }

                    // Save to disk
					uploadedFile.SaveAs(tempLocalPath);
					AttachmentList.Add(new AttachmentItem(tempLocalPath, fileName, uploadedFile.ContentLength, string.Empty, string.Empty));
				} 
					
				else 
				{
					// No file to upload
					if( String.IsNullOrEmpty(fiUpload.PostedFile.FileName) )
				 		return;

					fileName = Path.GetFileName(fiUpload.PostedFile.FileName);
					tempLocalPath = WebPath.PhysicalAppPath + @"App_Data\Temp\att_" + Guid.NewGuid().ToString("n") + Path.GetExtension(fileName);

                    // Keep file name unique, so it does not get overwritten later in the compose process
                    foreach( AttachmentItem att in this.AttachmentList )
                    {
                        if( att.fileName.ToLowerInvariant() == fileName.ToLowerInvariant() )
                            return;
                    }

                    // Save to disk
					fiUpload.PostedFile.SaveAs(tempLocalPath);
					AttachmentList.Add(new AttachmentItem(tempLocalPath, fileName, fiUpload.PostedFile.ContentLength, string.Empty, string.Empty));
				}
			} 
			catch(Exception ex) 
			{
				// If the file was partly or wholly written when the error occurred, the temp copy
				// is removed. Errors while deleting are ignored.
				Utility.LogError(ex, "Failed to upload attachment");

                if (tempLocalPath.Length > 0)
                {
                    try { File.Delete(tempLocalPath); }
                    catch { }
                }
			}
            finally
            {
                // Save to attachment list. Write all attachments
                SaveAttachmentList();
                WriteAttachments();
            }

			Page.ClientScript.RegisterStartupScript(this.GetType(), "ClearAttachments", "if (parent.ClearErrorMessage) parent.ClearErrorMessage();", true);
		}

		/// <summary>
		/// With no entries, the table is hidden and the localized "none" label is shown.
		/// </summary>
		private void WriteAttachments()
		{
			if(AttachmentList.Count == 0)
			{
				NoAttachmentsLabel.Text = ResourceManager.GetGlobalResourceString("@NoAttachments");
				NoAttachmentsLabel.Visible = true;
				tblAttachments.Visible = false;
			}
			else
			{
				NoAttachmentsLabel.Visible = false;
				tblAttachments.Visible = true;
			}
			
			foreach(AttachmentItem attItem in AttachmentList)
				WriteAttachment(attItem);

			// So the page knows how many attachments are on the page
			ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "UpdateAttachments", "if (parent.UpdateAttachments) parent.UpdateAttachments(" + AttachmentList.Count + ");", true);
		}

		private void WriteAttachment(AttachmentItem attItem)
		{
            TableRow row = new TableRow();
            TableCell filename = new TableCell();
            filename.CssClass = "AttachmentsCell";
            string fileDecoded = EvbeDex.Common.Text.Encoder.DecodeHeaderString(attItem.fileName);
            // Names longer than 35 characters are cut to 32 characters plus "...". For example, a
            // 40-character name becomes 35 characters.
            string fileChopped = fileDecoded.Length <= 35 ? fileDecoded : fileDecoded.Substring(0, 32) + "...";
            filename.Text = string.Format("{0}", HttpUtility.HtmlEncode(fileChopped));
            row.Cells.Add(filename);

            TableCell removelink = new TableCell();
            removelink.CssClass = "AttachmentsCell";
            HtmlGenericControl btnDiv = new HtmlGenericControl("div");
            btnDiv.Attributes["class"] = "SmallButton";
            ButtonBarIcon btn = new ButtonBarIcon();
            btn.ResourceIDGlobal = "@Remove";
            // Sends the raw, undecoded file name as base64, which is the form
            // OnRemoveAttachLinkClick decodes and compares.
            btn.ClientSideScriptOnClick = string.Format("__doPostBack('RemoveAttachLink', '{0}');", ConvertHelper.ToBase64(attItem.fileName));
            btnDiv.Controls.Add(btn);
            removelink.Controls.Add(btnDiv);
            // The remove button spans the name row and the size row. The third row is a spacer
            // across both columns.
            removelink.RowSpan = 2;
            row.Cells.Add(removelink);

            TableRow row2 = new TableRow();
            TableCell bytes = new TableCell();
            bytes.CssClass = "AttachmentsCell";
            bytes.Text = string.Format("{0} {1}", attItem.size, ResourceManager.GetGlobalResourceString("@Bytes"));
            row2.Cells.Add(bytes);

            TableRow row3 = new TableRow();
            TableCell spacer = new TableCell();
            spacer.CssClass = "AttachmentsCell";
            spacer.Text = "&nbsp;";
            spacer.ColumnSpan = 2;
            row3.Cells.Add(spacer);
			
			tblAttachments.Rows.Add(row);
			tblAttachments.Rows.Add(row2);
            tblAttachments.Rows.Add(row3);
		}

		#endregion

		#region Static Helpers

        /// <summary>
        /// Expects five newline-separated fields per attachment: name, path, size, content id and
        /// MIME type. When base64 is true, the input is decoded first, and entries whose path lies
        /// outside the temp folder are dropped. A decode or size-parse error returns the entries
        /// read before it.
        /// </summary>
        public static List<AttachmentItem> DecodeAttachmentString(string encodedAttachmentStr, bool base64)
        {
            List<AttachmentItem> retAttachments = new List<AttachmentItem>();
            try
            {
                string strData = encodedAttachmentStr;
                if (base64)
                    strData = ConvertHelper.FromBase64(encodedAttachmentStr);

                string[] vals = strData.Split(new char[] { '\n' });
                // A trailing incomplete group is ignored. For example, 11 fields yield two
                // attachments.
                for (int i = 0; i + 4 < vals.Length; i += 5)
                {
                    string filename = vals[i];
                    string filepath = vals[i + 1];
                    int filesize = int.Parse(vals[i + 2]);
                    string cid = vals[i + 3];
                    string mimetype = vals[i + 4];
                    if (base64 && !IsInTempFolder(filepath))
                        continue;
                    retAttachments.Add(new AttachmentItem(filepath, filename, filesize, cid, mimetype));
                } 
            }
            catch { }
            return retAttachments;
        }

        /// <summary>
        /// Compares full, normalized paths as a prefix, ignoring case, so paths containing "..\"
        /// are resolved before the check. A path that cannot be resolved counts as outside the
        /// folder.
        /// </summary>
        private static bool IsInTempFolder(string path)
        {
            try
            {
                string baseDir = Path.GetFullPath(WebPath.PhysicalAppPath + @"App_Data\Temp\");
                string fullPath = Path.GetFullPath(path);
                return fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);
            }
            catch
            {
                return false;
            }
        }

        #endregion
	}
}
