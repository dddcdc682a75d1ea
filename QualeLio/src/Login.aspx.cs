/*
 * Runs the sign-in page. On first load it fills the language list from translation files and may
 * sign in automatically, first from email and password query values and then from a remembered
 * "settings" cookie; the two image buttons sign in from the text boxes on postback. Every path
 * goes through DoLoginInternal, which counts failures per client address in a cached loginattempts
 * object and calls the remote service through login. It then tries domain-completed forms of a
 * bare user name, checks licence, domain and account state, and sets Global.CurrentUser or
 * Global.CurrentAdmin before redirecting. Messages land in TheError, and DoLogin shows or hides
 * trTheError from that text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Runtime.Remoting;
using System.Threading;
using System.Web;
using System.Web.Caching;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using EvbeDex.Common;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.Web;
using EvbeDex.Web.Controls;
using EvbeDex.Web.Localization;
using EvbeDex.HyperControls;
using System.Text;

namespace QualeLio
{
    public class Login : QualeLio.HelperClasses.CustomPage
    {
        protected GlobalizedLabel Glbl1;
        protected GlobalizedLabel Glbl2;
        protected TextBox txtUserName;
        protected GlobalizedLabel Glbl3;
        protected TextBox txtPassword;
        protected GlobalizedLabel Glbl4;
        protected DropDownList LanguageList;
        protected ImageButton btnEnterClick;
        protected ButtonBarIcon LoginImageButton;
        protected ButtonBarIcon HelpImageButton;
        protected CheckBox chkAutoLogin;
        protected HtmlTableRow trTheError;
        protected Label TheError;

        /// <summary>
        /// Sets AllowEveryone on the CustomPage base and wires Page_Load before base.OnInit runs.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            this.AllowEveryone = true;
            this.Load += new System.EventHandler(this.Page_Load);
            base.OnInit(e);
        }
        /// <summary>
        /// Failure counter for one client address, stored in the page Cache under "LoginFor_" plus
        /// the address. It holds the number of failures and the UTC time of the latest one.
        /// </summary>
        [Serializable()]
        public class loginattempts
        {
            private int ticks = 0;
            private DateTime lastTick = DateTime.MinValue;

            public void Tick()
            {
                lastTick = DateTime.UtcNow;
                ticks++;
            }

            /// <summary>
            /// Blocks while count failures have been recorded and fewer than ts have passed since
            /// the last one; otherwise the counter resets to zero first. A fresh object has
            /// lastTick at DateTime.MinValue, so it never blocks. With a zero or negative ts the
            /// reset happens on every call and nothing is ever blocked.
            /// </summary>
            public bool Suspended(int count, TimeSpan ts)
            {
                if ((DateTime.UtcNow - lastTick) >= ts)
                    ticks = 0;

                if (ticks >= count)
                    return true;

                return false;
            }
        }
        #region Page Responding Methods
        /// <summary>
        /// Set only for query-string sign-in. It hides the not-found and service-unreachable
        /// messages; the empty-password, brute-force, licence and disabled messages ignore it.
        /// </summary>
        private bool suppressErrorMessage = false;

        protected void Page_Load(object sender, System.EventArgs e)
        {
            txtUserName.Focus();
            //this is not used due to cookielessness being compatible with cookies, and adding a noop means that the default submit button is always this button, so if we are using ie, let it work normally.
            if (Request.Browser.Browser.ToLower(CultureInfo.InvariantCulture) == "ie")
            {
                btnEnterClick.Width = Unit.Pixel(0);
                btnEnterClick.Height = Unit.Pixel(0);
            }
            string helpURL = HelperClasses.Utility.GetHelpURL();
            if (Request.Url.Host.IndexOf("127.0.0.1") >= 0 || Request.Url.Host.ToLowerInvariant().IndexOf("localhost") >= 0)
            {
                helpURL = helpURL.Replace("?p=USR&", "?");
                helpURL += "&page=LoginAdmin";
            }
            else
                helpURL += "&page=LoginUser";
            HelpImageButton.NavigateURL = helpURL;
            btnEnterClick.ImageUrl = EvbeDex.Web.WebPath.VirtualAppPath + "s.gif";

            // Everything below runs on first load only; postbacks reach DoLogin through the button
            // click handlers instead.
            if (!IsPostBack)
            {
                SetLanguageList();

                string autologinPass = Request["password"];
                string autologinEmail = Request["email"];
                string desiredLang = Request["lang"];

                // A lang value that matches no list item makes the SelectedValue assignment throw,
                // and the empty catch then skips saving the ten-year SelectedLanguage cookie.
                if (desiredLang != null && desiredLang.Length > 0)
                {
                    try
                    {
                        LanguageList.SelectedValue = desiredLang;

                        HttpCookie langCookie = new HttpCookie("SelectedLanguage", LanguageList.SelectedValue);
                        langCookie.Expires = System.DateTime.Now.AddYears(10);
                        Response.Cookies.Add(langCookie);
                    }
                    catch
                    {
                    }
                }
                // Query-string sign-in needs both values with 1 to 299 characters. After it
                // succeeds, a folder value of "opencomposewindow" opens the compose page; any
                // other value is compared case-insensitively with the user's remote folder names.
                if (autologinPass != null && autologinPass.Length > 0 && autologinPass.Length < 300 && autologinEmail != null && autologinEmail.Length > 0 && autologinEmail.Length < 300)
                {
                    suppressErrorMessage = true;
                    string desiredFolder = HttpUtility.UrlDecode(Request["folder"]) ;
                    DoLogin(autologinEmail, autologinPass, false);
                    TheError.Text = "";
                    if (desiredFolder != null)
                    {
                        desiredFolder = desiredFolder.ToLowerInvariant().Trim();
                        // Only a regular account gets the folder redirect, because DoLoginInternal
                        // leaves Global.CurrentUser null for system admins.
                        if (Global.CurrentUser != null && Global.CurrentUser != UserData.Empty)
                        {
                            if (desiredFolder == "opencomposewindow")
                                Response.Redirect("main/frmComposeInner.aspx", false);
                            else
                            {
                                Folder[] folders = HelperClasses.RemoteWrapper.ListFolders(Global.CurrentUser, autologinEmail);
                                foreach (Folder f in folders)
                                    if (f.Name.ToLowerInvariant() == desiredFolder)
                                        Response.Redirect(string.Format("main/{0}?folder=", HelperClasses.UserInformation.UsersMailPage) + desiredFolder, false);
                            }
                        }
                    }
                }

                try
                {
                    // Cookie sign-in runs unless the query holds autologin=false in any letter
                    // case, and it also runs after a query-string attempt.
                    if (Request.QueryString["autologin"] == null || Request.QueryString["autologin"].ToLowerInvariant() != "false")
                    {
                        HttpCookie myCookie = Request.Cookies["settings"];
                        if (myCookie != null && myCookie.Value != null && myCookie.Value != "" && myCookie.Value != "empty")
                        {
                            // Reverses what DoLoginInternal writes: first URL-decode, then
                            // DecodeFromBase64 with the same two arguments, which gives
                            // "name|password".
                            string myCookieValue = CryptographyHelper.DecodeFromBase64(0, 5280, HttpUtility.UrlDecode(myCookie.Value));
                            string[] myCookieValueParts = myCookieValue.Split('|');

                            // Exactly two parts are required, so a stored password that itself
                            // contains '|' gives three or more parts and is ignored. A failed
                            // cookie sign-in overwrites the cookie with "empty", which the check
                            // above treats as no cookie.
                            if (myCookieValueParts != null && myCookieValueParts.Length == 2)
                            {
                                DoLogin(myCookieValueParts[0], myCookieValueParts[1], true);
                                if (Global.CurrentUser == null || Global.CurrentUser == UserData.Empty)
                                    Response.Cookies["settings"].Value = "empty";
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    //this try loop should be used to keep the page from hanging if there is an error, do not remove or page will break if there is an error.
                }
            }
        }

        public void SetLanguageList()
        {
            SetLanguageList(null);
        }

        public void SetLanguageList(string sellang)
        {
            LanguageList.Items.Clear();
            DirectoryInfo dir = new DirectoryInfo(EvbeDex.Web.WebPath.PhysicalAppPath + "App_Data/Translations");
            FileInfo[] myFiles = dir.GetFiles("*.xml");
            SortedList userCodes = new SortedList(32);

            foreach (FileInfo f in myFiles)
            {
                string code = f.Name.Split('.')[0];
                string name = code, enname = code;
                try
                {
                    CultureInfo foundCulture = new CultureInfo(code);
                    name = foundCulture.NativeName;
                    name = foundCulture.DisplayName;
                    enname = foundCulture.EnglishName;
                }
                catch { }
                // The DisplayName read above is always replaced by the English name whenever the
                // two differ.
                if (name != enname)
                    name = enname;
                // The format uses only {0}, so the code never appears in the text; it is the
                // item's value.
                userCodes.Add(string.Format("{0}", name, code), new ListItem(string.Format("{0}", name, code), code));
            }
            bool defaultSet = false;
            // The browser-language entry (empty value) starts selected. It is deselected when a
            // non-empty SelectedLanguage cookie exists and sellang is null, or when sellang is
            // non-empty.
            ListItem theSetting = new ListItem(PageString("LanguageOfBrowser"), "");
            defaultSet = true;
            theSetting.Selected = true;
            try
            {
                if (sellang == null)
                {
                    HttpCookie langCookie;
                    langCookie = Request.Cookies["SelectedLanguage"];
                    if (langCookie != null && langCookie.Value.Trim().Length > 0)
                    {
                        defaultSet = false;
                        theSetting.Selected = false;
                    }
                }
                else if (sellang.Length > 0)
                {
                    defaultSet = false;
                    theSetting.Selected = false;
                }
            }
            catch { }
            LanguageList.Items.Add(theSetting);


            // With sellang null, the first item equal to the current UI culture's full name or
            // two-letter code is selected ("de-DE" matches "de-DE" or "de"); otherwise the item
            // whose value equals sellang is selected. The defaultSet flag ensures at most one item
            // gets selected.
            foreach (string key in userCodes.Keys)
            {
                ListItem cultureAdd = (ListItem)userCodes[key];
                if (sellang == null)
                {
                    if ((cultureAdd.Value == Thread.CurrentThread.CurrentUICulture.ToString() || cultureAdd.Value == Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName) && !defaultSet)
                    {
                        defaultSet = true;
                        cultureAdd.Selected = true;
                    }
                }
                else if (cultureAdd.Value == sellang)
                {
                    if (!defaultSet)
                    {
                        defaultSet = true;
                        cultureAdd.Selected = true;
                    }
                }
                LanguageList.Items.Add(cultureAdd);
            }
            // Re-read on every rebuild, so the checkbox text follows a language change made
            // through LanguageList_SelectedIndexChanged.
            chkAutoLogin.Text = PageString("RememberMe");
        }

        #endregion

        #region Login Logic Methods
        /// <summary>
        /// Signs in from the typed name, password and remember-me box.
        /// </summary>
        private void DoLogin()
        {
            DoLogin(this.txtUserName.Text, this.txtPassword.Text, this.chkAutoLogin.Checked);
        }

        /// <summary>
        /// Handles showing login errors themselves.
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <param name="rememberMe"></param>
        private void DoLogin(string username, string password, bool rememberMe)
        {
            // Whatever message DoLoginInternal left in TheError decides the error row's
            // visibility: non-empty shows it, empty hides it.
            DoLoginInternal(username, password, rememberMe);

            if (System.String.IsNullOrEmpty(this.TheError.Text))
                this.trTheError.Visible = false;
            else
                this.trTheError.Visible = true;
        }

        private void DoLoginInternal(string username, string password, bool rememberMe)
        {
            Session["NavigationSessionCurrent"] = null;
            try
            {
                // The chosen language is saved on every attempt, whether it succeeds or fails.
                HttpCookie langCookie = new HttpCookie("SelectedLanguage", LanguageList.SelectedValue);
                langCookie.Expires = System.DateTime.Now.AddYears(10);
                Response.Cookies.Add(langCookie);
            }
            catch { }

            // A missing or unparseable setting allows 10 tries, and any value below 1 becomes
            // 9999. The block time is in minutes and defaults to 5.
            int triesBeforeBlock = 0;
            if (!int.TryParse(System.Configuration.ConfigurationManager.AppSettings["Login.BruteForceDetection.TriesBeforeBlock"], out triesBeforeBlock))
                triesBeforeBlock = 10;
            if (triesBeforeBlock < 1)
                triesBeforeBlock = 9999;
            int bruteforceSuspension = 0;
            if (!int.TryParse(System.Configuration.ConfigurationManager.AppSettings["Login.BruteForceDetection.BlockTime"], out bruteforceSuspension))
                bruteforceSuspension = 5;

            // One counter per client address. Each failure re-inserts it with a 30-minute sliding
            // expiry, and a successful sign-in removes it.
            loginattempts attempts = Cache["LoginFor_" + Request.UserHostAddress] as loginattempts;
            if (attempts == null)
                attempts = new loginattempts();
            // Blocked requests return before Tick, so the block ends BlockTime minutes after the
            // failure that reached the limit. For example, with 10 tries and 5 minutes, the tenth
            // failure blocks every attempt for the next five minutes, and then the count restarts
            // at 0.
            if (attempts.Suspended(triesBeforeBlock, new System.TimeSpan(0, bruteforceSuspension, 0)))
            {
                this.TheError.Text = string.Format((string)PageString("ErrorBruteForceDetection"), bruteforceSuspension);
                return;
            }

            EvbeDex.ZallaLio.Remoting.UserData currentUser = null;
            bool isActivated = false;
            if (username.Length > 300) username = username.Substring(0, 300);
            try
            {
                // The licence state is fetched on each attempt and copied into Global.IsActivated.
                EvbeDex.ZallaLio.Remoting.LicenseData li = EvbeDex.ZallaLio.Remoting.RemoteServers.GetLicenseInfo();
                isActivated = li.isActivated;
                Global.IsActivated = isActivated;

                // An empty password counts as a failure without contacting the remote login.
                if (password.Length == 0)
                {
                    this.TheError.Text = (string)PageString("ErrorUsernameNotFound");
                    attempts.Tick();
                    Cache.Insert("LoginFor_" + Request.UserHostAddress, attempts, null, Cache.NoAbsoluteExpiration, new TimeSpan(0, 30, 0));
                    return;
                }

                currentUser = login(username, password);

                if (currentUser == UserData.Empty && username != "admin" && username.IndexOf("@") == -1)
                {
                    // Attempt to derive the domain from the URL
                    string domain = this.Page.Request.Url.Host.Replace("mail.", "").Replace("www.", "").Replace("email.", "");
                    currentUser = login(username + "@" + domain, password);
                }
                if (currentUser == UserData.Empty && username != "admin" && username.IndexOf("@") == -1)
                {
                    // Attempt to derive the domain from the URL
                    string[] hostParts = this.Page.Request.Url.Host.Split('.');
                    if (hostParts.Length > 1)
                    {
                        string host = String.Join(".", hostParts, hostParts.Length - 2, 2);
                        currentUser = login(username + "@" + host, password);
                    }
                    else
                        currentUser = login(username + "@" + this.Page.Request.Url.Host, password);
                }

                // A failed sign-in clears the password box and records the failure for this
                // address.
                if (currentUser == UserData.Empty)
                {
                    if (!suppressErrorMessage)
                        this.TheError.Text = (string)PageString("ErrorUsernameNotFound");
                    this.txtPassword.Text = "";
                    attempts.Tick();
                    Cache.Insert("LoginFor_" + Request.UserHostAddress, attempts, null, Cache.NoAbsoluteExpiration, new TimeSpan(0, 30, 0));
                    return;
                }

                // Without activation only system admins get in; this rejection and the disabled
                // checks below do not count as failures.
                if (!isActivated && (!currentUser.securityFlags.IsSystemAdmin))
                {
                    this.TheError.Text = (string)PageString("ErrorNotLicensed");
                    return;
                }

                // Regular accounts are refused when their domain is disabled, checked first, or
                // their own account is disabled. The account's animation setting is copied into
                // the session on the way.
                if (!currentUser.securityFlags.IsSystemAdmin)
                {
                    bool isPrimaryDomainAdmin = (HelperClasses.RemoteWrapper.GetPrimaryDomainAdmin(currentUser, currentUser.domain).EmailAddress.ToLowerInvariant() == currentUser.EmailAddress.ToLowerInvariant());
                    bool isDisabledDomain = !HelperClasses.UserCache.GetDomainSettings(currentUser, currentUser.domain).isEnabled;
                    UserMailSettingsData userSettings = HelperClasses.RemoteWrapper.GetUsersMailSettings(currentUser, currentUser.EmailAddress);
                    bool isDisabledUser = !userSettings.isEnabled;
                    Session["enableAnimations"] = userSettings.enableAnimations;

                    if (isDisabledDomain)
                    {
                        this.TheError.Text = (string)PageString("ErrorDomainDisabled");
                        return;
                    }
                    if (isDisabledUser)
                    {
                        this.TheError.Text = (string)PageString("ErrorUserAccountDisabled");
                        return;
                    }
                }
            }
            catch (SocketException)
            {
                if (!suppressErrorMessage)
                    this.TheError.Text = (string)PageString("ErrorCannotReachService");
                return;
            }
            catch (RemotingException)
            {
                if (!suppressErrorMessage)
                    this.TheError.Text = (string)PageString("ErrorCannotReachService");
                return;
            }

            // Exactly one of CurrentUser and CurrentAdmin is set, depending on the system-admin
            // flag.
            if (currentUser != UserData.Empty)
            {
                if (currentUser.securityFlags.IsSystemAdmin)
                {
                    Global.CurrentUser = null;
                    Global.CurrentAdmin = currentUser;
                }
                else
                {
                    Global.CurrentUser = currentUser;
                    Global.CurrentAdmin = null;
                }
                try
                {
                    // Remember-me stores "name|password", encoded and URL-encoded, in an HttpOnly
                    // ten-year cookie. Admins store the typed name, while users store the
                    // account's EmailAddress, which may be the domain-completed form, so cookie
                    // sign-in needs no fallback. Unchecked marks the cookie "empty".
                    if (rememberMe)
                    {
                        HttpCookie myCookie = new HttpCookie("settings");
                        string theCookie;
                        if (Global.CurrentAdmin != null)
                        {
                            theCookie = HttpUtility.UrlEncode(CryptographyHelper.EncodeToBase64(0, 5280, username + "|" + password));
                        }
                        else
                        {
                            theCookie = HttpUtility.UrlEncode(CryptographyHelper.EncodeToBase64(0, 5280, currentUser.EmailAddress + "|" + password));
                        }

                        myCookie.Value = theCookie;
                        myCookie.Expires = System.DateTime.Now.AddYears(10);
                        myCookie.HttpOnly = true;
                        this.Response.Cookies.Add(myCookie);
                    }
                    else
                        Response.Cookies["settings"].Value = "empty";
                }
                catch { }
                System.Web.HttpContext.Current.Session["Theme"] = HelperClasses.SkinHelper.GetTheme();
                Cache.Remove("LoginFor_" + Request.UserHostAddress);

                string message = "";
                // Only regular users are sent to the change-password wizard when the password
                // fails the strength rules. That redirect ends the response, unlike the ones
                // below, which pass false.
                bool passwordstrength = HelperClasses.PasswordStrength.CheckForPasswordRequirements(password, out message, true);
                if (Global.CurrentAdmin == null && !passwordstrength)
                {
                    Session["WeakPassword"] = true;
                    Response.Redirect(EvbeDex.Web.WebPath.VirtualAppPath + "Main/frmChangePasswordWizard.aspx");
                }
                else
                {
                    // RedirectURL is kept for later unless it contains "frmpreview".
                    if (Request.QueryString["RedirectURL"] != null && Request.QueryString["RedirectURL"].ToLowerInvariant().IndexOf("frmpreview") == -1)
                        Session["RedirectURL"] = Request.QueryString["RedirectURL"];
                    // Users go to the welcome wizard when its progress is 0 or less and the
                    // welcome has not been seen, and admins when the global progress is 1 or less.
                    // Everyone else goes to Default.aspx.
                    bool showLogin = true;
                    if (Global.CurrentUser != null && !Global.CurrentUser.securityFlags.IsSystemAdmin)
                    {
                        UserMailSettingsData mailSettings = HelperClasses.RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
                        if (mailSettings.welcomeWizardProgress <= 0 && !mailSettings.seenWelcome)
                        {
                            Response.Redirect(EvbeDex.Web.WebPath.VirtualAppPath + "Main/frmWelcome.aspx?unframed=true", false);
                            showLogin = false;
                        }
                    }
                    else if (Global.CurrentAdmin != null && Global.CurrentAdmin.securityFlags.IsSystemAdmin)
                    {
                        GlobalMailSettingsData mailSettings = HelperClasses.RemoteWrapper.GetGlobalMailSettings(Global.CurrentAdmin);
                        if (mailSettings.welcomeWizardProgress <= 1)
                        {
                            Response.Redirect(EvbeDex.Web.WebPath.VirtualAppPath + "SystemAdmin/frmWelcome.aspx?unframed=true", false);
                            showLogin = false;
                        }
                    }

                    if (showLogin)
                        Response.Redirect("Default.aspx", false);
                }
            }
            else
            {
                if (!suppressErrorMessage)
                    this.TheError.Text = (string)PageString("ErrorUsernameNotFound");
                attempts.Tick();
                Cache.Insert("LoginFor_" + Request.UserHostAddress, attempts, null, Cache.NoAbsoluteExpiration, new TimeSpan(0, 30, 0));
            }
        }

        /// <summary>
        /// The session string from InitializeSession is Base64; each decoded byte becomes one char
        /// of the key. Both credentials are encrypted with that key and sent together with the same
        /// session string.
        /// </summary>
        public static UserData login(string email, string password)
        {
            email = email.Trim();

            string result = RemoteMail.InitializeSession();
            byte[] keyBytes = Convert.FromBase64String(result);
            StringBuilder key = new StringBuilder();
            foreach (byte b in keyBytes)
                key.Append((char)b);

            byte[] encryptedUsername = Encrypt(key.ToString(), email);
            byte[] encryptedPassword = Encrypt(key.ToString(), password);

            UserData ud = RemoteMail.Login(result, encryptedUsername, encryptedPassword, true);
            // The animation setting is stored only when a result came back and an HTTP context
            // exists, so the method can also run outside a request.
            if(ud != null && HttpContext.Current != null)
                HttpContext.Current.Session["enableAnimations"] = ud.enableAnimations;
            return ud;
        }

        protected void btnEnterClick_Click(object sender, ImageClickEventArgs e)
        {
            DoLogin();
        }

        public static byte[] Encrypt(string key, string encryptStr)
        {
            return Encrypt(key, StringToBytes(encryptStr));
        }

        /// <summary>
        /// The key string's hash code seeds the Random that CryptographyHelper takes as its key, so
        /// equal key strings give equal encodings.
        /// </summary>
        public static byte[] Encrypt(string key, byte[] encryptBytes)
        {
            CryptographyHelper ch = new CryptographyHelper(0);
            Random kr = new Random(key.GetHashCode());
            ch.SetKey(ref kr);
            return ch.Encode(encryptBytes);
        }

        /// <summary>
        /// Keeps only the low 8 bits of each char: 'é' (U+00E9) becomes 0xE9, but 'Ł' (U+0141)
        /// becomes 0x41, the same as 'A'.
        /// </summary>
        public static byte[] StringToBytes(string s)
        {
            byte[] b = new byte[s.Length];
            for (int i = 0; i < s.Length; i++)
                b[i] = (byte)s[i];
            return b;
        }

        /// <summary>
        /// Inverse of StringToBytes for text whose chars are all below 256.
        /// </summary>
        public static string BytesToString(byte[] bytes)
        {
            string s = "";
            foreach (byte b in bytes)
                s += (char)b;
            return s;
        }
        #endregion

        protected void LoginImageButton_Click(object sender, EventArgs e)
        {
            DoLogin();
        }

        /// <summary>
        /// Switches the global language and translation dictionary, then rebuilds the list with the
        /// new value selected. Any failure is swallowed and the list stays as it was.
        /// </summary>
        protected void LanguageList_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                Global.SetLanguage(LanguageList.SelectedValue);
                Translation.CurrentTranslation = Translation.GetDictionary()[LanguageList.SelectedValue];
                SetLanguageList(LanguageList.SelectedValue);
            }
            catch
            { }
        }
    }
}
