#region Using directives

using System;
using System.Data;
using System.Web;
using System.Collections;
using System.Web.UI;
using System.ComponentModel;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using EvbeDex.Web.Controls;
using QualeLio.HelperClasses;
using QualeLio.HelperClasses.Sharing;
using QualeLio.HelperClasses.Contacts;

#endregion

namespace QualeLio.Main
{
	/// <summary>
	/// Presents the user with a choice to to replace a conflicting contact or add a new one.
	/// </summary>
	public class frmContactConflict : CustomPage
	{
		#region Page Members and Localizing Text

		#region Page Members

        protected ButtonBarIcon btnNewContact;
		protected ButtonBarIcon btnReplaceContact;
		protected ButtonBarIcon btnSkip;
		protected EvbeDex.Web.Controls.HyperContextMenu HyperContextMenu1;
        protected EvbeDex.HyperControls.HyperGrid HyperGrid1;
        protected GlobalizedLabel lblNewContactTitle;
        protected GlobalizedLabel GlobalizedLabel1;
        protected Table tblNewContact;
        protected UpdatePanel UpdatePanel1;
        protected Table tblReplacement;
        protected LinkButton lnkRefresh;
		#endregion
		#endregion

		#region EventHandlers

        protected override void OnInit(EventArgs e)
		{
			this.Load += new EventHandler(Page_Load);
            this.lnkRefresh.Click += new EventHandler(this.lnkRefresh_Click);
            this.btnSkip.Click += new EventHandler(this.btnSkipThisContact_Click);
            this.btnNewContact.Click += new EventHandler(this.btnAddNewContact_Click);
            this.btnReplaceContact.Click += new EventHandler(this.btnReplaceExistingContact_Click);
			base.OnInit(e);
		}

        private void lnkRefresh_Click(object sender, EventArgs e)
        {
            // Only the first checked row is previewed when several are checked.
            if (HyperGrid1.CheckedRows.Count > 0)
            {
                // CheckedRows holds the guid from the ID column, which is used as the address book
                // key.
                EvbeDex.ZallaLio.Remoting.ContactData selectedContact = SessionData.AddressBook.GetContact(HyperGrid1.CheckedRows[0]);
                BuildContactCardHtml(selectedContact, ref tblReplacement);
            }

        }
		/// <summary>
		/// Load EventHandler
		/// </summary>
		/// <param name="sender">Sender object</param>
		/// <param name="e">Arguments</param>
		private void Page_Load(object sender, EventArgs e)
		{
			// Recalculate conflicts in case another has been fixed since the last page was loaded. This keeps the
			// conflict applied as edition's previously replaced conflicting contacts may no longer be conflicts.
			RecalculateConflicts();
			// CurrentConflict is read only after RecalculateConflicts has replaced the list, so a
			// conflict resolved elsewhere is not shown again.
			if (SessionData.CurrentConflict == null) // None left...
			{
				try
				{
                    // Passing true ends the request by throwing ThreadAbortException. The finally
                    // block still runs, so the import session is reset even though the redirect
                    // never returns normally.
                    Response.Redirect(GetReturnPath(), true);
				}
				finally
				{
					// This runs only when no conflicts remain, and it clears the import state
					// after the user is sent back to the return path.
					SessionData.ResetSession();
				}
			}
			else if (!IsPostBack)
				ShowCurrentConflict();
			else
				BuildContactCardHtml(SessionData.CurrentConflict.NewContact, ref tblNewContact);
		}
		#endregion

		/// <summary>
		/// Recalculate the conflicts for the current remaining conflicts.
		/// </summary>
		private void RecalculateConflicts()
		{
			// This rebuilds the pending list from the incoming contacts alone. Each one is checked
			// again against the address book as it is now, because an earlier add or replace may
			// have removed or created clashes.
			ArrayList thecontacts = new ArrayList();
			foreach (ImportContactConflict contactConflict in SessionData.Conflicts)
				thecontacts.Add(contactConflict.NewContact);

			ImportContactConflict[] conflicts;
			// The import filter returns only the contacts that still clash, through the out array.
			// An empty result makes CurrentConflict null on the page load check.
			ImportContactFilter.ImportContacts(SessionData.AddressBook, (EvbeDex.ZallaLio.Remoting.ContactData[])thecontacts.ToArray(typeof(EvbeDex.ZallaLio.Remoting.ContactData)), out conflicts);

			SessionData.Conflicts = conflicts;				
		}

