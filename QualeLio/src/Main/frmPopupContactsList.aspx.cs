/*
 * Popup that lets the user pick recipients from one of several contact lists and writes the
 * checked addresses back into the field of the window that opened it. SetContactLists fills the
 * dropdown with values whose first character names the list kind (0 personal, 1 category, 2
 * global, 3 shared), followed for categories and shared lists by a space and a Base64 key. On a
 * selection change the key is decoded into the Session-backed Category or FriendlyShareName.
 * ContactList then picks the address book from the first character, and PopulateGrid binds its
 * contacts. Sort order and selection keys live in Session, so they outlast the popup; the lazy
 * fields cache remote results only for one request.
 */
using System;
using System.Collections;
using System.Data;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using EvbeDex.Web.Controls;
using EvbeDex.HyperControls;
using EvbeDex.ZallaLio.Remoting;
using QualeLio.HelperClasses;
using EvbeDex.ZallaLio.Remoting.Sharing;

namespace QualeLio.Main
{
    public class frmPopupContactsList : QualeLio.HelperClasses.CustomPage
    {
        protected System.Web.UI.UpdatePanel UpdatePanel1;
        protected ButtonBarIcon CancelTextImageButton;
        protected ButtonBarIcon OKImageButton;
        protected System.Web.UI.WebControls.DropDownList cmboContactLists;
        protected System.Web.UI.UpdatePanel UP1;
        protected EvbeDex.Web.Controls.HyperContextMenu HyperContextMenu1;
        protected EvbeDex.HyperControls.HyperGrid HyperGrid1;

        protected override void OnInit(EventArgs e)
        {
            // Handlers are wired in OnInit so they are in place before postback events are raised.
            this.cmboContactLists.SelectedIndexChanged += new EventHandler(cmboContactLists_SelectedIndexChanged);
            this.OKImageButton.Click += new EventHandler(OKImageButton_Click);
            this.CancelTextImageButton.Click += new EventHandler(CancelTextImageButton_Click);
            this.HyperGrid1.SortChanged += new EvbeDex.HyperControls.HyperGrid.SortChangedEventHandler(HyperGrid1_SortChanged);
            this.Load += new EventHandler(Page_Load);
            base.OnInit(e);
        }

        /// <summary>
        /// Filled on first use per request. ArrayList.Sort orders connectors through their own
        /// IComparable implementation.
        /// </summary>
        private ShareConnectorData[] sharedContactLists = null;
        private ShareConnectorData[] SharedContactLists
        {
            get
            {
                if (sharedContactLists == null)
                {
                    System.Collections.ArrayList temp = new System.Collections.ArrayList();
                    ShareConnectorData[] connectors = RemoteWrapper.GetUsersShareConnectors(Global.CurrentUser);
                    foreach (ShareConnectorData connector in connectors)
                    {
                        if (connector.ShareType == SharingItem.AddressBook)
                        {
                            temp.Add(connector);
                        }
                    }

                    temp.Sort();
                    sharedContactLists = (ShareConnectorData[])temp.ToArray(typeof(ShareConnectorData));
                }

                return sharedContactLists;
            }
        }

        private DomainSettingsData domainSettingsData = null;
        private DomainSettingsData DomainSettingsData
        {
            get
            {
                if (domainSettingsData == null)
                {
                    // Fetched once per request and reused by SetContactLists for both of its
                    // checks.
                    domainSettingsData = domainSettingsData = RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain);
                }

                return domainSettingsData;
            }
        }

        #region Page_Load handlers
        private void Page_Load(object sender, EventArgs e)
        {
            this.Title = GlobalString("@Recipients");
            PopupStyle = PopupType.None;
            
            if (!this.IsPostBack)
            {
                // Sets the grid's initial sort indicator; the data order itself comes from
                // SearchString in GetInfo.
                HyperGrid1.SortString = "fullName asc";
                SetContactLists();
                PopulateGrid();
            }
        }

