namespace QualeLio.SystemAdmin {
    using System;
    using System.IO;
    using System.Net;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using EvbeDex.Common;
    using EvbeDex.Web;
    using EvbeDex.Web.Controls;
    using EvbeDex.ZallaLio.Remoting;
    using QualeLio.HelperClasses;

    /// <summary>
    /// Adds a domain (name, folder, IP and ports, and its primary administrator), or with "domain" edits that
    /// domain's IP, ports, features and limits; frmDomains' add button and its rows' edit links lead here, and the page returns there
    /// after saving. A domain is added as svcDomainAdmin.AddDomain adds one: the domain, the system's new user
    /// defaults, the primary administrator with them, then the domain's settings with the IP and ports given; an
    /// administrator that cannot be added takes the domain away again.
    /// </summary>
    public class frmDomain : CustomPage {
        protected ButtonBarIcon SaveButton;
        protected ButtonBarIcon CancelButton;
        protected ButtonBarIcon RenameButton;
        protected TextBox txtDomainName;
        protected Label lblDomainName;
        protected TextBox txtPath;
        protected Label lblPath;
        protected TextBox txtIP;
        protected TextBox txtSmtpPort;
        protected TextBox txtAltSmtpPort;
        protected TextBox txtPopPort;
        protected TextBox txtImapPort;
        protected TextBox txtLdapPort;
        protected HtmlTableRow trAdminUserName;
        protected HtmlTableRow trAdminPassword;
        protected TextBox txtAdminUserName;
        protected TextBox txtAdminPassword;
        protected HtmlTable tblSettings;
        protected CheckBox chkShowListMenu;
        protected CheckBox chkShowDomainAliasMenu;
        protected CheckBox chkShowContentFilteringMenu;
        protected CheckBox chkShowSpamMenu;
        protected CheckBox chkShowUserReports;
        protected CheckBox chkShowDomainReports;
        protected CheckBox chkEnablePopRetrieval;
        protected CheckBox chkEnableDomainKeySigning;
        protected CheckBox chkSharedCalendars;
        protected CheckBox chkSharedContacts;
        protected CheckBox chkSharedFolders;
        protected CheckBox chkSharedNotes;
        protected CheckBox chkSharedTasks;
        protected CheckBox chkSharedGlobalAddressList;
        protected CheckBox chkActiveDirectoryIntegration;
        protected TextBox txtMaxUsers;
        protected TextBox txtMaxAliases;
        protected TextBox txtMaxLists;
        protected TextBox txtMaxDomainSize;
        protected TextBox txtMaxMessageSize;
        protected TextBox txtMaxRecipients;

        /// <summary>The domain edited; empty when adding one.</summary>
        private string DomainName {
            get { return Request.QueryString["domain"] ?? ""; }
        }

        protected void Page_Load(object sender, EventArgs e) {
            this.Title = GlobalString("@Domains");
            bool adding = DomainName == "";
            txtDomainName.Visible = txtPath.Visible = trAdminUserName.Visible = trAdminPassword.Visible = adding;
            lblDomainName.Visible = lblPath.Visible = RenameButton.Visible = tblSettings.Visible = !adding;
            RenameButton.NavigateURL = "frmRenameDomain.aspx?domain=" + Server.UrlEncode(DomainName) + "&ReturnPath=" + Server.UrlEncode(WebPath.VirtualAppPath + "SystemAdmin/frmDomain.aspx");

            if (IsPostBack)
                return;
            if (adding) {
                // the system's domain defaults; the alternate SMTP port only where new domains get one
                GlobalMailSettingsData gms = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);
                ShowPorts(gms.defaultSmtpPort, gms.defaultAltSmtpPortEnabled ? gms.defaultAltSmtpPort : 0, gms.defaultPopPort, gms.defaultImapPort, gms.LDAP_Port);
                txtDomainName.Focus();
            }
            else {
                DomainData domain = RemoteWrapper.GetDomain(Global.CurrentUser, DomainName);
                DomainSettingsData ds = RemoteWrapper.GetDomainSettings(Global.CurrentUser, DomainName);
                lblDomainName.Text = Server.HtmlEncode(domain.name);
                lblPath.Text = Server.HtmlEncode(domain.path);
                txtIP.Text = ds.serverIP;
                ShowPorts(ds.smtpPort, ds.altSmtpPortEnabled ? ds.altSmtpPort : 0, ds.popPort, ds.imapPort, ds.LDAP_Port);
                chkShowListMenu.Checked = ds.showListMenu;
                chkShowDomainAliasMenu.Checked = ds.showDomainAliasMenu;
                chkShowContentFilteringMenu.Checked = ds.showContentFilteringMenu;
                chkShowSpamMenu.Checked = ds.showSpamMenu;
                chkShowUserReports.Checked = ds.showUserReports;
                chkShowDomainReports.Checked = ds.showDomainReports;
                chkEnablePopRetrieval.Checked = ds.enablePopRetrieval;
                chkEnableDomainKeySigning.Checked = ds.enableDomainKeySigning;
                chkSharedCalendars.Checked = ds.sharedCalendars;
                chkSharedContacts.Checked = ds.sharedContacts;
                chkSharedFolders.Checked = ds.sharedFolders;
                chkSharedNotes.Checked = ds.sharedNotes;
                chkSharedTasks.Checked = ds.sharedTasks;
                chkSharedGlobalAddressList.Checked = ds.sharedGlobalAddressList;
                chkActiveDirectoryIntegration.Checked = ds.ActiveDirectoryIntegration;
                txtMaxUsers.Text = ds.maxUsers.ToString();
                txtMaxAliases.Text = ds.maxAliases.ToString();
                txtMaxLists.Text = ds.maxLists.ToString();
                // the domain's size is kept in KB and shown in MB, as svcDomainAdmin.AddDomain takes it
                txtMaxDomainSize.Text = (ds.maxSize / 1024).ToString();
                txtMaxMessageSize.Text = ds.maxMessageSize.ToString();
                txtMaxRecipients.Text = ds.maxRecipients.ToString();
            }
        }

