/*
 * Adds a new user or edits an existing one in the current domain; the detail form lives in the
 * wucUserSettings control and this page drives it. The mode is fixed by whether the query string
 * has a "username" key. Page_Load fills the form on every request, with domain defaults for a new
 * user or the stored user, mail settings and forward list for an existing one. Saving reads the
 * form, checks Active Directory users against the domain's AD list, and stores the three objects
 * in ViewState so WarningDialog_OnYesClick can save the same data on a later postback.
 * SaveUserSettings writes the user, forwards, mail settings and groups, updates the domain's GAL
 * entry, then returns to the user list.
 */
namespace QualeLio.DomainAdmin
{
	using System;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using QualeLio.HelperClasses;
	using EvbeDex.ZallaLio.Remoting;
	using EvbeDex.ZallaLio.Remoting.DataClasses;
	using System.Security.Principal;
	using Telerik.WebControls;
	using EvbeDex.Web;
	using EvbeDex.Web.Controls;

    public class frmUser : CustomPage
    {
        protected ButtonBarIcon btnSave;
        protected ButtonBarIcon btnShowPassword;
        protected ButtonBarIcon btnCancel;
        protected ButtonBarIcon btnBack;

        protected RadTabStrip TabStrip;
		protected Tab Tab1;
		protected Tab Tab3;
		protected Tab Tab4;
		protected Tab Tab2;
		protected Tab Tab5;
		protected Tab Tab9;
		protected Tab Tab6;
		protected Tab Tab7;
		protected QualeLio.UserControls.UserSettings wucUserSettings;

		protected override void OnInit(EventArgs e)
		{
			this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            this.btnShowPassword.Click += new System.EventHandler(this.btnShowPassword_Click);
            this.Load += new System.EventHandler(this.Page_Load);

			base.OnInit(e);

            // Runs after base.OnInit so the user control can switch tabs on this page's strip.
            this.wucUserSettings.TabStrip = TabStrip;
		}

        private bool addingNewUser;
        private bool addingNewUserDetermined;
        /// <summary>
        /// Computed once per request and cached: a missing "username" key means a new user; an
        /// empty value still counts as editing.
        /// </summary>
        private bool AddingNewUser
        {
            get
            {
                if (!addingNewUserDetermined)
                {
                    string username = Request.QueryString["username"];
                    this.addingNewUser = username == null;
                    addingNewUserDetermined = true;
                }

                return addingNewUser;
            }
        }

		private void Page_Load(object sender, System.EventArgs e)
		{
            btnCancel.NavigateURL = GetReturnPath("frmUsers.aspx");

            // The domain suffix is shown only on the first GET while impersonating; postbacks get
            // the plain title.
            if (!Page.IsPostBack && Global.IsImpersonating)
                Title = GlobalString("@Users") + " [" + Global.CurrentUser.domain + "]";
            else
                Title = GlobalString("@Users");

            Tab9.Visible = CustomMailPage.HasEnterpriseFunctionality;
			// Get the username
			string username = QualeLio.HelperClasses.UrlHelper.GetQuerystringValue("username", string.Empty, true);

            wucUserSettings.ShowLdapOptOutCheckbox = true;
           
			if (AddingNewUser) //If we're adding a new user
			{
                btnShowPassword.Visible = false;
                UserSettings userSettings = RemoteWrapper.GetNewUserDefaultSettings(Global.CurrentUser, Global.CurrentUser.domain);

                wucUserSettings.SetFormForNewUser(userSettings);
			}
			else //Editing a user
			{
                UserData userData = null;
                UserMailSettingsData userMailSettings = null;
                MailboxForwardList userForwardList = null;
                
                try
                {
                    string currentDomain = Request.QueryString["domain"];

                    if (currentDomain == null)
                        currentDomain = Global.CurrentUser.domain;

                    userData = RemoteWrapper.GetUser(Global.CurrentUser, string.Format("{0}@{1}", username, currentDomain));
                    userMailSettings = RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, userData.EmailAddress);
                    userForwardList = RemoteWrapper.GetMailboxForwardList(Global.CurrentUser, userData.EmailAddress);
                }
                catch (Exception ex)
                {
                    Utility.LogError(ex, "Could not retrieve user information.");
                    // Passing true ends the request, so the form is never filled with a null user
                    // when a lookup fails.
                    Response.Redirect("frmUsers.aspx", true);
                }
                
                wucUserSettings.SetFormForExistingUserByAdministrator(userData, userMailSettings, userForwardList, (Global.CurrentAdmin != null));

                // Showing the password and the current-password row applies only to an admin
                // editing a user who does not authenticate through Active Directory.
                bool isEdittingDomainUser = (Global.CurrentAdmin != null && userData.securityFlags.AuthType != AuthenticationType.MicrosoftActiveDirectory);

                btnShowPassword.Visible = isEdittingDomainUser;
                wucUserSettings.ShowCurrentPasswordRow = isEdittingDomainUser;
            }

