/*
 * Lets the user map each column of an uploaded CSV contact list onto a contact field, then imports
 * the contacts. During OnInit, BuildPage renders one label and one dropdown per CSV field of the
 * first uploaded container that has CSV fields, so these dynamic controls exist on every request.
 * Page_Load checks address book access and loads the user's address book into the session.
 * btnContinue_Click reads the posted dropdown choices and copies each field's value into its
 * contact. It then runs ImportContactFilter.ImportContacts and redirects to the conflict page,
 * leaving the resulting conflicts in SessionData.
 */
namespace QualeLio.Main
{
    using System;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;
    using QualeLio.HelperClasses;
    using QualeLio.HelperClasses.Sharing;
    using System.Web.UI;
    using EvbeDex.ZallaLio.Remoting;
    using QualeLio.HelperClasses.Contacts;
    using EvbeDex.ZallaLio.Remoting.Sharing;
    using EvbeDex.Web;

    public class frmContactMapping : CustomPage
    {
        protected EvbeDex.Web.Controls.ButtonBarIcon btnContinue;
        protected HtmlGenericControl tdMapFieldsContainer;

        bool m_shared = false;
        /// <summary>
        /// Starts at 0 and is set by VerifyAccess in Page_Load. btnContinue_Click refuses to import
        /// while it equals ShareAccess.None.
        /// </summary>
        ShareAccess m_access = 0;

        /// <summary>
        /// Overriden OnInit method
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            // Add the events for the buttons
            this.btnContinue.Click += new EventHandler (this.btnContinue_Click);
            Load += new EventHandler (Page_Load);

			base.OnInit (e);

			// Runs after base.OnInit, so the dropdowns are added early in the lifecycle. They are
			// rebuilt on every request, including the postback from btnContinue.
			BuildPage();
        }

        private void BuildPage()
        {
            // With no uploaded contacts, no table is built and the container cell stays empty.
            if (SessionData.UploadedContacts.Length == 0) return;

            //Search for the first csv list
            ContactData currentContainer = null;
            // Only the first container whose CsvFields is not null decides which rows are shown.
            // Fields of other containers are later looked up by their own guid in the posted form.
            for (int i = 0; i < SessionData.UploadedContacts.Length; i++)
            {
                if (SessionData.UploadedContacts[i].CsvFields != null)
                {
                    currentContainer = SessionData.UploadedContacts[i];
                    break;
                }
            }

            // Covers the case where no container has CSV fields.
            if (currentContainer == null || currentContainer.CsvFields == null) return;

            System.Web.UI.WebControls.Table table = new System.Web.UI.WebControls.Table();
            table.CssClass = "SettingsContent";
            // One row per CSV field, in the order of the list.
            foreach(CsvField field in currentContainer.CsvFields){
                table.Rows.Add(BuildItemRow(field));
            }
            tdMapFieldsContainer.Controls.Add(table);
        }

        /// <summary>
        /// Builds a single header row with the page's "YourFields" and "OurFields" strings, styled
        /// like the mapping rows.
        /// </summary>
        private Table BuildTitleTable(){
            System.Web.UI.WebControls.Table titleTable = new Table();
            titleTable.CssClass = "SettingsContent";

            TableRow titleRow = new TableRow();
            TableCell titleCell = new TableCell();
            titleCell.CssClass = "SettingsLabel";
            titleCell.Text = PageString("YourFields");

            titleRow.Cells.Add(titleCell);

            titleCell = new TableCell();
            titleCell.CssClass = "SettingsSetting";
            titleCell.Text = PageString("OurFields");
            titleRow.Cells.Add(titleCell);

            titleTable.Rows.Add(titleRow);

            return titleTable;
        }

        /// <summary>
        /// The left cell shows the uploaded column name and the right cell the target field
        /// chooser. Cell styles are set here after the builders return.
        /// </summary>
        private TableRow BuildItemRow(CsvField field)
        {
            TableRow row = new TableRow();
            row.CssClass = "";
            TableCell cell = BuildCsvLabelCell(field);
            cell.CssClass = "SettingsLabel";
            row.Cells.Add(cell);

            cell = BuildDropdownCell(field);
            cell.CssClass = "SettingsSetting";
            row.Cells.Add(cell);

            return row;
        }

        private TableCell BuildCsvLabelCell(CsvField field)
        {
            TableCell cell = new TableCell();

            Label lbl = new Label();
            lbl.Text = field.uploadedField;
            // IDs derive from the field guid, the same key btnContinue_Click uses to find the
            // matching posted value.
            lbl.ID = "csv_" + field.guid;
            cell.Controls.Add(lbl);

            return cell;
        }
        
