using System;
using System.Collections;
using System.Web.UI.WebControls;
using EvbeDex.Common;
using EvbeDex.ZallaLio.Remoting;
using QualeLio.HelperClasses;
using QualeLio.HelperClasses.Contacts;
using QualeLio.HelperClasses.Sharing;
using Telerik.WebControls;

namespace QualeLio.UserControls
{
	/// <summary>
	/// The form of one contact: names, addresses, phones, categories and groups
	/// </summary>
	public class ContactInfo : System.Web.UI.UserControl
	{
		protected TextBox txtDisplayAs, txtTitle, txtFirstName, txtMiddleName, txtLastName, txtSuffix, txtEmail, txtIM, txtWebPage,
			txtBirthDate, txtHomePhone, txtMobilePhone, txtHomeFax, txtHomeStreet, txtHomeCity, txtHomeState, txtHomeZip,
			txtHomeCountry, txtCompany, txtJobTitle, txtDepartment, txtOffice, txtBusPhone, txtBusFax, txtPager, txtBusStreet,
			txtBusCity, txtBusState, txtBusZip, txtBusCountry, txtNotes;
		protected Label lblPrimaryEmail;
		protected CheckBoxList CategoryList, GroupList;
		protected System.Web.UI.HtmlControls.HtmlTableRow CategoriesRow, GroupsRow;

		public RadTabStrip TabStrip;
		public bool ShowEmailAddressAsSecondary;
		public bool ValidateEmailAddress;
		public bool ShowVCardLink = true;	// the page's own download button saves the vCard
		public string RedirUrl = "";

		private TextBox[] Boxes
		{
			get
			{
				return new TextBox[] { txtDisplayAs, txtTitle, txtFirstName, txtMiddleName, txtLastName, txtSuffix, txtEmail, txtIM, txtWebPage,
					txtBirthDate, txtHomePhone, txtMobilePhone, txtHomeFax, txtHomeStreet, txtHomeCity, txtHomeState, txtHomeZip,
					txtHomeCountry, txtCompany, txtJobTitle, txtDepartment, txtOffice, txtBusPhone, txtBusFax, txtPager, txtBusStreet,
					txtBusCity, txtBusState, txtBusZip, txtBusCountry, txtNotes };
			}
		}

		protected void Page_PreRender(object sender, EventArgs e)
		{
			lblPrimaryEmail.Visible = ShowEmailAddressAsSecondary;
		}

		public bool ReadOnly
		{
			get { return !txtEmail.Enabled; }
			set { foreach (TextBox t in Boxes) t.Enabled = !value; CategoryList.Enabled = GroupList.Enabled = !value; }
		}

		public string PrimaryEmailAddress
		{
			get { return lblPrimaryEmail.Text; }
			set { lblPrimaryEmail.Text = value; }
		}

		public string Email { set { txtEmail.Text = value; } }
		public string DisplayAs { set { txtDisplayAs.Text = value; } }

		public void HideCategories()
		{
			CategoriesRow.Visible = false;
		}

		/// <summary>Lists the categories, checking those the contact is in</summary>
		public void SetCategories(string[] contactCategories, string[] categories)
		{
			CategoryList.Items.Clear();
			foreach (string c in categories)
				CategoryList.Items.Add(new ListItem(c, c) { Selected = Array.IndexOf(contactCategories, c) >= 0 });
		}

		/// <summary>Shows the groups of the user's address book, checking those the contact is in</summary>
		public bool ShowGroups
		{
			get { return GroupsRow.Visible; }
			set
			{
				GroupsRow.Visible = value;
				if (!value || GroupList.Items.Count > 0)
					return;
				AddressBook ab = WebHelper.Current.GetUserAddressBook();
				string id = ViewState["guid"] as string;
				foreach (ContactGroupData g in ab.GetGroups())
					GroupList.Items.Add(new ListItem(g.Name, g.ID) { Selected = id != null && Array.IndexOf(g.ContactIDs, id) >= 0 });
			}
		}

		/// <summary>The groups checked, as ContactGroupData</summary>
		public ArrayList SelectedGroups
		{
			get
			{
				ArrayList list = new ArrayList();
				if (!GroupsRow.Visible)
					return list;
				AddressBook ab = WebHelper.Current.GetUserAddressBook();
				foreach (ListItem i in GroupList.Items)
					if (i.Selected && ab.GetGroup(i.Value) != null)
						list.Add(ab.GetGroup(i.Value));
				return list;
			}
		}