            if (Page.IsPostBack && Request.Form["__EVENTTARGET"] == "WarningDialog:OKImageButton" || Request.Form["__EVENTTARGET"] == "WarningDialog:CancelImageButton")
            {
                this.ShowADWarningMessage(false, Convert.ToString(this.ViewState["--WarningMessage--"]));
            }
		}

		private void btnSave_Click(object sender, System.EventArgs e)
		{
            UserData userData;
            UserMailSettingsData userMailSettings;
            MailboxForwardList userForwardList;

            try
            {
                this.wucUserSettings.GetSettings(out userData, out userMailSettings, out userForwardList);
            }
            catch (Exception ex)
            {
                // Re-runs the client-side ToggleAuthFields after the postback, so the
                // authentication fields show the right state next to the error.
                ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "RefreshToggle", "<script type=\"text/javascript\">ToggleAuthFields();</script>", false);
                this.ResultFailure = ex.Message;
                return;
            }

            // Kept in ViewState so the pending data survives a postback if saving is confirmed
            // through WarningDialog_OnYesClick.
            this.UserData = userData;
            this.UserSettings = userMailSettings;
            this.UserForwardList = userForwardList;
            DomainSettingsData domSettings = RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain);
            if (this.UserData.securityFlags.AuthType == AuthenticationType.MicrosoftActiveDirectory)
            {
                // An Active Directory user cannot be saved while the domain's AD integration is
                // off.
                if (domSettings.ActiveDirectoryIntegration == false)
                {
                    ShowADWarningMessage(true, PageString("ActiveDirectoryDisabledWarning"));
                    return;
                }

                ContactData[] users = RemoteWrapper.GetActiveDirectoryUsers(Global.CurrentUser, this.UserData.securityFlags.AuthenticatingWindowsDomain, true);
                bool hasUser = false;
                foreach (ContactData user in users)
                {
                    // Usernames are compared case-insensitively, so "Bob" in the directory matches
                    // "bob" in the form.
                    if (user.Username.ToLowerInvariant() == userData.userName.ToLowerInvariant())
                    {
                        hasUser = true;
                        break;
                    }
                }

                if (hasUser == false)
                {
                    this.ResultFailure = PageString("NoWindowsDomainWarning");
                    ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "RefreshToggle", "<script type=\"text/javascript\">ToggleAuthFields();</script>", false);
                    return;
                }

            }

            this.SaveUserSettings(this.UserData, this.UserSettings, this.UserForwardList);
        }

        private void ShowADWarningMessage(bool visible, string text)
        {

        }

		private void SaveUserSettings(UserData user, UserMailSettingsData settings, MailboxForwardList fwdList)
		{
			// Each failure sets a message and returns early, so the GAL update and the redirect
			// below happen only after a successful save.
			if (AddingNewUser)
            {
                try
                {
                    RemoteWrapper.AddUser(Global.CurrentUser, Global.CurrentUser.domain, user);
                    RemoteWrapper.SetMailboxForwardList(Global.CurrentUser, user.EmailAddress, fwdList);
                    // The contact email is set to the new address before the mail settings are
                    // written, so the two records agree.
                    settings.UserContactInfo.email = user.EmailAddress;
                    RemoteWrapper.SetUsersMailSettings(Global.CurrentUser, user.EmailAddress, settings);
                    UpdateUserGroups(user, settings);
                    ResetSessionData();
                }
                catch (NameInUseException ex)
                {
                    Utility.LogError(ex, "Could not create user.");
                    ResultFailure = PageString("ErrorUserNotCreated") + ": " + PageString("UsernameExists");
                    return;
                }
                catch (NameReservedException ex)
                {
                    Utility.LogError(ex, "Could not create user.");
                    ResultFailure = PageString("ErrorUserNotCreated") + ": " + GlobalString("@UsernameReserved");
                    return;
                }
                catch (DomainLimitExceededException ex)
                {
                    Utility.LogError(ex, "Could not create user.");
                    ResultFailure = PageString("ErrorUserNotCreated") + ": " + PageString("LimitExceeded");
                    return;
                }
                catch (SystemLimitExceededException ex)
                {
                    Utility.LogError(ex, "User limit exceeded");
                    ResultFailure = PageString("UserLimitExceeded");
                    return;
                }
                catch (Exception ex)
                {
                    Utility.LogError(ex, "Could not create user.");
                    ResultFailure = PageString("ErrorUserNotCreated");
                    return;
                }
            }
            else //Updating the user
            {
                try
                {
                    RemoteWrapper.UpdateUser(Global.CurrentUser, user.EmailAddress, user);
                    RemoteWrapper.SetMailboxForwardList(Global.CurrentUser, user.EmailAddress, fwdList);
                    RemoteWrapper.SetUsersMailSettings(Global.CurrentUser, user.EmailAddress, settings);
                    UpdateUserGroups(user, settings);
                    ResetSessionData();
                }
                catch (ForwardNotAllowedException fne)
                {
                    ResultFailure = GlobalString("@Error_ForwardNotAllowed");

                    // Each address the server refused is appended on its own line after the
                    // general message.
                    foreach (string address in fne.failedAddresses)
                        ResultFailure += "<br>" + address;

                    return;
                }
                catch (Exception ex)
                {
                    Utility.LogError(ex, "Could not save changes made to user settings.");
                    ResultFailure = PageString("ErrorUserSettingsNotSaved");
                    return;
                }
            }

            // Every GAL entry with the user's address gets the new name, display name, LDAP flag
            // and guid; the flag stays true only if no entry matched, and then a new entry is
            // added.
            GALCache cache = RemoteWrapper.GetGAL(Global.CurrentUser, Global.CurrentUser.domain);
            bool hasMatch = true;
            // only modify an existing user
            foreach (GALUser u in cache.RawUserList)
            {
                if (u.email == user.EmailAddress)
                {
                    u.FullName = settings.UserContactInfo.fullName;
                    u.DisplayAs = settings.UserContactInfo.DisplayAs;
                    u.HideFromLdap = settings.UserContactInfo.HideFromLdap;
                    u.guid = settings.UserContactInfo.guid;
                    hasMatch = false;
                }
            }
            if (hasMatch)
            {
                GALUser miss = new GALUser(settings.UserContactInfo.DisplayAs, user.EmailAddress);
                miss.guid = settings.UserContactInfo.guid;
                miss.FullName = settings.UserContactInfo.fullName;
                miss.HideFromLdap = settings.UserContactInfo.HideFromLdap;
                cache.RawUserList.Add(miss);
            }
            // Read with the current user's domain but written back with user.domain.
            RemoteWrapper.SetGAL(Global.CurrentUser, user.domain, cache);

            // Passing true ends the request, so nothing after a successful save renders.
            Response.Redirect(GetReturnPath("frmUsers.aspx"), true);
		}

        /// <summary>
        /// An empty selection removes the user from every group they belong to. Otherwise the user
        /// is added to each selected group, then removed from every custom group whose guid,
        /// compared case-insensitively, is not selected. Example: a member of A and B who selects B
        /// and C is added to B and C and removed from A.
        /// </summary>
        private void UpdateUserGroups(UserData user, UserMailSettingsData settings)
        {
            //Update group, this overwrites user group memberships, if blank then no group is specified then ties are severed
            if (settings.UserGroups.Length == 0)
            {
                foreach (UserGroup ug in RemoteWrapper.GetUserGroupsByUser(Global.CurrentUser, Global.CurrentUser.domain, user.userName, false))
                {
                    ug.RemoveUser(user.userName);
                    RemoteWrapper.UpdateUserGroup(Global.CurrentUser, Global.CurrentUser.domain, ug);
                }
            }
            else
            {
                foreach (UserGroup ug in settings.UserGroups)
                {
                    ug.AddUser(user.userName);
                    RemoteWrapper.UpdateUserGroup(Global.CurrentUser, Global.CurrentUser.domain, ug);
                }

                UserGroupCollection userGroupsCollection = RemoteWrapper.GetUserGroupCollection(Global.CurrentUser, Global.CurrentUser.domain);
                bool found = false;
                foreach (UserGroup ug in userGroupsCollection.customUserGroups)
                {
                    found = false;
                    foreach (UserGroup settingsUserGroup in settings.UserGroups)
                    {
                        if (ug.guid.ToLowerInvariant() == settingsUserGroup.guid.ToLowerInvariant())
                        {
                            found = true;
                            break;
                        }
                    }

                    if (!found)
                    {
                        ug.RemoveUser(user.userName);
                        RemoteWrapper.UpdateUserGroup(Global.CurrentUser, Global.CurrentUser.domain, ug);
                    }
                }
            }
        }

		private void btnShowPassword_Click(object sender, EventArgs e)
		{
            wucUserSettings.ShowPassword();
		}

		private void WarningDialog_OnYesClick(Object sender, EventArgs e)
		{
			this.SaveUserSettings(UserData, UserSettings, UserForwardList);
		}

		private void WarningDialog_OnNoClick(Object sender, EventArgs e)
		{

		}

        private void ResetSessionData()
        {
            // Clears the pending ViewState copies once a save succeeds, so a later postback cannot
            // resave them.
            UserData = null;
            UserSettings = null;
            UserForwardList = null;
        }

        /// <summary>
        /// The three properties are backed by separate ViewState keys and return null when nothing
        /// is stored or the stored value is of another type.
        /// </summary>
        private UserData UserData
        {
            get { return ViewState["frmUser.UserData"] as UserData; }
            set { ViewState["frmUser.UserData"] = value; }
        }

        private UserMailSettingsData UserSettings
        {
            get { return ViewState["frmUser.UserMailSettingsData"] as UserMailSettingsData; }
            set { ViewState["frmUser.UserMailSettingsData"] = value; }
        }

        private MailboxForwardList UserForwardList
        {
            get { return ViewState["frmUser.MailboxForwardList"] as MailboxForwardList; }
            set { ViewState["frmUser.MailboxForwardList"] = value; }
        }    
    }
}