        private TableCell BuildDropdownCell(CsvField field){
            TableCell cell = new TableCell();

            DropDownList ddl = BuildDropdown(field);
            try
            {
                // Setting SelectedValue to a value missing from the list throws
                // ArgumentOutOfRangeException. That is swallowed, and the first item ("0", add to
                // note) stays selected. For example, a mappedField of "nickname" leaves the column
                // mapped to the note.
                ddl.SelectedValue = field.mappedField;
            }
            catch
            {
                // ignored
            }

            cell.Controls.Add(ddl);

            return cell;
        }

        private string ContactString(string id)
        {
            // Reads contact labels under the "UserControls.ContactInfo_" prefix, so "FirstName"
            // reads "UserControls.ContactInfo_FirstName".
            return GlobalString("UserControls.ContactInfo_" + id);
        }

        private DropDownList BuildDropdown(CsvField field){
            DropDownList dl = new DropDownList();
            // This ID forms the end of the posted field name read back in btnContinue_Click.
            dl.ID = "ddl_" + field.guid;
            // Item values are the keys of btnContinue_Click's switch. "0" appends to the note,
            // "-1" drops the field, and the rest name a contact property. A new item needs a
            // matching case there, or choosing it does nothing.
            dl.Items.Add(new ListItem(GlobalString("@AddToNote"), "0"));
            dl.Items.Add(new ListItem(GlobalString("@Ignore"), "-1"));
            dl.Items.Add(new ListItem(GlobalString("@DisplayName"), "displayas"));
            dl.Items.Add(new ListItem(GlobalString("@Email"), "email"));
            dl.Items.Add(new ListItem(ContactString("PersonNameTitle"), "title"));
            dl.Items.Add(new ListItem(ContactString("FirstName"), "firstname"));
            dl.Items.Add(new ListItem(ContactString("MiddleName"), "middlename"));
            dl.Items.Add(new ListItem(ContactString("LastName"), "lastname"));
            dl.Items.Add(new ListItem(ContactString("PersonNameSuffix"), "suffix"));
            dl.Items.Add(new ListItem(ContactString("BirthDate"), "birthdate"));
            dl.Items.Add(new ListItem(ContactString("InstantMessenger"), "im"));
            dl.Items.Add(new ListItem(ContactString("WebPage"), "webpage"));
            dl.Items.Add(new ListItem(ContactString("HomePhone"), "homephone"));
            dl.Items.Add(new ListItem(ContactString("MobilePhone"), "mobilephone"));
            dl.Items.Add(new ListItem(ContactString("CompanyPhone"), "busphone"));
            dl.Items.Add(new ListItem(ContactString("CompanyFax"), "companyfax"));
            dl.Items.Add(new ListItem(ContactString("PersonalFax"), "personalfax"));
            dl.Items.Add(new ListItem(ContactString("BusinessPager"), "pager"));
            dl.Items.Add(new ListItem(ContactString("JobTitle"), "jobtitle"));
            dl.Items.Add(new ListItem(ContactString("CompanyName"), "company"));
            dl.Items.Add(new ListItem(ContactString("BusStreet"), "busstreet"));
            dl.Items.Add(new ListItem(ContactString("BusCity"), "buscity"));
            dl.Items.Add(new ListItem(ContactString("BusState"), "busstate"));
            dl.Items.Add(new ListItem(ContactString("BusZip"), "buszip"));
            dl.Items.Add(new ListItem(ContactString("BusCountry"), "buscountry"));
            dl.Items.Add(new ListItem(ContactString("CompanyUrl"), "busurl"));
            dl.Items.Add(new ListItem(ContactString("CompanyDepartment"), "companydepartment"));
            dl.Items.Add(new ListItem(ContactString("CompanyOffice"), "companyoffice"));
            dl.Items.Add(new ListItem(ContactString("HomeStreet"), "homestreet"));
            dl.Items.Add(new ListItem(ContactString("HomeCity"), "homecity"));
            dl.Items.Add(new ListItem(ContactString("HomeState"), "homestate"));
            dl.Items.Add(new ListItem(ContactString("HomeZip"), "homezip"));
            dl.Items.Add(new ListItem(ContactString("HomeCountry"), "homecountry"));
            dl.Items.Add(new ListItem(ContactString("BusinessIpPhone"), "businessipphone"));
            
            return dl;
        }

        /// <summary>
        /// Loads the page.  Checks if the user has access to this page
        /// </summary>
        private void Page_Load(object sender, System.EventArgs e)
        {
            try
            {
                // On failure the error is shown, the address book is not loaded into the session
                // and m_access stays None, so btnContinue_Click imports nothing.
                WebHelper.Current.VerifyAccess(SharingItem.AddressBook, string.Empty, out m_shared, out m_access);
            }
            catch (Exception ex)
            {
                ResultFailure = ex.Message;
                return;
            }
            // Reached only when VerifyAccess did not throw. On the continue postback this reloads
            // the address book before btnContinue_Click uses it.
            SessionData.AddressBook = WebHelper.Current.GetUserAddressBook();
        }