		/// <summary>
		/// The contact in the form. Reading it throws a UserInputException when it has no name (display,
		/// first or last), or when ValidateEmailAddress is on and the address is not one.
		/// </summary>
		public ContactData ContactData
		{
			get
			{
				string email = txtEmail.Text.Trim();
				if (ValidateEmailAddress && email.Length > 0 && !EvbeDex.Common.Parser.VerifyEmail(email))
					throw new UserInputException(ResourceManager.GetGlobalResourceString("@InvalidEmailAddress"));
				if ((txtDisplayAs.Text + txtFirstName.Text + txtLastName.Text).Trim().Length == 0)
					throw new UserInputException(ResourceManager.GetGlobalResourceString("@NeedName"));
				ContactData c = new ContactData();
				if (ViewState["guid"] != null)
					c.guid = (string)ViewState["guid"];
				c.DisplayAs = txtDisplayAs.Text; c.Title = txtTitle.Text; c.FirstName = txtFirstName.Text;
				c.MiddleName = txtMiddleName.Text; c.LastName = txtLastName.Text; c.Suffix = txtSuffix.Text;
				c.fullName = (c.FirstName + " " + c.LastName).Trim();
				c.email = email; c.im = txtIM.Text; c.webPage = txtWebPage.Text; c.birthDate = txtBirthDate.Text;
				c.homePhone = txtHomePhone.Text; c.mobilePhone = txtMobilePhone.Text; c.PersonalFax = txtHomeFax.Text;
				c.homeStreet = txtHomeStreet.Text; c.homeCity = txtHomeCity.Text; c.homeState = txtHomeState.Text;
				c.homeZip = txtHomeZip.Text; c.homeCountry = txtHomeCountry.Text; c.company = txtCompany.Text;
				c.jobTitle = txtJobTitle.Text; c.CompanyDepartment = txtDepartment.Text; c.CompanyOffice = txtOffice.Text;
				c.busPhone = txtBusPhone.Text; c.CompanyFax = txtBusFax.Text; c.BusinessPager = txtPager.Text;
				c.busStreet = txtBusStreet.Text; c.busCity = txtBusCity.Text; c.busState = txtBusState.Text;
				c.busZip = txtBusZip.Text; c.busCountry = txtBusCountry.Text; c.AdditionalInfo = txtNotes.Text;
				ArrayList cats = new ArrayList();
				foreach (ListItem i in CategoryList.Items)
					if (i.Selected)
						cats.Add(i.Value);
				c.categories = (string[])cats.ToArray(typeof(string));
				return c;
			}
			set
			{
				if (value == null)
					return;
				ViewState["guid"] = value.guid;
				txtDisplayAs.Text = value.DisplayAs; txtTitle.Text = value.Title; txtFirstName.Text = value.FirstName;
				txtMiddleName.Text = value.MiddleName; txtLastName.Text = value.LastName; txtSuffix.Text = value.Suffix;
				txtEmail.Text = value.email; txtIM.Text = value.im; txtWebPage.Text = value.webPage; txtBirthDate.Text = value.birthDate;
				txtHomePhone.Text = value.homePhone; txtMobilePhone.Text = value.mobilePhone; txtHomeFax.Text = value.PersonalFax;
				txtHomeStreet.Text = value.homeStreet; txtHomeCity.Text = value.homeCity; txtHomeState.Text = value.homeState;
				txtHomeZip.Text = value.homeZip; txtHomeCountry.Text = value.homeCountry; txtCompany.Text = value.company;
				txtJobTitle.Text = value.jobTitle; txtDepartment.Text = value.CompanyDepartment; txtOffice.Text = value.CompanyOffice;
				txtBusPhone.Text = value.busPhone; txtBusFax.Text = value.CompanyFax; txtPager.Text = value.BusinessPager;
				txtBusStreet.Text = value.busStreet; txtBusCity.Text = value.busCity; txtBusState.Text = value.busState;
				txtBusZip.Text = value.busZip; txtBusCountry.Text = value.busCountry; txtNotes.Text = value.AdditionalInfo;
			}
		}
	}
}
