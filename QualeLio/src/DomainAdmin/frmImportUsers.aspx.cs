/*
 * Lets a domain administrator pick Active Directory accounts and create matching mail users for
 * them. The page starts in search mode, with an LDAP path prefilled from the current user's
 * domain. A search fetches directory users through RemoteWrapper, drops those already present in
 * the domain, binds the rest to a checkbox grid and switches to result mode. Creating users runs
 * the same directory query again and builds each checked account as a Windows-domain-authenticated
 * user with the domain's default settings. It then refreshes the grid so the created accounts
 * disappear. ShowAddForm and HideAddForm are the only places that switch between the two modes.
 */
using System;
using System.Collections;
using System.Data;
using System.Security.Principal;
using EvbeDex.HyperControls;
using EvbeDex.ZallaLio.Remoting;
using QualeLio.HelperClasses;
using System.Text;

namespace QualeLio.DomainAdmin
{
    /// <summary>
    /// Code for frmImportUsers.aspx
    /// </summary>
    /// 
    public class frmImportUsers : CustomPage
    {
        /// <summary>
        /// The search, create and back buttons are toggled by ShowAddForm and HideAddForm, so only
        /// one mode's buttons show at a time.
        /// </summary>
        protected EvbeDex.Web.Controls.ButtonBarIcon btnSearch;
        protected EvbeDex.Web.Controls.ButtonBarIcon btnCreateUsers;
        protected EvbeDex.Web.Controls.ButtonBarIcon btnBack;
        protected EvbeDex.Web.Controls.HyperContextMenu HyperContextMenu1;
        protected System.Web.UI.HtmlControls.HtmlTable tblAdd;
        protected EvbeDex.Web.Controls.GlobalizedLabel lblADOU;
        protected System.Web.UI.WebControls.TextBox txtADLdapString;
        protected System.Web.UI.WebControls.Label lblADOUEX;
        /// <summary>
        /// Grid of importable accounts; its checkbox column is keyed by username, so CheckedRows
        /// yields usernames.
        /// </summary>
        protected HyperGrid HyperGrid1;

        #region Form setup
        /// <summary>
        /// Handlers are attached on every request so that button clicks on postback are routed to
        /// them.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            btnSearch.Click += new EventHandler(btnSearch_Click);
            btnCreateUsers.Click += new EventHandler(btnCreateUsers_Click);
            btnBack.Click += new EventHandler(btnBack_Click);

            this.Load += new EventHandler(Page_Load);
            base.OnInit(e);
        }

        #endregion


        #region Form events
        private void Page_Load(object sender, System.EventArgs e)
        {
            // The context menu is built on every request, including postbacks, and offers the
            // create-users button as an action on the grid.
            HyperContextMenu1.CreateMenu(HyperGrid1, null, new object[] { btnCreateUsers });
            // Defaults are set only on the first load, so a path the administrator typed survives
            // postbacks.
            if (!IsPostBack)
            {
                txtADLdapString.Text = GetLDAPString();
                ShowAddForm();
                lblADOUEX.Text = GlobalString("@WindowsDomainOUEX");
            }
        }

        #endregion

        #region Form Actions

        private string GetLDAPString()
        {
            //we could have a root directory here to search, but, often times the Default OU is moved and not set in the Domain Settings
            string domain = Global.CurrentUser.domain;
            string[] d_parts = domain.Split('.');
            string root_dir = String.Join(",DC=", d_parts);
            root_dir = ",DC=" + root_dir;
            return "LDAP://" + domain + "/CN=Users" + root_dir;
        }