		/// <summary>
		/// Show the contact card html for the new contact
		/// </summary>
		private void ShowCurrentConflict()
		{
			// This expects CurrentConflict to be non-null. Page_Load calls it only after checking
			// that.
			EvbeDex.ZallaLio.Remoting.ContactData cd = SessionData.CurrentConflict.NewContact;

            // The card table is not persisted in view state, so it is built here on the first
            // load and rebuilt by Page_Load on postbacks. Postbacks that redirect never need it.
            BuildContactCardHtml(cd, ref tblNewContact);

            // Columns are cleared before being added, so calling this again does not duplicate
            // them.
            HyperGrid1.Columns.Clear();
            // The checkbox column is bound to the contact guid. CheckedRows then yields guids,
            // which are passed straight to AddressBook.GetContact.
            HyperGrid1.Columns.Add(new EvbeDex.HyperControls.HGCheckBoxColumn("ID"));
            HyperGrid1.AddColumn(new EvbeDex.HyperControls.HGDataColumn("Name", GlobalString("@Name")));
            HyperGrid1.AddColumn(new EvbeDex.HyperControls.HGDataColumn("Email", GlobalString("@Email")));
            // The preview column carries the 1-based row number, and PreviewPaneCallback names the
            // client function that receives it.
            HyperGrid1.PreviewUrlColumn = (EvbeDex.HyperControls.HGUrlColumn)HyperGrid1.AddColumn(new EvbeDex.HyperControls.HGUrlColumn("Index"));

            DataTable gridData = new DataTable();
            gridData.Columns.Add("Index");
            gridData.Columns.Add("QuickViewImage");
            gridData.Columns.Add("Name");
            gridData.Columns.Add("Email");
            gridData.Columns.Add("ID");

            int gridIndex = 0;
            foreach (EvbeDex.ZallaLio.Remoting.ContactData conflicting in SessionData.CurrentConflict.ConflictingContacts)
            {
                DataRow nr = gridData.NewRow();
                // Pre-increment makes the first row 1, not 0.
                nr["Index"] = ++gridIndex;
                nr["Name"] = conflicting.DisplayAs;
                nr["Email"] = conflicting.email;
                nr["ID"] = conflicting.guid;
                gridData.Rows.Add(nr);
            }
            // The QuickViewImage column is declared, but no row ever fills it.
            HyperGrid1.PreviewPaneCallback = "UpdateContact";
            HyperGrid1.DataSource = gridData;
            HyperGrid1.DataBind();
		}

        TableCell BuildFieldName(string localizationKey)
        {
            return new TableCell() { CssClass = "ConflictLabel", Text = GlobalString(localizationKey) };
        }

        TableCell BuildFieldValue(string val)
        {
            // Contact values come from imported data, so they are HTML-encoded before they go into
            // the cell text. Labels come from localized resources and are not encoded.
            return new TableCell() { CssClass = "ConflictField", Text = HttpUtility.HtmlEncode(val) };
        }