        /// <summary>
        /// Columns are cleared and re-added on every call, because this runs on first load, sort
        /// change, list change and grid regeneration.
        /// </summary>
        private void PopulateGrid()
        {
            ShowGridFooter = true;
            
            HyperGrid1.Columns.Clear();

            HyperGrid1.SortDownImg = this.SkinImages + "Misc/down.gif";
            HyperGrid1.SortUpImg = this.SkinImages + "Misc/up.gif";

            // The checkbox column is bound to email, so CheckedRows yields the addresses
            // OKImageButton_Click joins.
            HyperGrid1.AddColumn(new EvbeDex.HyperControls.HGCheckBoxColumn("email"));
            HyperGrid1.AddColumn(new EvbeDex.HyperControls.HGDataColumn("fullName", GlobalString("@DisplayName"))).EnableSorting("fullName asc", "fullName desc");

            HyperGrid1.AddColumn(new EvbeDex.HyperControls.HGDataColumn("email", GlobalString("@EmailAddress"))).EnableSorting("email asc", "email desc");

            // Indices 1 and 2 are the name and email columns, after the checkbox column at 0.
            HyperGrid1.Columns[1].DashOnEmpty = true;
            HyperGrid1.Columns[2].DashOnEmpty = true;


            HyperGrid1.DataSource = GetInfo();
            HyperGrid1.DataBind();
        }

        private string SearchString
        {
            get
            {
                // Defaults to name ascending when the session has no value yet.
                if (Session["ContactsSearchString"] == null)
                    Session["ContactsSearchString"] = "fullName asc";

                return Session["ContactsSearchString"].ToString();
            }
            set
            {
                Session["ContactsSearchString"] = value;
            }
        }

        /// <summary>
        /// Copies only the display name and email of each contact in the selected list, then
        /// applies the session sort to the table's DefaultView.
        /// </summary>
        private DataTable GetInfo()
        {
            ContactData[] contacts = ContactList.GetContacts();

            DataTable info = new DataTable("data");

            info.Columns.Add("fullName");
            info.Columns.Add("email");

            foreach (ContactData contact in contacts)
            {
                DataRow dr = info.NewRow();

                dr["fullName"] = contact.DisplayAs;
                dr["email"] = contact.email;

                info.Rows.Add(dr);
            }

            info.DefaultView.Sort = SearchString;
            return info;
        }
        #endregion

        #region Events
        private void HyperGrid1_SortChanged(object sender, HyperGrid.SortChangedEventArgs args)
        {
            // The new sort is saved to Session first so the rebuilt grid picks it up in GetInfo.
            SearchString = args.SortString;
            PopulateGrid();
        }

        /// <summary>
        /// Holds the decoded category key, already trimmed and lowercased by SetContactLists; it
        /// defaults to the empty string.
        /// </summary>
        private string Category
        {
            get
            {
                if (Session["category"] == null)
                    Session["category"] = "";

                return Session["category"].ToString();
            }
            set
            {
                Session["category"] = value;
            }
        }

        private string FriendlyShareName
        {
            get
            {
                if (Session["friendlyShareName"] == null)
                    Session["friendlyShareName"] = "";

                return Session["friendlyShareName"].ToString();
            }
            set
            {
                Session["friendlyShareName"] = value;
            }
        }

        private QualeLio.HelperClasses.Contacts.AddressBook contactList = null;
        /// <summary>
        /// The first character of the selected value chooses the source, so "0" gives the whole
        /// personal book and "1 " plus a Base64 category gives that category. The result is cached
        /// for the request; it is first read in PopulateGrid, after
        /// cmboContactLists_SelectedIndexChanged has stored the new key, so it reflects the current
        /// selection. Unknown first characters fall back to the personal book.
        /// </summary>
        private QualeLio.HelperClasses.Contacts.AddressBook ContactList
        {
            get
            {
                if (contactList == null)
                {
                    char purhapsJesdJesus = cmboContactLists.SelectedValue[0];
                    if (purhapsJesdJesus.ToString() == null)
                    {
                        purhapsJesdJesus = '0';
                    }

                    switch (purhapsJesdJesus.ToString().Trim().ToLowerInvariant())
                    {
                        case "0":       // Personal contact list (all categories)
                            contactList = Global.GetUserAddressBook();
                            break;

                        case "1":       // Personal contact list (category)
                            contactList = GetUserContactsMatchingCategory(Category);
                            break;
                        
                        case "2":       // Global contact List
                            contactList = GetGlobalContactList();
                            break;

                        case "3":       // Shared contact List
                            contactList = GetSharedContactList(FriendlyShareName);
                            break;

                        default:
                            contactList = Global.GetUserAddressBook();
                            break;
                    }
                }

                return contactList;
            }
        }