        /// <summary>
        /// Applies the chosen field mappings, imports the contacts and
        /// redirects to the conflict page.
        /// </summary>
		private void btnContinue_Click(object sender, EventArgs e)
		{
            // Nothing is imported and the page is shown again as is.
            if (m_access == ShareAccess.None)
                return;
            String value;

            //Go through the mapping ni the data object.
            foreach (ContactData container in SessionData.UploadedContacts)
            {
                if (container.CsvFields != null)
                {
                    foreach (CsvField csv in container.CsvFields)
                    {
                        // The posted name is the dropdown's unique name, and "ctl00$MPH$" is the
                        // prefix of the naming containers holding it. This key must change if the
                        // dropdown ends up under different containers.
                        value = Request.Form["ctl00$MPH$ddl_" + csv.guid];
                        // Compared in lower case. The values set in BuildDropdown are already
                        // lower case.
                        switch (value.ToLowerInvariant())
                        {
                            case "-1":
                                break;
                            case "0":
                                // Unmapped data goes to AdditionalInfo as "name: value" lines. For
                                // example, column "Nickname" with "Bob" appends "Nickname:
                                // Bob\r\n". Fields without a value add nothing.
                                if (csv.value.HasValue())
                                {
                                    container.AdditionalInfo += csv.uploadedField + ": " + csv.value + "\r\n";
                                }
                                break;

                            // Each case overwrites its property, so when two columns map to the
                            // same field, the later one in CsvFields wins.
                            case "displayas":
                                container.DisplayAs = csv.value;
                                break;
                            case "email":
                                container.email = csv.value;
                                break;

                            case "title":
                                container.Title = csv.value;
                                break;
                            case "firstname":
                                container.FirstName = csv.value;
                                break;
                            case "middlename":
                                container.MiddleName = csv.value;
                                break;
                            case "lastname":
                                container.LastName = csv.value;
                                break;
                            case "suffix":
                                container.Suffix = csv.value;
                                break;

                            case "birthdate":
                                container.birthDate = csv.value;
                                break;
                            case "im":
                                container.im = csv.value;
                                break;
                            case "webpage":
                                container.webPage = csv.value;
                                break;
                            case "homephone":
                                container.homePhone = csv.value;
                                break;
                            case "mobilephone":
                                container.mobilePhone = csv.value;
                                break;
                            case "busphone":
                                container.busPhone = csv.value;
                                break;
                            case "companyfax":
                                container.CompanyFax = csv.value;
                                break;
                            case "personalfax":
                                container.PersonalFax = csv.value;
                                break;
                            case "pager":
                                container.BusinessPager = csv.value;
                                break;

                            case "jobtitle":
                                container.jobTitle = csv.value;
                                break;
                            case "company":
                                container.company = csv.value;
                                break;
                            case "busstreet":
                                container.busStreet = csv.value;
                                break;
                            case "buscity":
                                container.busCity = csv.value;
                                break;
                            case "busstate":
                                container.busState = csv.value;
                                break;
                            case "buszip":
                                container.busZip = csv.value;
                                break;
                            case "buscountry":
                                container.busCountry = csv.value;
                                break;
                            case "busurl":
                                container.CompanyUrl = csv.value;
                                break;
                            case "companydepartment":
                                container.CompanyDepartment = csv.value;
                                break;
                            case "companyoffice":
                                container.CompanyOffice = csv.value;
                                break;

                            case "homestreet":
                                container.homeStreet = csv.value;
                                break;
                            case "homecity":
                                container.homeCity = csv.value;
                                break;
                            case "homestate":
                                container.homeState = csv.value;
                                break;
                            case "homezip":
                                container.homeZip = csv.value;
                                break;
                            case "homecountry":
                                container.homeCountry = csv.value;
                                break;
                            case "businessipphone":
                                container.BusinessIpPhone = csv.value;
                                break;
                        }
                    }
                }
            }

            // The same array the loop just changed, since the loop set properties on the
            // ContactData objects themselves.
            ContactData[] input = SessionData.UploadedContacts;

            //check for conflicts
            ImportContactConflict[] conflicts;

            // Takes the address book loaded in Page_Load and the mapped contacts. Conflicts come
            // back through the out parameter.
            ImportContactFilter.ImportContacts(SessionData.AddressBook, input, out conflicts);

            // Only the conflicts stay in session for the next page. The uploaded list is cleared
            // once imported.
            SessionData.Conflicts = conflicts;
            SessionData.UploadedContacts = null;

            string url = "frmContactConflict.aspx";
            // Passes this page's return path and the sharing query on to the conflict page.
            url = AppendReturnPath(url, GetReturnPath());
            url = WebHelper.Current.AddSharingQuery(url);
            // Passing true ends this response, so nothing after the redirect runs.
            Response.Redirect(url, true);
		}
	}
}