        private void ShowPorts(int smtp, int altSmtp, int pop, int imap, int ldap) {
            txtSmtpPort.Text = smtp.ToString();
            txtAltSmtpPort.Text = altSmtp > 0 ? altSmtp.ToString() : "";
            txtPopPort.Text = pop.ToString();
            txtImapPort.Text = imap.ToString();
            txtLdapPort.Text = ldap.ToString();
        }

        /// <summary>Reads a port field into port; an empty optional field is 0. False (and the page's message) for anything else.</summary>
        private bool ReadPort(TextBox field, bool optional, out int port) {
            string text = field.Text.Trim();
            port = 0;
            if (optional && text == "")
                return true;
            if (int.TryParse(text, out port) && port > 0 && port <= 65535)
                return true;
            this.ResultFailure = PageString("ErrorBadPort");
            return false;
        }

        /// <summary>Reads a limit field (0 for none) into limit. False (and the page's message) for anything but a number of 0 or more.</summary>
        private bool ReadLimit(TextBox field, out int limit) {
            if (int.TryParse(field.Text.Trim(), out limit) && limit >= 0)
                return true;
            this.ResultFailure = PageString("ErrorBadLimit");
            return false;
        }

        /// <summary>Sets the domain's features and limits from the page; false (and the page's message) for a limit that is not one.</summary>
        private bool ReadSettings(DomainSettingsData ds) {
            int size;
            if (!ReadLimit(txtMaxUsers, out ds.maxUsers) || !ReadLimit(txtMaxAliases, out ds.maxAliases) || !ReadLimit(txtMaxLists, out ds.maxLists)
                || !ReadLimit(txtMaxDomainSize, out size) || !ReadLimit(txtMaxMessageSize, out ds.maxMessageSize) || !ReadLimit(txtMaxRecipients, out ds.maxRecipients))
                return false;
            // MB to KB; a size too large for KB is the largest, as svcDomainAdmin.AddDomain sets it
            ds.maxSize = size > int.MaxValue / 1024 ? int.MaxValue : size * 1024;
            ds.showListMenu = chkShowListMenu.Checked;
            ds.showDomainAliasMenu = chkShowDomainAliasMenu.Checked;
            ds.showContentFilteringMenu = chkShowContentFilteringMenu.Checked;
            ds.showSpamMenu = chkShowSpamMenu.Checked;
            ds.showUserReports = chkShowUserReports.Checked;
            ds.showDomainReports = chkShowDomainReports.Checked;
            ds.enablePopRetrieval = chkEnablePopRetrieval.Checked;
            ds.enableDomainKeySigning = chkEnableDomainKeySigning.Checked;
            ds.sharedCalendars = chkSharedCalendars.Checked;
            ds.sharedContacts = chkSharedContacts.Checked;
            ds.sharedFolders = chkSharedFolders.Checked;
            ds.sharedNotes = chkSharedNotes.Checked;
            ds.sharedTasks = chkSharedTasks.Checked;
            ds.sharedGlobalAddressList = chkSharedGlobalAddressList.Checked;
            ds.ActiveDirectoryIntegration = chkActiveDirectoryIntegration.Checked;
            return true;
        }