        /// <summary>
        /// Copies matching contacts from the personal book into a new book; contacts with no
        /// categories are skipped. Matching trims and lowercases both sides, so the key "work"
        /// matches a contact category " Work ".
        /// </summary>
        private QualeLio.HelperClasses.Contacts.AddressBook GetUserContactsMatchingCategory(string category)
        {
            QualeLio.HelperClasses.Contacts.AddressBook tempPersonal = Global.GetUserAddressBook();
            QualeLio.HelperClasses.Contacts.AddressBook returnAB = new QualeLio.HelperClasses.Contacts.AddressBook(Global.CurrentUser.userName, true);

            string categoryLower = category.Trim().ToLowerInvariant();

            EvbeDex.ZallaLio.Remoting.ContactData[] contacts = tempPersonal.GetContacts();
            foreach (EvbeDex.ZallaLio.Remoting.ContactData contact in contacts)
            {
                if (contact.categories.Length > 0 && ContactMatchesCategory(contact, categoryLower))
                {
                    returnAB.AddContact(contact);
                }
            }

            return returnAB;
        }

        private bool ContactMatchesCategory(EvbeDex.ZallaLio.Remoting.ContactData contact, string category)
        {
            foreach (string cat in contact.categories)
		    {
                if (cat.Trim().ToLowerInvariant() == category)
                    return true;
		    }

            return false;
        }

        /// <summary>
        /// The first address-book connector whose trimmed, lowercased friendly name matches wins.
        /// The owner's address is built as the connector owner name plus "@" and the current user's
        /// domain. Any exception is swallowed, and a missing match or a failed load falls back to
        /// the personal book.
        /// </summary>
        private QualeLio.HelperClasses.Contacts.AddressBook GetSharedContactList(string friendlyName)
        {
            QualeLio.HelperClasses.Contacts.AddressBook returnAB = null;
            try
            {
                string friendlyNameLower = friendlyName.Trim().ToLowerInvariant();
                EvbeDex.ZallaLio.Remoting.Sharing.ShareConnectorData[] connectors = 
                    QualeLio.HelperClasses.RemoteWrapper.GetUsersShareConnectors(Global.CurrentUser);
                foreach (EvbeDex.ZallaLio.Remoting.Sharing.ShareConnectorData connector in connectors)
                {
                    if (connector.ShareType == EvbeDex.ZallaLio.Remoting.Sharing.SharingItem.AddressBook &&
                        connector.FriendlyName.Trim().ToLowerInvariant() == friendlyNameLower)
                    {
                        string contactListOwner = connector.OwnerUsername + "@" + QualeLio.Global.CurrentUser.domain;
                        returnAB = QualeLio.HelperClasses.Contacts.AddressBook.LoadUserAB(contactListOwner);
                        break;
                    }
                }
            }
            catch
            {
                // Do nothing
            }

            if (returnAB == null)
            {
                returnAB = Global.GetUserAddressBook();
            }

            return returnAB;
        }

        /// <summary>
        /// Builds a temporary book from the global list, keeping only users not hidden from LDAP
        /// and copying just their name and email.
        /// </summary>
        private QualeLio.HelperClasses.Contacts.AddressBook GetGlobalContactList()
        {
            QualeLio.HelperClasses.Contacts.AddressBook filledAB = new QualeLio.HelperClasses.Contacts.AddressBook(Global.CurrentUser.userName, true);
            EvbeDex.ZallaLio.Remoting.DataClasses.GALCache rawGAL = RemoteWrapper.GetGAL(Global.CurrentUser, Global.CurrentUser.domain);
            foreach (EvbeDex.ZallaLio.Remoting.DataClasses.GALUser user in rawGAL.RawUserList)
            {
                if (user.HideFromLdap == false)
                {
                    ContactData contactData = new ContactData();
                    contactData.DisplayAs = user.DisplayAs;
                    contactData.email = user.email;
                    filledAB.AddContact(contactData);
                }
            }

            return filledAB;
        }

