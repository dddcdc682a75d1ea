/*
 * Shows a single contact and lets the user create, edit, delete or download it as a vCard, from
 * either the user's own (possibly shared) address book or the domain's global address list.
 * Query-string values drive every decision: "ab=global" selects the global list, "guid" names an
 * existing contact, "nc" marks a new one, and "popup" or "inpopup" choose the window mode.
 * OnPreInit picks the master page and OnInit wires the handlers. Page_Load checks sharing access
 * into m_shared and m_access, then fills wucContactInfo; the save and delete handlers read those
 * fields later in the same request. OnPreRender adjusts the buttons for popup modes, and
 * GoToContactsList or GetContactListUrl decide where the user goes afterwards.
 */
using System;
using System.Collections.Generic;
using EvbeDex.Web.Controls;
using Telerik.WebControls;
using System.Web.UI;
using EvbeDex.ZallaLio.Remoting;
using QualeLio.HelperClasses;
using QualeLio.HelperClasses.Contacts;
using QualeLio.HelperClasses.Sharing;
using QualeLio.UserControls;
using EvbeDex.ZallaLio.Remoting.DataClasses;
using EvbeDex.ZallaLio.Remoting.Sharing;
using EvbeDex.Web;
using System.Web;

namespace QualeLio.Main
{
    public partial class frmContact : CustomPage
    {
        #region Fields
        /// <summary>
        /// Access level that VerifyAccess returns; it only matters when m_shared is true. Page_Load
        /// sets it except for the global list, and btnDelete_Click sets it again.
        /// </summary>
        private ShareAccess m_access;

        /// <summary>
        /// True when the address book being viewed is shared. It stays false for the global list
        /// because VerifyAccess is skipped there, which also makes ShowCategories and the save
        /// checks treat the global list as unshared.
        /// </summary>
        private bool m_shared;

        /// <summary>
        /// Set only when VerifyAccess throws in Page_Load; btnSave_Click then refuses to write to
        /// the personal address book.
        /// </summary>
        private bool m_accessDenied;
        #endregion

        #region Event Handling
        /// <summary>
        /// When initializing, wire up the click event for the buttons
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            // Both save buttons share one handler; OnPreRender decides which of the two is
            // visible.
            btnSave.Click += this.btnSave_Click;
            this.btnSavePopup.Click += this.btnSave_Click;
            btnDownloadVCard.Click += this.btnDownloadVCard_Click;
            // Page_Load runs on Load, which in the page life cycle comes before postback click
            // handlers, so the access fields are already set when Save fires.
            this.Load += this.Page_Load;
            // Delete has its own handler that checks access again instead of relying on
            // Page_Load's fields.
            this.btnDelete.Click += new EventHandler(this.btnDelete_Click);
            base.OnInit(e);
            // Gives the contact control a reference to this page's TabStrip.
            this.wucContactInfo.TabStrip = this.TabStrip;
        }
        
        /// <summary>
        /// Delete the contact and return to the contact list
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event arguments</param>
        void btnDelete_Click(object sender, EventArgs e)
        {
            // Refreshes m_shared and m_access. In a shared book anything less than Full access
            // makes the delete return silently with no message; an unshared book is never blocked
            // here.
            WebHelper.Current.VerifyAccess(SharingItem.AddressBook, string.Empty, out m_shared, out m_access);
            if (m_shared && m_access != ShareAccess.Full)
                return;

            // Get variables passed via querystring
            string objId = Request.QueryString["guid"];

            // Setup variables
            AddressBook ab = WebHelper.Current.GetUserAddressBook();

            // Removes the contact by its "guid" value and persists the book. Clearing the cached
            // Global.UserAddressBook makes later reads load the changed book.
            ab.DeleteContact(objId);
            ab.Save();
            Global.UserAddressBook = null;

            // Inside an "inpopup" window the opener's grid is refreshed, if the opener defines
            // UpdateGrid, and the window closes; otherwise the browser is redirected to the list.
            if (Request.QueryString["inpopup"].HasValue())
            {
                ScriptManager.RegisterClientScriptBlock(this.Page, GetType(), "CloseWindow", "if (window.opener.UpdateGrid) window.opener.UpdateGrid(); window.close();", true);
            }
            else
            {
                // Return to contact list
                Response.Redirect(GetContactListUrl());
            }
        }