        protected void SaveButton_Click(object sender, EventArgs e) {
            IPAddress address;
            if (!IPAddress.TryParse(txtIP.Text.Trim(), out address)) {
                this.ResultFailure = PageString("ErrorBadIP");
                return;
            }
            int smtp, altSmtp, pop, imap, ldap;
            if (!ReadPort(txtSmtpPort, false, out smtp) || !ReadPort(txtAltSmtpPort, true, out altSmtp) || !ReadPort(txtPopPort, false, out pop)
                || !ReadPort(txtImapPort, false, out imap) || !ReadPort(txtLdapPort, false, out ldap))
                return;

            string domainName = DomainName;
            DomainSettingsData ds;
            if (domainName == "") {
                domainName = txtDomainName.Text.Trim().ToLowerInvariant();
                ds = AddDomain(domainName);
                if (ds == null)
                    return;
            }
            else {
                ds = RemoteWrapper.GetDomainSettings(Global.CurrentUser, domainName);
                if (!ReadSettings(ds))
                    return;
            }

            // the service listens on the IP and ports it is given
            ds.serverIP = address.ToString();
            ds.smtpPort = smtp;
            ds.altSmtpPortEnabled = altSmtp > 0;
            ds.altSmtpPort = altSmtp;
            ds.popPort = pop;
            ds.imapPort = imap;
            ds.LDAP_Port = ldap;
            try {
                RemoteWrapper.SetDomainSettings(Global.CurrentUser, domainName, ds);
            }
            catch (Exception ex) {
                Utility.LogError(ex, "Failed to save the settings of the domain " + domainName);
                this.ResultFailure = PageString("ErrorSaveFailed");
                return;
            }
            // the domain list's totals are counted again
            Cache.Remove("SystemAdminQuickStats");
            Response.Redirect(WebPath.VirtualAppPath + "SystemAdmin/frmDomains.aspx");
        }

        /// <summary>
        /// Adds the domain and its primary administrator; gives the domain's settings, or null with the page's
        /// message when the domain or its administrator is refused.
        /// </summary>
        private DomainSettingsData AddDomain(string domainName) {
            string adminName = txtAdminUserName.Text.Trim();
            if (adminName.Contains("@"))
                adminName = adminName.Substring(0, adminName.IndexOf('@'));
            string password = txtAdminPassword.Text;
            if (!Parser.VerifyEmail("bob@" + domainName)) {
                this.ResultFailure = PageString("ErrorBadDomainName");
                return null;
            }
            if (adminName == "" || password == "") {
                this.ResultFailure = PageString("ErrorNoAdministrator");
                return null;
            }

            string path = txtPath.Text.Trim();
            if (path == "")
                path = RemoteWrapper.GetDefaultDomainPath(Global.CurrentUser, domainName);
            string conflictName, conflictPath;
            if (Utility.IsProtectedFolder(path) || Utility.IsFolderInUse(Global.CurrentUser, path, domainName, out conflictName, out conflictPath)) {
                this.ResultFailure = PageString("ErrorBadPath");
                return null;
            }

            try {
                RemoteWrapper.AddDomain(Global.CurrentUser, new DomainData(domainName, path));
            }
            catch (SystemLimitExceededException) {
                // the licence's number of domains (one while unlicensed)
                this.ResultFailure = PageString("NoMoreDomains");
                return null;
            }
            catch (Exception ex) {
                Utility.LogError(ex, "Failed to add the domain " + domainName);
                this.ResultFailure = PageString("ErrorAddFailed");
                return null;
            }

            UserSettings defaults = new UserSettings();
            try {
                defaults = UserSettingsHelper.GetSystemNewUserDefaults(Global.CurrentUser);
                RemoteWrapper.UpdateDomain(Global.CurrentUser, domainName, defaults);
            }
            catch { }

            string address = adminName + "@" + domainName;
            try {
                UserData admin = new UserData();
                admin.userName = adminName;
                admin.password = password;
                admin.securityFlags.IsDomainAdmin = true;
                admin.securityFlags.AuthenticatingWindowsDomain = defaults.WindowsDomainName;
                admin.securityFlags.AuthType = defaults.AuthType;
                admin.enablePopRetrieval = defaults.enablePopRetrieval;
                RemoteWrapper.AddUser(Global.CurrentUser, domainName, admin);

                MailboxForwardList forwards = RemoteWrapper.GetMailboxForwardList(Global.CurrentUser, address);
                UserMailSettingsData settings = RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, address);
                ContactData contact = new ContactData();
                contact.DisplayAs = adminName;
                settings.UserContactInfo = contact;
                UserSettingsHelper.CopyDefaultUserSettings(ref settings, ref forwards, defaults);
                RemoteWrapper.SetUsersMailSettings(Global.CurrentUser, address, settings);
                RemoteWrapper.SetMailboxForwardList(Global.CurrentUser, address, forwards);
                RemoteWrapper.SetPrimaryDomainAdmin(Global.CurrentUser, domainName, adminName);
            }
            catch (Exception ex) {
                Utility.LogError(ex, "Failed to add the primary administrator of the domain " + domainName);
                this.ResultFailure = PageString("ErrorAddAdministratorFailed");
                try {
                    RemoteWrapper.DeleteDomain(Global.CurrentUser, domainName, true);
                }
                catch { }
                return null;
            }

            // the store gives a new domain the system's domain defaults
            return RemoteWrapper.GetDomainSettings(Global.CurrentUser, domainName);
        }
    }
}