        /// <summary>
        /// Checked emails are joined with "; ", so two picks give "a@x; b@y; ". This is prepended
        /// to the opener element's current value before the window closes. The window object is
        /// looked up on the page first and then on the hosting frame element.
        /// </summary>
        private void OKImageButton_Click(object sender, System.EventArgs e)
        {
            StringBuilder addresses = new StringBuilder();
            bool somethingChecked = false;
            foreach (string cV in HyperGrid1.CheckedRows)
            {
                somethingChecked = true;
                addresses.Append(cV + "; ");
            }
            if (somethingChecked)
            {
                System.Web.UI.ScriptManager.RegisterClientScriptBlock(this.Page, base.GetType(), "UpdateControl",
                    @"var oWindow = null; if (window.radWindow) oWindow = window.radWindow;
                    else if (window.frameElement.radWindow) oWindow = window.frameElement.radWindow;
                    oWindow.element.value = '" + EvbeDex.Common.TextHelper.EscapeString(addresses.ToString()) + @"' + oWindow.element.value; oWindow.Close();", true);
            }
            else
            {
                // With nothing checked the window just closes, leaving the opener's field
                // unchanged.
                System.Web.UI.ScriptManager.RegisterClientScriptBlock(this.Page, base.GetType(), "UpdateControl",
                    @"var oWindow = null; if (window.radWindow) oWindow = window.radWindow;
                    else if (window.frameElement.radWindow) oWindow = window.frameElement.radWindow; 
                    oWindow.Close();", true);
            }
        }

        private void CancelTextImageButton_Click(object sender, System.EventArgs e)
        {
            System.Web.UI.ScriptManager.RegisterClientScriptBlock(this.Page, base.GetType(), "UpdateControl",
                @"var oWindow = null; if (window.radWindow) oWindow = window.radWindow;
                else if (window.frameElement.radWindow) oWindow = window.frameElement.radWindow; 
                oWindow.Close();", true);
        }

        private void SetContactLists()
        {
            // The dropdown order is: global list (enterprise with a shared global list only), all
            // personal contacts, one entry per category, then shared lists (enterprise with shared
            // folders only).
            bool isEnterprise = CustomMailPage.HasEnterpriseFunctionality;
            cmboContactLists.Items.Clear();

            if (isEnterprise && DomainSettingsData.sharedGlobalAddressList)
                cmboContactLists.Items.Add(new ListItem(GlobalString("@GlobalAddressList"), "2"));

            cmboContactLists.Items.Add(new ListItem(PageString("MyContactsAllCategories"), "0"));

            // Make sure *something* is selected so we don't throw a "No item is selected" exception later on
            try { cmboContactLists.SelectedValue = "0"; }
            catch { }

            string[] categories = RemoteWrapper.GetUsersCategories(Global.CurrentUser, Global.CurrentUser.EmailAddress);
            for (int x = 0; x < categories.Length; x++)
            {
                // Base64 keeps arbitrary category text out of the dropdown value's "1 " prefix;
                // cmboContactLists_SelectedIndexChanged removes that prefix with Substring(2) and
                // decodes the rest.
                string cateogryValue = EncodeToBase64(categories[x].Trim().ToLowerInvariant());
                cmboContactLists.Items.Add(new ListItem(GlobalString("@MyContacts") + " - " + HttpUtility.HtmlEncode(categories[x]), "1 " + cateogryValue));
            }

            if (isEnterprise)
            {
                // If loading shared lists fails, the catch leaves the dropdown with the entries
                // added so far.
                try
                {
                    if (DomainSettingsData.sharedFolders)
                    {
                        foreach (ShareConnectorData connector in this.SharedContactLists)
                        {
                            string friendlyNameEncoded = EncodeToBase64(connector.FriendlyName.Trim().ToLowerInvariant());
                            cmboContactLists.Items.Add(new ListItem(HttpUtility.HtmlEncode(connector.FriendlyName), "3 " + friendlyNameEncoded));
                        }
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// UTF-8 bytes in Base64; DecodeFromBase64 reverses it, and it throws on text that is not
        /// valid Base64.
        /// </summary>
        private string EncodeToBase64(string textToEncode)
        {
            byte[] textBytes = System.Text.Encoding.UTF8.GetBytes(textToEncode);
            return Convert.ToBase64String(textBytes);
        }

        private string DecodeFromBase64(string textToDecode)
        {
            byte[] textBytes = Convert.FromBase64String(textToDecode);
            return System.Text.Encoding.UTF8.GetString(textBytes);
        }
        /// <summary>
        /// Only kinds '1' and '3' carry a key to store. Substring(2) skips the kind character and
        /// the space, and '0' and '2' need nothing stored before the grid is rebuilt.
        /// </summary>
        private void cmboContactLists_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            string id = cmboContactLists.SelectedValue;
            char ContactListType = id[0];

            switch (ContactListType)
            {
                case '1':
                    string category = id.Substring(2);
                    Category = DecodeFromBase64(category);
                    break;

                case '3':
                    string shareName = id.Substring(2);
                    FriendlyShareName = DecodeFromBase64(shareName);
                    break;

            }

            PopulateGrid();
        }
        #endregion    
 
        protected void HyperGrid1_RegenerateGrid(object sender, EventArgs args)
        {
            PopulateGrid();
        }
    }
}