        private bool showCategoriesDetermined;
        private bool showCategories;
        /// <summary>
        /// Computed once per request and then cached in the two fields above. It reads m_shared, so
        /// it gives a correct answer only after VerifyAccess has run in Page_Load.
        /// </summary>
        private bool ShowCategories
        {
            get
            {
                if (!showCategoriesDetermined)
                {
                    // the global address book does not have categories
                    string ab = Request.QueryString["ab"];
                    // The comparison ignores case, so "ab=Global" also hides categories.
                    if (ab != null && ab.ToLowerInvariant() == "global")
                    {
                        showCategories = false;
                    }
                    // when viewing a contact in a shared address book, categories are not exposed
                    else if (m_shared)
                    {
                        showCategories = false;
                    }
                    else
                    {
                        showCategories = true;
                    }
                    showCategoriesDetermined = true;
                }
                return showCategories;
            }
        }

        /// <summary>
        /// Only the presence of "nc" counts; "?nc=" with an empty value still marks a new contact.
        /// </summary>
        private bool AddingContact { get { return Request.QueryString["nc"] != null; } }
        #endregion

        #region PrePage Methods
        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);

            // The master page can only be changed during PreInit, so any non-empty "popup" value
            // switches to the theme's InnerPopup.master here.
            if (!string.IsNullOrEmpty(Request.QueryString["popup"]))
            {
                this.MasterPageFile = WebPath.VirtualAppPath + "/MasterPages/" + this.Theme + "/InnerPopup.master";
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // In an "inpopup" window Cancel closes the window and the Telerik window manager is
            // set up; in every other mode the manager is hidden.
            if (!string.IsNullOrEmpty(Request.QueryString["inpopup"]))
            {
                this.btnCancel.ClientSideScriptOnClick = "window.close();";
                this.btnCancel.NavigateURL = string.Empty;
                RadHelper.Setup(RadWindowManager1, this.Page);
            }
            else
            {
                this.RadWindowManager1.Visible = false;
            }

            // This block runs after the "inpopup" block, so when both values are present the
            // ClosePopup() behaviour wins. Only the popup save button stays visible.
            if (!string.IsNullOrEmpty(Request.QueryString["popup"]))
            {
                this.btnCancel.ClientSideScriptOnClick = "ClosePopup();";
                this.btnCancel.NavigateURL = string.Empty;

                this.btnDownloadVCard.Visible = false;
                this.btnSave.Visible = false;
                this.btnSavePopup.Visible = true;
                this.btnManageCategories.Visible = false;
            }
        }
        #endregion

        private void Page_Load(object sender, EventArgs e)
        {
            if (Request.QueryString["friendlyName"] != null)
            {
                // Decoding before encoding keeps an already-encoded name from being encoded twice.
                // For example, "A&amp;B" decodes to "A&B" and encodes back to "A&amp;B".
                Title = HttpUtility.HtmlEncode(HttpUtility.HtmlDecode(Request.QueryString["friendlyName"]));
            }
            else
            {
                Title = GlobalString("@MyContacts");
            }

            AddressBook ab;
            ContactData contactData = null;
            var addressBookParam = Request.QueryString["ab"];
            // A missing value becomes empty and case is lowered, so later tests against "global"
            // ignore case and need no null check.
            addressBookParam = addressBookParam == null ? string.Empty : addressBookParam.ToLowerInvariant();
            // if this is the global address book, there is no sharing to check
            if (addressBookParam != "global")
            {
                // When access is refused, the message is shown and Load stops here. The control is
                // left empty, and m_accessDenied blocks a later personal-book save.
                try
                {
                    WebHelper.Current.VerifyAccess(SharingItem.AddressBook, string.Empty, out m_shared, out m_access);
                }
                catch (Exception ex)
                {
                    m_accessDenied = true;
                    ResultFailure = ex.Message;
                    return;
                }
            }

            // only allow closing of the pop-up for new contacts
            if (AddingContact && Request.QueryString["inpopup"].IsNullOrEmpty())
            {
                // A new contact opened outside an "inpopup" window gets no Cancel button.
                this.btnCancel.Visible = false;
            }
            // Always set; OnPreRender clears it again for both popup modes.
            this.btnCancel.NavigateURL = this.GetContactListUrl();

            // set this here so it gets populated, even if coming from another page CREATES the contact
            wucContactInfo.ShowEmailAddressAsSecondary = addressBookParam == "global";

            // if this is the first page view
            if (!IsPostBack)
            {
                // Get variables passed via querystring
                string objId = Request.QueryString["guid"];
                // Contact data is loaded into the control only on the first view; postbacks keep
                // what the user typed.
                wucContactInfo.ValidateEmailAddress = true;

                // Shared read-only books and the global list are read-only unless the user is a
                // domain admin. Delete is hidden whenever the control ends up read-only.
                if ((m_shared && m_access == ShareAccess.Read) || addressBookParam == "global")
                {
                    wucContactInfo.ReadOnly = CanEditGALEntry ? false : true;
                    // hide the delete button if the user does not have full access
                    if (wucContactInfo.ReadOnly)
                    {
                        btnDelete.Visible = false;
                    }
                }

                // hide category management controls if the address book is shared
                if (m_shared)
                {
                    // In shared books categories are never shown, matching ShowCategories.
                    this.wucContactInfo.HideCategories();
                    this.btnManageCategories.Visible = false;
                }

                // A non-empty "guid" loads an existing contact; otherwise the page prepares a
                // blank one.
                if (!string.IsNullOrEmpty(objId))
                {
                    // Get variables passed via querystring
                    string addressBookDest = Request.QueryString["dest"];
                    // "dest=domain" (any case) or the global list looks the contact up in the
                    // domain GAL instead of the personal book.
                    if ((addressBookDest != null && addressBookDest.ToLowerInvariant() == "domain") || (addressBookParam != null && addressBookParam == "global"))
                    {
                        btnDelete.Visible = false;
                        this.wucContactInfo.HideCategories();
                        this.btnManageCategories.Visible = false;

                        // The GUID search ignores case, and the first match wins. The contact's
                        // details come from that user's mail settings, not from the GAL entry.
                        // With no match contactData stays null and the page leaves for the list.
                        GALCache gal = RemoteWrapper.GetGAL(Global.CurrentUser, Global.CurrentUser.domain);
                        // Get the contact from the session
                        foreach (GALUser user in gal.RawUserList)
                        {
                            if (user.guid.ToLowerInvariant() == objId.ToLowerInvariant())
                            {
                                this.wucContactInfo.PrimaryEmailAddress = user.email;
                                // set the contact data from the user
                                contactData = RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, user.email).UserContactInfo;
                                break;
                            }
                        }
                        // Repeats the read-only rule for the "dest=domain" case, which the earlier
                        // global check does not cover.
                        if (!CanEditGALEntry)
                        {
                            wucContactInfo.ReadOnly = true;
                        }
                        // determine if viewing or editing the global address book
                        if (addressBookParam != null && addressBookParam == "global")
                        {
                            // Save is offered only to domain admins; everyone else sees Cancel
                            // relabelled as Back.
                            this.btnSave.Visible = CanEditGALEntry;
                            if (!CanEditGALEntry)
                            {
                                this.btnCancel.ResourceIDGlobal = "@Back";
                                this.btnCancel.ImageFile = "Back.png";
                            }
                            this.wucContactInfo.ReadOnly = !CanEditGALEntry;
                            wucContactInfo.ShowGroups = true;
                        }
                    }
                    else
                    {
                        // Personal or shared book: the contact is read from the user's address
                        // book.
                        ab = WebHelper.Current.GetUserAddressBook();
                        // Get the contact from the session
                        contactData = ab.GetContact(objId);
                        // if the categories are not supported, hide them
                        if (ShowCategories)
                        {
                            var categories = RemoteWrapper.GetUsersCategories(Global.CurrentUser, Global.CurrentUser.EmailAddress);
                            // A missing contact gets an empty category selection, but the null
                            // contact still sends the page back to the list just below.
                            var contactCategories = contactData == null ? new string[] { } : contactData.categories;
                            wucContactInfo.SetCategories(contactCategories, categories);
                        }
                        else
                        {
                            this.btnManageCategories.Visible = false;
                        }
                    }

                    // Set the contact data into the control
                    if (contactData == null)
                    {
                        // Go back to the contact list
                        GoToContactsList();
                        // Ends Load after leaving the page. In popup modes GoToContactsList only
                        // registers script, so without this return the page would try to fill the
                        // control with null data.
                        return;
                    }
                    wucContactInfo.ContactData = contactData;
                }
                else
                {
                    // cannot delete a contact being created
                    this.btnDelete.Visible = false;
                    // A new contact cannot produce a vCard yet. The email and display name may be
                    // prefilled from "email" and "displ", and the referring page is passed on as
                    // RedirUrl.
                    this.wucContactInfo.ShowVCardLink = false;
                    // email address can be set 
                    wucContactInfo.Email = Request.QueryString["email"];
                    wucContactInfo.DisplayAs = Request.QueryString["displ"];
                    if (Request.UrlReferrer != null) wucContactInfo.RedirUrl = Request.UrlReferrer.AbsoluteUri;

                    this.btnDownloadVCard.Visible = false;

                    var categories = RemoteWrapper.GetUsersCategories(Global.CurrentUser, Global.CurrentUser.EmailAddress);
                    // A new contact starts with no assigned categories but can pick from the
                    // user's full list.
                    wucContactInfo.SetCategories(new string[] { }, categories);
                }
            }
            else
            {
                // On postback only the category lists are rebuilt. For an existing contact its
                // assigned categories are read again from the address book; for new or GUID-less
                // requests none are selected.
                if (ShowCategories)
                {
                    var contactGuid = Request.QueryString["guid"];
                    if (!AddingContact && contactGuid.HasValue())
                    {
                        ab = WebHelper.Current.GetUserAddressBook();
                        // Get the contact from the session
                        contactData = ab.GetContact(contactGuid);
                    }

                    var categories = RemoteWrapper.GetUsersCategories(Global.CurrentUser, Global.CurrentUser.EmailAddress);
                    var contactCategories = contactData == null ? new string[] { } : contactData.categories;
                    wucContactInfo.SetCategories(contactCategories, categories);
                }
                else
                {
                    this.btnManageCategories.Visible = false;
                }
            }

            // This depends on ShareAccess ordering Full above Read. Any shared access below Full
            // hides Save on every request, both the first view and postbacks.
            if (m_shared && m_access < ShareAccess.Full)
            {
                this.btnSave.Visible = false;
                this.btnCancel.ResourceIDGlobal = "@Back";
                this.btnCancel.ImageFile = "Back.png";
            }
        }

        /// <summary>
        /// Chooses how to leave the page. A "popup" window runs ClosePopup(), an "inpopup" window
        /// refreshes its opener and closes, and any other request is redirected.
        /// </summary>
        private void GoToContactsList()
        {
            if (Request.QueryString["popup"].HasValue())
            {
                ScriptManager.RegisterStartupScript(this.Page, GetType(), "CloseWindow", "ClosePopup();", true);
            }
            else if (Request.QueryString["inpopup"].HasValue())
            {
                ScriptManager.RegisterClientScriptBlock(this.Page, GetType(), "CloseWindow", "if (window.opener.UpdateGrid) window.opener.UpdateGrid(); window.close();", true);
            }
            else
            {
                // Go back to the contact list
                Response.Redirect(GetContactListUrl());
            }
        }

        private string GetContactListUrl()
        {
            // {0} and {1} take "mapped" and "user". For example, mapped=1, user=bob and
            // category=Work give "frmContacts.aspx?mapped=1&user=bob&category=Work".
            string sUrl = "frmContacts.aspx?mapped={0}&user={1}" + AppendQS + AppendFriendlyName;
            if (Request.QueryString["ab"] == "global")
            {
                // This test is case-sensitive, unlike the others on this page. The global URL has
                // no placeholders, so the Format arguments are ignored.
                sUrl = "frmGAL.aspx?ab=global&mapped=true" + AppendQS + AppendFriendlyName;
            }
            return string.Format(sUrl,
                                            Request.QueryString["mapped"],
                                            Request.QueryString["user"]);
        }

        /// <summary>
        /// Save the object with the information selected
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event arguments</param>
        private void btnSave_Click(Object sender, EventArgs e)
        {
            try
            {
                ContactData contactData;

                // Get variables passed via querystring
                string objId = Request.QueryString["guid"] != null ? Request.QueryString["guid"] : "";

                string addressBookParam = Request.QueryString["ab"];

                // Figure out what type of address book we're doing
                if (addressBookParam != null && addressBookParam.ToLowerInvariant() == "global")
                {
                    // Only domain admins may change global entries; for anyone else the click does
                    // nothing and the page stays.
                    if (!CanEditGALEntry)
                        return;

                    GALCache gal = RemoteWrapper.GetGAL(Global.CurrentUser, Global.CurrentUser.domain);

                    // Copy the user list to a new list so we can modify it
                    List<GALUser> users = new List<GALUser>(gal.RawUserList.ToArray(typeof(GALUser)) as GALUser[]);

                    // i tracks the position of the current user so the changed entry can be
                    // written back into RawUserList at the same index.
                    int i = 0;
                    // Find the guid of the user from the GAL sent from the server
                    foreach (GALUser user in users)
                    {
                        // This comparison is exact, unlike the case-insensitive lookup in
                        // Page_Load.
                        if (user.guid == objId)
                        {
                            // Read-modify-write: the mail settings are fetched, given the edited
                            // contact, and sent back, so their other settings come from the server
                            // copy.
                            UserMailSettingsData umsd = RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, user.email);

                            umsd.UserContactInfo = wucContactInfo.ContactData;

                            RemoteWrapper.SetUsersMailSettings(Global.CurrentUser, user.email, umsd);

                            // Use the new settings for the users GAL data
                            user.DisplayAs = umsd.UserContactInfo.DisplayAs;
                            user.FullName = umsd.UserContactInfo.fullName;

                            // Put the content into the raw list
                            gal.RawUserList[i] = user;

                            // Save in database
                            RemoteWrapper.SetGAL(Global.CurrentUser, Global.CurrentUser.domain, gal);
                            break;
                        }
                        ++i;
                    }
                }
                else
                {
                    // The personal-book branch is refused when Page_Load could not verify access
                    // or when a shared book is below Full access.
                    if (m_accessDenied || (m_shared && m_access < ShareAccess.Full))
                        return;

                    AddressBook ab = WebHelper.Current.GetUserAddressBook();

                    // Update or add the contact
                    contactData = wucContactInfo.ContactData;

                    ab.AddContact(contactData);

                    // Update the groups
                    foreach (ContactGroupData group in wucContactInfo.SelectedGroups.ToArray(typeof(ContactGroupData)) as ContactGroupData[])
                    {
                        ab.GetGroup(group.ID).AddContact(contactData);
                    }
                    ab.Save();
                    // Clears the cache so the list page reloads the saved book.
                    Global.UserAddressBook = null;
                }

                // Navigation happens only after a successful save. A UserInputException keeps the
                // user on the page with its message, and other exceptions are not caught.
                GoToContactsList();
            }
            catch (UserInputException ex)
            {
                ResultFailure = ex.Message;
            }
        }

        /// <summary>
        /// Build up a new vcard and allow the user to save it
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event arguments</param>
        private void btnDownloadVCard_Click(Object sender, EventArgs e)
        {
            try
            {
                var contactData = wucContactInfo.ContactData;
                var tempEmail = contactData.email;
                // In the global view the control shows the email as secondary, so the primary
                // address is swapped into the vCard and the original value is put back after the
                // download call.
                if (wucContactInfo.ShowEmailAddressAsSecondary)
                {
                    contactData.email = wucContactInfo.PrimaryEmailAddress;
                }
                // Build the vCard
                BrowserDownload download = new BrowserDownload(this.Context);
                download.BrowserSaveAsVcf(contactData);
                contactData.email = tempEmail;
            }
            catch (UserInputException ex)
            {
                ResultFailure = ex.Message;
            }
        }

        /// <summary>
        /// Append the category querystring value to the return URL.
        /// </summary>
        private string AppendQS
        {
            get
            {
                // Carries the list's category filters back. For example, "category=Work" with no
                // "nocategory" yields "&category=Work".
                var appendCategory = Request.QueryString["category"] == null
                    ? ""
                    : "&category=" + Request.QueryString["category"];
                var appendNoCategory = Request.QueryString["nocategory"] == null
                    ? ""
                    : "&nocategory=" + Request.QueryString["nocategory"];
                return appendCategory + appendNoCategory;
            }
        }
        /// <summary>
        /// Append the friendlyName querystring value to the return URL.
        /// </summary>
        public string AppendFriendlyName
        {
            get
            {
                string appendFriendlyName = Request.QueryString["friendlyName"];
                if (appendFriendlyName != null)
                {
                    // The value is HTML-encoded before being appended to the return URL.
                    return "&friendlyName=" + HttpUtility.HtmlEncode(appendFriendlyName);
                }
                return "";
            }
        }

        /// <summary>
        /// Specifies whether or not the user is in the admin group to edit the global address book.
        /// </summary>
        public bool CanEditGALEntry
        {
            get
            {
                // Only the domain-admin security flag grants GAL editing; no other role or share
                // level does.
                if (Global.CurrentUser.securityFlags.IsDomainAdmin)
                    return true;
                return false;
            }
        }
    }
}
