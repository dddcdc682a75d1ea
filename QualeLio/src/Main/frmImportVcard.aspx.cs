/*
 * Handles an uploaded contacts file in vCard, zip or CSV form. It first checks sharing access and
 * reloads the user's address book into session. It then decodes the upload with the user's mail
 * text encoding, turns it into ContactData and stores the result in SessionData. If any CSV
 * content is present, the user goes to the column mapping page; vCard-only uploads are imported at
 * once and the resulting conflicts go to the conflict page. Every failure sets ResultFailure and
 * keeps the user on this page.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Web;
using Telerik.WebControls;

using EvbeDex.Common;
using EvbeDex.Standards.Contacts;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.ZallaLio.Remoting.Sharing;
using EvbeDex.Web;

using QualeLio.HelperClasses;
using QualeLio.HelperClasses.Sharing;
using QualeLio.UserControls;
using QualeLio.HelperClasses.Contacts;

namespace QualeLio.Main
{
	public class frmUploadContacts : CustomPage
	{
		#region Controls

		protected EvbeDex.Web.Controls.ButtonBarIcon btnOK;
		protected EvbeDex.Web.Controls.ButtonBarIcon btnCancel;
		protected QualeLio.UserControls.FileUploader Uploader;

		#endregion

		#region Fields

		/// <summary>
		/// Both fields are filled only as out targets of VerifyAccess in btnOK_Click and are not
		/// read again in this class.
		/// </summary>
		bool m_shared;
		ShareAccess m_access;

		#endregion

		#region Methods

		protected override void OnInit(EventArgs e)
		{
			this.Load += new EventHandler(this.Page_Load);
			btnOK.Click += new EventHandler(this.btnOK_Click);
			btnCancel.Click += new EventHandler(this.btnCancel_Click);
			
			base.OnInit(e);
		}

		private void Page_Load(object sender, EventArgs e)
		{
			Title = GlobalString("@ImportVcards");
			// 5242880 bytes is 5 MB (5 × 1024 × 1024), which the next line labels in MB.
			Uploader.MaxFileSizeInBytes = 5242880;
			Uploader.MaxFileSizeLabelUnit = EvbeDex.Common.BytesLabelTag.MB;
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			try
			{
				// Access to the address book is checked before anything is parsed; any exception
				// becomes the page's failure message, and nothing is imported.
				WebHelper.Current.VerifyAccess(SharingItem.AddressBook, string.Empty, out m_shared, out m_access);
			}
			catch (Exception ex)
			{
				ResultFailure = ex.Message;
				return;
			}
			
			// The session address book is refreshed here so that the direct import further down
			// compares against current data.
			SessionData.AddressBook = WebHelper.Current.GetUserAddressBook();
			
			if (Uploader.FilePosted == false || Uploader.FileSize == 0)
			{
				ResultFailure = PageString("GenericUploadError");
				return;
			}
			
			ContactData[] uploadedContacts = null;
			// Only the extension picks the parser, and its case is folded so that .VCF and .vcf
			// match.
			string fileExtension = Path.GetExtension(Uploader.Filename).ToLowerInvariant();
			bool mapColumns = false;
			if (fileExtension == ".vcf")
			{
				#region VCF
				
				try
				{
					// The whole upload is decoded with the text encoding from the user's mail
					// settings and parsed as one vCard, so this array always has exactly one
					// element.
					ContactData[] vCardImports = new ContactData[] { ContactData.FromVCard(VCard.Parse(System.Text.Encoding.GetEncoding(UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress).textEncoding).GetString(Uploader.Content))) };
					ArrayList al = new ArrayList();
					foreach(ContactData cd in vCardImports)
						if (cd != ContactData.Empty)
							al.Add(cd);
					// An empty contact is thrown into the catch so it is reported as
					// VcfImportError rather than reaching the generic no-contacts message.
					if (al.Count > 0)
						uploadedContacts = al.ToArray(typeof(ContactData)) as ContactData[];
					else
						throw new Exception();
				}
				catch
				{
					ResultFailure = PageString("VcfImportError");
					return;
				}
				
				#endregion
			}
			else if (fileExtension == ".zip")
			{
				#region Zip
				
				try
				{
					Unzipper uz = new Unzipper();
					uz.Unzip(Uploader.Stream, true);
					Uploader.CloseStream();
					
					ArrayList vcfData = new ArrayList();
					ArrayList strCsvData = new ArrayList();
					// Entries other than .vcf and .csv are skipped, and a .vcf entry that fails to
					// parse is dropped silently, so one bad card does not fail the whole archive.
					foreach (UnzippedFile uf in uz.Files)
					{
						if (Path.GetExtension(uf.Name).ToLowerInvariant() == ".vcf")
						{
							try
							{
								ContactData cd = ContactData.FromVCard(
									VCard.Parse(System.Text.Encoding.GetEncoding(UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress).textEncoding).GetString(uf.Content)));
									if (cd != ContactData.Empty)
										vcfData.Add(cd);
							}
							catch
							{}
						}
						else if (Path.GetExtension(uf.Name).ToLowerInvariant() == ".csv")
						{
							strCsvData.Add(System.Text.Encoding.GetEncoding(UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress).textEncoding).GetString(uf.Content));
							// A single CSV entry is enough to send the whole batch, vCard contacts
							// included, through the column mapping page.
							mapColumns = true;
						}
					}
					
					if (vcfData.Count == 0 && strCsvData.Count == 0)
						throw new Exception();
					
					// vCard contacts come first, followed by each CSV entry's rows in archive
					// order.
					ArrayList csvArrayList = new ArrayList(vcfData);
					foreach (string str in strCsvData.ToArray(typeof(string)) as string[])
						csvArrayList.AddRange(ContactData.FromCSV(str, true));
					
					uploadedContacts = csvArrayList.ToArray(typeof(ContactData)) as ContactData[];
				}
				catch
				{
					ResultFailure = PageString("VcfZipImportError");
					return;
				}
				
				#endregion
			}
			else if (fileExtension == ".csv")
			{
				mapColumns = true;
				uploadedContacts = ContactData.FromCSV(System.Text.Encoding.GetEncoding(UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress).textEncoding).GetString(Uploader.Content), true);
			}
			else
			{
				ResultFailure = PageString("UnsupportedFileError");
				return;
			}
			
			if (uploadedContacts == null || uploadedContacts.Length == 0)
			{
				// The client file path is HTML-encoded because it is placed in markup after the
				// line break.
				ResultFailure = PageString("NoValidContactsFoundError") + "<br/>" + HttpUtility.HtmlEncode(Uploader.ClientFilePath);
				return;
			}
			
			SessionData.UploadedContacts = uploadedContacts;
			string redirect;
			// With mapColumns the contacts wait in session for the mapping page. Otherwise they
			// are imported now, the conflicts are kept in session for the conflict page, and
			// UploadedContacts is cleared.
			if (mapColumns == true)
			{
				redirect = "frmContactMapping.aspx";
			}
			else
			{
				ImportContactConflict[] conflicts;
				ImportContactFilter.ImportContacts(SessionData.AddressBook, SessionData.UploadedContacts, out conflicts);
				SessionData.Conflicts = conflicts;
				SessionData.UploadedContacts = null;
				redirect = "frmContactConflict.aspx";
			}
			redirect = WebHelper.Current.AddSharingQuery(redirect);
			redirect = AppendReturnPath(redirect, GetReturnPath());
			// Passing true ends the response, so nothing after the redirect runs.
			Response.Redirect(redirect, true);
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			Response.Redirect(GetReturnPath(), true);
		}
		
		#endregion
		
	}
}