        private void CheckPermissions()
        {
            try
            {
                if (!RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain).ActiveDirectoryIntegration)
                    Response.Redirect(string.Format("~/main/{0}?folder=Inbox", UserInformation.UsersMailPage), true);
            }
            catch
            {
                //not allowed to view domains. send them to the users mail page
                Response.Redirect(string.Format("~/main/{0}?folder=Inbox", UserInformation.UsersMailPage), true);
            }
        }

        #endregion

        #region User Form Events
        private void btnSearch_Click(object sender, EventArgs e)
        {
            SearchAndDisplayUsers();
        }

        private void SearchAndDisplayUsers()
        {
            // A blank or whitespace-only path stops here with an error and leaves the page in
            // search mode.
            if (txtADLdapString.Text.Trim().Length == 0)
            {
                ResultFailure = PageString("Error_DomainBlank");
                return;
            }
            // A null result means the directory query failed; an empty array means it returned no
            // users.
            ContactData[] users = GetActiveDirectoryUsers(txtADLdapString.Text);

            if (users != null)
            {
                ContactDataComparer sorter = new ContactDataComparer(users);
                sorter.Sort(ContactDataComparer.SortBy.DisplayNameAscending);
                users = sorter.SortedUsers;
            }

            // Columns are rebuilt on each search. The checkbox column's username value is what
            // btnCreateUsers_Click matches against the directory results.
            HyperGrid1.Columns.Clear();
            HyperGrid1.Columns.Add(new HGCheckBoxColumn("username"));

            HyperGrid1.Columns.Add(new HGDataColumn("username", GlobalString("@Username")));
            HyperGrid1.Columns.Add(new HGDataColumn("displayName", GlobalString("@DisplayName")));
            HyperGrid1.Columns.Add(new HGDataColumn("comment", GlobalString("@Description")));

            DataTable table = new DataTable();
            table.Columns.Add("username");
            table.Columns.Add("displayName");
            table.Columns.Add("comment");

            if (users != null && users.Length > 0)
            {
                // Existing user names are lowercased, so an account that differs only in case is
                // treated as already present and left out.
                UserData[] existingUsers = RemoteWrapper.ListUsers(Global.CurrentUser, Global.CurrentUser.domain);
                ArrayList userNames = new ArrayList(existingUsers.Length);
                foreach (UserData existingUser in existingUsers)
                    userNames.Add(existingUser.userName.ToLowerInvariant());
                foreach (ContactData user in users)
                {
                    if (!userNames.Contains(user.Username.ToLowerInvariant()))
                    {
                        DataRow row = table.NewRow();
                        row["username"] = user.Username;
                        row["displayName"] = user.DisplayAs;
                        row["comment"] = user.jobTitle;

                        table.Rows.Add(row);
                    }
                }
            }

            // The grid is bound and result mode shown even when the query failed or no users are
            // left; in that case the grid is empty.
            HyperGrid1.DataSource = table;
            HyperGrid1.DataBind();
            HideAddForm();
        }

        /// <summary>
        /// Wraps the remote directory query. A null from the server becomes an empty array, while
        /// any exception is logged and turned into null, which callers read as failure.
        /// </summary>
        private ContactData[] GetActiveDirectoryUsers(string search)
        {
            try
            {
                ContactData[] users = null;
                users = RemoteWrapper.GetActiveDirectoryUsers(Global.CurrentUser, search, false);

                if (users == null)
                {
                    return new ContactData[0];
                }
                return users;
            }
            catch(Exception ex)
            {
                Utility.LogError(ex, "Could not retrieve users from active directory.");
                return null;
            }
        }

        private string ParseDomainFromLDAP(string text)
        {
            string newString = "";
            char splitter = '/';
            string theseDirs = text.Substring(text.IndexOf("LDAP://") + 7);
            for (int j = 0; j < theseDirs.Length; j++)
            {
                if (theseDirs[j] == splitter)
                    break;
                newString += theseDirs[j].ToString();
            }
            return newString;
        }

        private void btnCreateUsers_Click(object sender, EventArgs e)
        {
            // Checked usernames go into a set for lookup; matching is case-sensitive against the
            // directory usernames that filled the grid.
            Hashtable hash = new Hashtable();
            foreach (string s in HyperGrid1.CheckedRows)
                hash.Add(s, null);


            // The directory is queried again rather than reusing grid data, so full contact
            // details are available. An empty box falls back to the default path.
            string search = (txtADLdapString.Text == "") ? GetLDAPString() : txtADLdapString.Text;
            ContactData[] users = GetActiveDirectoryUsers(search);

            // Domain defaults are fetched once and applied to every created user.
            UserSettings userSettings = RemoteWrapper.GetNewUserDefaultSettings(Global.CurrentUser, Global.CurrentUser.domain);

            int j = 0;
            ArrayList couldNotCreateUsers = new ArrayList();

            if (users != null)
            {
                foreach (ContactData user in users)
                {
                    //see if we have that username checked off for creation
                    if (hash.Contains(user.Username))
                    {
                        SecurityFlagsData securityFlags = new SecurityFlagsData(false, false);
                        string domain = "";
                        // The authenticating Windows domain is the host part of an LDAP path. If
                        // that comes out empty, or the search is not an LDAP path, the whole
                        // search string is used.
                        if (search.StartsWith("LDAP://"))
                        {
                            domain = ParseDomainFromLDAP(search);

                        }
                        if (domain == "")
                        {
                            domain = search;
                        }
                        securityFlags.AuthenticatingWindowsDomain = domain;
                        securityFlags.AuthType = AuthenticationType.WindowsDomain;
                        // The user is created in the administrator's own domain, with display name
                        // and username taken from the directory entry.
                        UserData u = new UserData(securityFlags, user.DisplayAs, user.Username, Global.CurrentUser.domain, string.Empty);
                        UserMailSettingsData mailSettings = new UserMailSettingsData();
                        mailSettings.UserContactInfo = user;
                        MailboxForwardList fwList = new MailboxForwardList(new string[0]);
                        // Default settings are copied into the new mailbox settings and forward
                        // list before anything is saved.
                        UserSettingsHelper.CopyDefaultUserSettings(ref mailSettings, ref fwList, userSettings);

                        // Each user is added, then given its forward list and mail settings. A
                        // failure in any step records the username and moves on to the next
                        // account, so j counts only fully set-up users.
                        try
                        {
                            RemoteWrapper.AddUser(Global.CurrentUser, Global.CurrentUser.domain, u);
                            RemoteWrapper.SetMailboxForwardList(Global.CurrentUser, u.EmailAddress, fwList);
                            RemoteWrapper.SetUsersMailSettings(Global.CurrentUser, u.EmailAddress, mailSettings);
                            j++;
                        }
                        catch (Exception x)
                        {
                            couldNotCreateUsers.Add(user.Username);
                            Utility.LogError(x, "Could not create user " + user.Username);
                        }
                    }
                }

                // The success message reports how many users were created and then lists any that
                // failed, one per line.
                ResultSuccess = string.Format(PageString("CreateUsersSuccess"), j.ToString());
                if (couldNotCreateUsers.Count > 0)
                {
                    StringBuilder userList = new StringBuilder();
                    userList.Append("<br/>" + PageString("CouldNotCreateUsers") + "<br/>");
                    foreach (string username in couldNotCreateUsers)
                        userList.Append(username + "<br/>");
                    ResultSuccess += userList.ToString();
                }

                // Refreshing the grid removes the newly created accounts, since they now appear in
                // the domain's user list.
                SearchAndDisplayUsers();
            }
            else
                ResultFailure = PageString("NoUserImport");
        }

        private void btnBack_Click(object sender, EventArgs e)
        {
            ShowAddForm();
        }

        /// <summary>
        /// Search mode shows the path entry and search button and hides the grid and its actions;
        /// HideAddForm sets exactly the opposite.
        /// </summary>
        private void ShowAddForm()
        {
            btnSearch.Visible = true;
            tblAdd.Visible = true;
            btnCreateUsers.Visible = false;
            btnBack.Visible = false;
            HyperGrid1.Visible = false;
        }

        private void HideAddForm()
        {
            btnSearch.Visible = false;
            tblAdd.Visible = false;
            btnCreateUsers.Visible = true;
            btnBack.Visible = true;
            HyperGrid1.Visible = true;
        }
        #endregion
    }
}