        /// <summary>
        /// Only fields that have a value get a row, so an empty contact produces an empty table.
        /// Rows are appended to whatever the table already holds.
        /// </summary>
        void BuildContactCardHtml(EvbeDex.ZallaLio.Remoting.ContactData cd, ref Table table)
        {
            if (cd.DisplayAs.HasValue()) { table.Rows.Add(CreateRow("@DisplayName", cd.DisplayAs)); }
            if (cd.fullName.HasValue()) { table.Rows.Add(CreateRow("@FullName", cd.fullName)); }
            if (cd.email.HasValue()) { table.Rows.Add(CreateRow("@Email", cd.email)); }
            if (cd.FirstName.HasValue()) { table.Rows.Add(CreateRow("UserControls.ContactInfo_FirstName", cd.FirstName)); }
            if (cd.MiddleName.HasValue()) { table.Rows.Add(CreateRow("UserControls.ContactInfo_MiddleName", cd.MiddleName)); }
            if (cd.LastName.HasValue()) { table.Rows.Add(CreateRow("UserControls.ContactInfo_LastName", cd.LastName)); }
            if (cd.company.HasValue()) { table.Rows.Add(CreateRow("UserControls.ContactInfo_Company", cd.company)); }
            if (cd.CompanyOffice.HasValue()) { table.Rows.Add(CreateRow("UserControls.ContactInfo_CompanyOffice", cd.CompanyOffice)); }
            if (cd.CompanyDepartment.HasValue()) { table.Rows.Add(CreateRow("UserControls.ContactInfo_CompanyDepartment", cd.CompanyDepartment)); }
            if (cd.jobTitle.HasValue()) { table.Rows.Add(CreateRow("UserControls.ContactInfo_JobTitle", cd.jobTitle)); }
            if (cd.busPhone.HasValue()) { table.Rows.Add(CreateRow("UserControls.ContactInfo_busPhone", cd.busPhone)); }
            if (cd.mobilePhone.HasValue()) { table.Rows.Add(CreateRow("UserControls.ContactInfo_MobilePhone", cd.mobilePhone)); }
            if (cd.BusinessPager.HasValue()) { table.Rows.Add(CreateRow("UserControls.ContactInfo_BusinessPager", cd.BusinessPager)); }
            if (cd.homePhone.HasValue()) { table.Rows.Add(CreateRow("UserControls.ContactInfo_homePhone", cd.homePhone)); }
            if (cd.CompanyFax.HasValue()) { table.Rows.Add(CreateRow("UserControls.ContactInfo_CompanyFax", cd.CompanyFax)); }
            if (cd.PersonalFax.HasValue()) { table.Rows.Add(CreateRow("UserControls.ContactInfo_PersonalFax", cd.PersonalFax)); }
            if (cd.busStreet.HasValue()) { table.Rows.Add(CreateRow("UserControls.ContactInfo_busStreet", cd.busStreet)); }
            if (cd.busCity.HasValue()) { table.Rows.Add(CreateRow("UserControls.ContactInfo_busCity", cd.busCity)); }
            if (cd.busState.HasValue()) { table.Rows.Add(CreateRow("UserControls.ContactInfo_busState", cd.busState)); }
            if (cd.busZip.HasValue()) { table.Rows.Add(CreateRow("UserControls.ContactInfo_busZip", cd.busZip)); }
            if (cd.busCountry.HasValue()) { table.Rows.Add(CreateRow("UserControls.ContactInfo_busCountry", cd.busCountry)); }
            if (cd.homeStreet.HasValue()) { table.Rows.Add(CreateRow("UserControls.ContactInfo_HomeStreet", cd.homeStreet)); }
            if (cd.homeCity.HasValue()) { table.Rows.Add(CreateRow("UserControls.ContactInfo_HomeCity", cd.homeCity)); }
            if (cd.homeState.HasValue()) { table.Rows.Add(CreateRow("UserControls.ContactInfo_HomeState", cd.homeState)); }
            if (cd.homeZip.HasValue()) { table.Rows.Add(CreateRow("UserControls.ContactInfo_HomeZip", cd.homeZip)); }
            if (cd.homeCountry.HasValue()) { table.Rows.Add(CreateRow("UserControls.ContactInfo_HomeCountry", cd.homeCountry)); }
            if (cd.im.HasValue()) { table.Rows.Add(CreateRow("UserControls.ContactInfo_im", cd.im)); }
            if (cd.webPage.HasValue()) { table.Rows.Add(CreateRow("UserControls.ContactInfo_webPage", cd.webPage)); }
            if (cd.CompanyUrl.HasValue()) { table.Rows.Add(CreateRow("UserControls.ContactInfo_CompanyUrl", cd.CompanyUrl)); }
            if (cd.birthDate.HasValue()) { table.Rows.Add(CreateRow("UserControls.ContactInfo_birthdate", cd.birthDate)); }
        }

        private TableRow CreateRow(string field, string value)
        {
            return new TableRow() { Cells = { BuildFieldName(field), BuildFieldValue(value) } };
        }

        private string GetDesc(string key)
        {
            return GlobalString("UserControls.ContactInfo_" + key);
        }

		/// <summary>
		/// Add the edition's new contact to the database and discard the conflict.
		/// </summary>
		/// <param name="sender">Object calling event</param>
		/// <param name="e">Event arguments</param>
		private void btnAddNewContact_Click(object sender, EventArgs e)
		{
			// First, add the new contact - since we are storing new contacts in session state, it is lost once
			// the session state times out <i>without</i> ever being added to the server (i.e. a completely lost contact)
			SessionData.AddressBook.AddContact(SessionData.CurrentConflict.NewContact);

			// Also, add it to the current group if it is selected
			if (SessionData.CurrentGroup != null)
			{
				// The new contact joins the group chosen when the import started. The group is
				// then re-added so the address book stores the updated membership.
				SessionData.CurrentGroup.AddContact(SessionData.CurrentConflict.NewContact);
				SessionData.AddressBook.AddGroup(SessionData.CurrentGroup);
			}

			// Save no matter what on first contact - just in case
			SessionData.AddressBook.Save();
			
			// Dismissing before the redirect is what moves the page on to the next conflict.
			// Without it, the same contact would be offered again.
			SessionData.DismissCurrentConflict();

			// Redirecting back to this page makes the next load recalculate the conflicts and show
			// the next one, or leave when none remain.
			Response.Redirect(GetPostbackUrl(), true);
		}

		/// <summary>
		/// Replace the existing contact with the edition's new conflicting contact, keeping all edition's added groups
		/// and contacts as much as possible.
		/// </summary>
		/// <param name="sender">Object calling event</param>
		/// <param name="e">Event arguments</param>
        private void btnReplaceExistingContact_Click(object sender, EventArgs e)
		{
            // Replace needs exactly one target. With zero or several checked rows nothing happens
            // and the page simply posts back.
            if (HyperGrid1.CheckedRows.Count == 1)
            {
                EvbeDex.ZallaLio.Remoting.ContactData selectedContact = SessionData.AddressBook.GetContact(HyperGrid1.CheckedRows[0]);

				// The new contact is added before the old one is deleted, so the old contact's
				// group memberships can still be looked up and copied across.
				SessionData.AddressBook.AddContact(SessionData.CurrentConflict.NewContact);

				// Each group that held the replaced contact gets the new one, and is re-saved.
				foreach (EvbeDex.ZallaLio.Remoting.ContactGroupData group in SessionData.AddressBook.GetGroups(selectedContact))
				{
					group.AddContact(SessionData.CurrentConflict.NewContact);
					SessionData.AddressBook.AddGroup(group);
				}
				
				// If adding to a group, make sure to add to it as well if necessary
				if (SessionData.CurrentGroup != null)
				{
					SessionData.CurrentGroup.AddContact(SessionData.CurrentConflict.NewContact);
					SessionData.AddressBook.AddGroup(SessionData.CurrentGroup);
				}
					
				// Delete the old contact since it is not needed anymore
				SessionData.AddressBook.DeleteContact(selectedContact);

				// Again, just in case...
				SessionData.AddressBook.Save();
				
				// Dismissing here is what keeps the replaced conflict from being offered again
				// after the redirect.
				SessionData.DismissCurrentConflict();

				Response.Redirect(GetPostbackUrl(), true);
			}
		}

		/// <summary>
		/// Remove this conflict and set it back to it's original contact, ignoring the edition's new contact object.
		/// This leaves the address book exactly as it was.
		/// </summary>
		/// <param name="sender">Object calling event</param>
		/// <param name="e">Event arguments</param>
		private void btnSkipThisContact_Click(object sender, EventArgs e)
		{
			// Nothing is written to the address book. The conflict is only dropped from the
			// session list.
			SessionData.DismissCurrentConflict();
			Response.Redirect(GetPostbackUrl(), true);
		}

        private string GetPostbackUrl()
        {
            string returnUrl = "frmContactConflict.aspx";
            // The sharing query is kept so the redirect stays on the same shared address book.
            returnUrl = WebHelper.Current.AddSharingQuery(returnUrl);
            // The original return path is carried forward so the final redirect, once no conflicts
            // remain, still goes back to where the import began.
            returnUrl = AppendReturnPath(returnUrl, GetReturnPath());

            return returnUrl;
        }
	}
}
