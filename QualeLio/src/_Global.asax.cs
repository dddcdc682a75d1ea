/*
 * ASP.NET application class that sets up the web front end at startup and tracks per-session state
 * while it runs. Application_Start connects the remote mail, server and spool proxies, falling
 * back to the loopback address when testRemoting returns false. It then loads navigation, help
 * settings, skin versions and the report engine from App_Data and App_Themes, and starts the
 * background threads once ContentLoad has filled the Content_ fields. Session_Start and
 * Session_End keep a user count and a guid-keyed online-users dictionary, which the CurrentUser
 * and CurrentAdmin setters update on login. Application_BeginRequest sets the thread culture for
 * page requests, rewrites calendar paths and sets client caching for theme assets.
 */
using EvbeDex.Licensing;
using EvbeDex.ZallaLio.Remoting;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Hosting;
using System.Web.Security;
using System.Web.SessionState;
using System.Xml;

using QualeLio.HelperClasses;

using QualeLio.Reports;

using EvbeDex.Events;
using EvbeDex.HyperControls;
using EvbeDex.ReportEngine;
using EvbeDex.Standards;
using EvbeDex.Web;
using EvbeDex.Web.Controls;
using EvbeDex.Common;

using EvbeDex.Web.HttpHandlers;
using System.Timers;
using LoggedInUserInfo = QualeLio.HelperClasses.LoggedInUserInfo;


namespace QualeLio {
    public class Global : System.Web.HttpApplication {
        #region Data Members

        /// <summary>
        /// Thread handles are kept in fields so Application_End can abort them;
        /// CreateBackgroundThreads assigns all five.
        /// </summary>
        protected System.Threading.Thread StrayFileDeletionThread;
        protected System.Threading.Thread GCThread;
        protected System.Threading.Thread rssUpdateThread = null;
        protected System.Threading.Thread EventsUpdateThread = null;
        protected System.Threading.Thread webStatisticsUpdateThread = null;
        /// <summary>
        /// The Content_ values are defaults; ContentLoad overwrites each one it finds in
        /// App_Data\ContentSettings.xml, and ContentSave writes them all back.
        /// </summary>
        public static String Content_LiteUpgradeUrl = "http://www.vendor.example/";
        public static String Content_KeywordText = "Windows Mail Server";
        public static String Content_KeywordUrl = "http://www.vendor.example/";
        public static String Content_ProductUrl = "http://www.vendor.example/";
        public static String Content_CompanyText = "Example Vendor Corp";
        public static String Content_CompanyUrl = "http://www.vendor.example/";
        public static String Content_BaseHelpUrl = "http://help.vendor.example/mail/v5/";
        /// <summary>
        /// MinValue stands for no recorded update; ContentLoad also leaves MinValue here when the
        /// stored text fails to parse, because TryParse resets its out argument on failure.
        /// </summary>
        public static DateTime Content_LastUpdate = DateTime.MinValue;

        /// <summary>
        /// Shared by ContentLoad and ContentSave so a read and a write of ContentSettings.xml never
        /// overlap within this process.
        /// </summary>
        private static Object FileSettingsLocker = new Object();

        /// <summary>
        /// Count of live sessions, raised in Session_Start and lowered in Session_End through
        /// Interlocked so that concurrent session events don't lose updates.
        /// </summary>
        public static int UsersInWebMail = 0;
        /// <summary>The items of the maker's product-update feed (each titled with a version); empty until that feed is read.</summary>
        public static EvbeDex.Common.RSS.RSSItem[] RssItems = new EvbeDex.Common.RSS.RSSItem[0];
        /// <summary>
        /// Backing value for SystemDnsName; an empty or null value makes the getter fetch the host
        /// name again.
        /// </summary>
        protected static string _SystemDnsName = String.Empty;

        #endregion



        #region Static Public Methods

        /// <summary>
        /// Load Web Content Settings
        /// </summary>
        public static void ContentLoad() {
            // Holds the lowercased name of the last non-empty element opened, so a following text
            // node is matched to the setting it belongs to.
            string currentSetting = "";
            // Any failure while reading, such as a missing or malformed file, is swallowed,
            // leaving the fields with whatever values they already hold.
            lock (FileSettingsLocker) {
                try {
                    using (XmlReader r = XmlReader.Create(Path.Combine(WebPath.PhysicalAppPath, @"App_Data\") + @"ContentSettings.xml")) {
                        while (r.Read()) {
                            // Empty elements are skipped because they have no text node, so a
                            // stored empty value leaves the current default in place.
                            if (r.NodeType == XmlNodeType.Element && !r.IsEmptyElement) {
                                // Names are lowercased to match the case labels below; for
                                // example, Content_KeywordUrl becomes content_keywordurl.
                                currentSetting = r.Name.ToLowerInvariant();
                            }
                            else if (r.NodeType == XmlNodeType.Text && currentSetting != "") {
                                switch (currentSetting) {
                                    case "content_lastupdatedutc":
                                        // AssumeUniversal plus AdjustToUniversal treats a value
                                        // without a zone as UTC and keeps the result in UTC,
                                        // matching the "u" format ContentSave writes.
                                        DateTime.TryParse(r.Value, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out Content_LastUpdate);
                                        break;
                                    case "content_keywordurl":
                                        Content_KeywordUrl = r.Value;
                                        break;
                                    case "content_keywordtext":
                                        Content_KeywordText = r.Value;
                                        break;
                                    case "content_producturl":
                                        Content_ProductUrl = r.Value;
                                        break;
                                    case "content_companyurl":
                                        Content_CompanyUrl = r.Value;
                                        break;
                                    case "content_companytext":
                                        Content_CompanyText = r.Value;
                                        break;
                                    case "content_basehelpurl":
                                        Content_BaseHelpUrl = r.Value;
                                        break;
                                    case "content_liteupgradeurl":
                                        Content_LiteUpgradeUrl = r.Value;
                                        break;
                                }
                            }
                        }
                        // Explicit close before the using block disposes the reader; both release
                        // the file handle.
                        r.Close();
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Save Web Content Settings
        /// </summary>
        public static void ContentSave() {
            // Takes the same lock as ContentLoad, so a load never reads a half-written file from
            // this process.
            lock (FileSettingsLocker) {
                try {
                    // The XmlTextWriter recreates the file on each save, so only the elements
                    // written below remain, and ContentLoad reads back exactly these eight
                    // settings.
                    using (XmlTextWriter w = new XmlTextWriter(Path.Combine(WebPath.PhysicalAppPath, @"App_Data\") + @"ContentSettings.xml", Encoding.UTF8)) {
                        w.Formatting = Formatting.Indented;
                        w.WriteStartDocument();
                        w.WriteStartElement("SystemSettings");
                        w.WriteStartElement("GeneralSettings");
                        // The "u" format writes a sortable UTC form (yyyy-MM-dd HH:mm:ssZ), which
                        // ContentLoad parses back as universal time.
                        w.WriteElementString("Content_LastUpdatedUTC", Content_LastUpdate.ToString("u"));
                        w.WriteElementString("Content_KeywordUrl", Content_KeywordUrl);
                        w.WriteElementString("Content_KeywordText", Content_KeywordText);
                        w.WriteElementString("Content_ProductUrl", Content_ProductUrl);
                        w.WriteElementString("Content_CompanyUrl", Content_CompanyUrl);
                        w.WriteElementString("Content_CompanyText", Content_CompanyText);
                        w.WriteElementString("Content_BaseHelpUrl", Content_BaseHelpUrl);
                        w.WriteElementString("Content_LiteUpgradeUrl", Content_LiteUpgradeUrl);
                        w.WriteEndElement();
                        w.WriteEndElement();
                        w.WriteEndDocument();
                        w.Flush();
                        w.Close();
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Lazily fetches the host name from the remote global mail settings on first read and
        /// caches it in a static field shared by all requests.
        /// </summary>
        public static string SystemDnsName {
            get {
                if (_SystemDnsName == null || _SystemDnsName == String.Empty) {
                    // Uses the current session's user for the remote call, so the first read must
                    // occur inside a request that has a session.
                    _SystemDnsName = HelperClasses.RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser).hostName;
                }
                return _SystemDnsName;
            }
            set {
                _SystemDnsName = value;
            }
        }
        #endregion
        #region Helpers for users online page
        /// <summary>
        /// Maps each session guid (set in Session_Start) to the person using that session; every
        /// access goes through onlineUsersDictLockObj.
        /// </summary>
        static Dictionary<string, LoggedInUserInfo> onlineUsersDict = new Dictionary<string, LoggedInUserInfo>();
        static object onlineUsersDictLockObj = new object();
        /// <summary>
        /// Called from Session_Start; stores the session as anonymous with the client IP until a
        /// login replaces the entry, and ignores any failure.
        /// </summary>
        static void ReportNewSession(string guid) {
            // add new session
            try {
                lock (onlineUsersDictLockObj) {
                    onlineUsersDict[guid] =
                        new LoggedInUserInfo("anonymous", HttpContext.Current.Request.UserHostAddress, IsImpersonating);
                }
            }
            catch { }
        }
        /// <summary>
        /// Called from Session_End; removing a guid that is not present does nothing.
        /// </summary>
        static void ReportSessionEnd(string guid) {
            // session closed, remove this session from list            
            try {
                lock (onlineUsersDictLockObj) {
                    onlineUsersDict.Remove(guid);
                }
            }
            catch { }
        }
        /// <summary>
        /// Returns a copy of the entries taken under the lock, so callers can enumerate it while
        /// sessions keep starting and ending.
        /// </summary>
        public static List<LoggedInUserInfo> GetOnlineUsers() {
            List<LoggedInUserInfo> data = new List<LoggedInUserInfo>();
            // copy the online users to a new list
            lock (onlineUsersDictLockObj) {
                data = new List<LoggedInUserInfo>(onlineUsersDict.Values);
            }
            return data;
        }
        /// <summary>
        /// Overwrites the session's entry with the given label; CurrentUser passes the email
        /// address and CurrentAdmin passes "System Administrator".
        /// </summary>
        public static void ReportUserLogin(string guid, string email) {
            // user logged in, assign a user to session            
            try {
                lock (onlineUsersDictLockObj) {
                    onlineUsersDict[guid] =
                        new LoggedInUserInfo(email, HttpContext.Current.Request.UserHostAddress, IsImpersonating);
                }
            }
            catch {
            }
        }
        #endregion

        /// <summary>
        /// ContentLoad runs first so the Content_ fields are read from disk before any thread
        /// starts. Each thread is marked as a background thread so it does not keep the process
        /// alive on shutdown.
        /// </summary>
        private void CreateBackgroundThreads() {
            ContentLoad();

            StrayFileDeletionThread = new System.Threading.Thread(new ThreadStart(BackgroundThreads.CleanFiles));
            StrayFileDeletionThread.Name = "StrayFileDeletion";
            StrayFileDeletionThread.IsBackground = true;
            StrayFileDeletionThread.Start();

            GCThread = new System.Threading.Thread(new ThreadStart(BackgroundThreads.GarbageCollector));
            GCThread.Name = "GarbageCollect";
            GCThread.IsBackground = true;
            GCThread.Start();

            rssUpdateThread = new System.Threading.Thread(new ThreadStart(BackgroundThreads.RSSUpdateThread));
            rssUpdateThread.Name = "RSSBackgroundUpdates";
            rssUpdateThread.IsBackground = true;
            rssUpdateThread.Start();

            webStatisticsUpdateThread = new System.Threading.Thread(new ThreadStart(BackgroundThreads.UploadWebStatsToServiceThread));
            webStatisticsUpdateThread.Name = "WebStatistics";
            webStatisticsUpdateThread.IsBackground = true;
            webStatisticsUpdateThread.Start();

            EventsUpdateThread = new System.Threading.Thread(new ThreadStart(BackgroundThreads.EventsUpdateThread));
            EventsUpdateThread.Name = "EventsUpdateThread";
            EventsUpdateThread.IsBackground = true;
            EventsUpdateThread.Start();
        }

        #region Application Events

        /// <summary>
        /// Startup order matters: SetApplicationNameAndVersion must run before LoadReportEngine,
        /// which copies the product name and version it sets.
        /// </summary>
        protected void Application_Start(Object sender, EventArgs e) {
            // Default address the grid uses for its preview pane when there is nothing to show.
            HyperGrid.previewUrlDefault = WebPath.VirtualAppPath + "Main/frmEmptyPreview.aspx?noitems";

            SetApplicationNameAndVersion();

            // Register path to virtual directory
            HostingEnvironment.RegisterVirtualPathProvider(new SmarterVirtualPathProvider());

            // Check for a mail service address IP, in case not local
            string remoteAddress = ConfigurationManager.AppSettings["MailServiceAddress"];
            // All three remote proxies first point at the address from the MailServiceAddress app
            // setting.
            RemoteMail.Connect(remoteAddress);
            RemoteServers.Connect(remoteAddress);
            RemoteSpool.Connect(remoteAddress);

            // Try to use remoting on smartermail, but if it fails try local
            if (testRemoting() == false) {
                // When testRemoting returns false, all three proxies reconnect to the loopback
                // address.
                RemoteMail.Connect("127.0.0.1");
                RemoteServers.Connect("127.0.0.1");
                RemoteSpool.Connect("127.0.0.1");
            }


            // Navigation
            LoadNavigation();

            // WebSettings
            LoadWebSettings();

            // Skin settings
            LoadSkinVersions();

            // Unlike the thread and license steps below, failures in navigation, skin or report
            // loading are not caught here.
            LoadReportEngine();

            // Namespace prefix that ButtonBarIcon uses when it builds names.
            ButtonBarIcon.BaseNamespace = "QualeLio.";

            // Background threads
            try {
                CreateBackgroundThreads();
            }
            catch { }

            try {
                // Routes license activation messages to ActivationLogger, which forwards them to
                // the remote activation log.
                License.logDelegate += new ActivationLogDelegate(ActivationLogger);
            }
            catch {
            }

            // this is done so that the "smartermail.help.xml" file can use the <UserTypes> element
            // (otherwise this would need to be a dependency of EvbeDex.Web.NavigationSection)
            NavigationSection.GetUserType = delegate {
                // Help content picks its user type from whether an admin is stored in the current
                // session.
                return (Global.CurrentAdmin == null ? "User" : "Admin");
            };
        }

        /// <summary>
        /// Sets the application name and product version to be used from EvbeDex.Web.Controls.ProductNameAndVersion
        /// </summary>
        public static void SetApplicationNameAndVersion() {
            // Removes the HTML trademark entity so the product name can be used as plain text.
            ProductNameAndVersion.ProductNameResourceID = CustomMailPage.ShortApplicationFriendlyName.Replace("&#8482;", "");
            ProductNameAndVersion.ProductVersion = Assembly.GetExecutingAssembly().GetName(false).Version;

            // Version.ToString(4) gives all four parts, for example 5.0.1234.0, as the version
            // indicator for the common CSS handler.
            CommonCssHandler.ProductVersionIndicator = Assembly.GetExecutingAssembly().GetName(false).Version.ToString(4);
        }

        /// <summary>
        /// Writes an activation operation to the activation log
        /// </summary>
        /// <param name="operationLog"></param>
        public static void ActivationLogger(string operationLog) {
            // Logging failures are swallowed so activation never fails because of logging.
            try {
                RemoteWrapper.AddToActivationLog(operationLog);
            }
            catch {
            }
        }

        /// <summary>
        /// Tests for remoting connectivity
        /// </summary>
        /// <returns></returns>
        private static bool testRemoting() {
            // Sends a request with an empty UserData. It returns true only when the call throws
            // SessionTimeOutException, which the catch treats as proof that the remote end
            // answered. Any other exception, or no exception, returns false, and Application_Start
            // then reconnects to the loopback address.
            bool remotingFailed = false;

            try {
                RemoteWrapper.GetGlobalMailSettings(new UserData());    //< we expect a NotSecurityDomainAdmin exception unless a session timeout has triggered
            }
            catch (SessionTimeOutException) { // this is what we want!
                remotingFailed = true;
            }
            catch {
                remotingFailed = false;
            }

            return remotingFailed;
        }


        /// <summary>
        /// Kind of help shown; the numeric values are fixed explicitly.
        /// </summary>
        public enum HelpTypes { Full = 0, Specialized = 1, Custom = 2 };
        // convert string into enum type
        public Global.HelpTypes GetHelpType(string helpTypeStr) {
            // Matching ignores case; any unrecognised value, including an empty string, maps to
            // Full. A null argument throws, which LoadWebSettings catches.
            switch (helpTypeStr.ToLowerInvariant()) {
                case "full":
                    return Global.HelpTypes.Full;
                case "specialized":
                    return Global.HelpTypes.Specialized;
                case "custom":
                    return Global.HelpTypes.Custom;
                default:
                    return Global.HelpTypes.Full;
            }
        }

        /// <summary>
        /// Help type per audience: system admins (_SA), domain admins (_DA) and users (_U).
        /// LoadWebSettings resets them to Full before reading the file.
        /// </summary>
        public static Global.HelpTypes HelpType_SA = Global.HelpTypes.Full;
        public static Global.HelpTypes HelpType_DA = Global.HelpTypes.Full;
        public static Global.HelpTypes HelpType_U = Global.HelpTypes.Full;
        public static string HelpURL = "";

        /// <summary>
        /// Writes the default settings file: Specialized help for all three audiences and an empty
        /// help URL. The stream overwrites any existing file.
        /// </summary>
        public void CreateWebSettings(string path) {
            using (StreamWriter sw = new StreamWriter(path)) {
                sw.Write("<?xml version=\"1.0\" encoding=\"utf-8\" ?> \r\n" +
                    "<webSettings>\r\n" +
                    "\t<helpType_SystemAdmin>Specialized</helpType_SystemAdmin>\r\n" +
                    "\t<helpType_DomainAdmin>Specialized</helpType_DomainAdmin>\r\n" +
                    "\t<helpType_User>Specialized</helpType_User>\r\n" +
                    "\t<helpUrl></helpUrl>" +
                    "\r\n</webSettings>");
            }
        }

        /// <summary>
        /// Reads App_Data\WebSettings.xml, creating it with defaults first if it is missing, into
        /// the static help fields.
        /// </summary>
        public void LoadWebSettings() {
            XmlTextReader r = null;
            try {
                // PhysicalAppPath is joined with a backslash here, unlike the other loaders, which
                // append straight to it.
                string helpSettingsFile = String.Format(@"{0}\App_Data\WebSettings.xml", EvbeDex.Web.WebPath.PhysicalAppPath);

                // On a first run, the created file sets all three help types to Specialized, not
                // the Full defaults used in code.
                if (!File.Exists(helpSettingsFile))
                    CreateWebSettings(helpSettingsFile);

                r = new XmlTextReader(helpSettingsFile);
                // Disables resolution of external resources such as DTDs referenced by the file.
                r.XmlResolver = null;
                string currentSetting = "";
                // Defaults are reset before parsing, so a setting missing from the file, or an
                // error partway through, leaves Full and an empty URL.
                HelpType_SA = Global.HelpTypes.Full;
                HelpType_DA = Global.HelpTypes.Full;
                HelpType_U = Global.HelpTypes.Full;
                HelpURL = "";
                while (r.Read()) {
                    if (r.NodeType == XmlNodeType.Element) {
                        // Element names keep their original case and are lowercased in the switch;
                        // helpType_User and HELPTYPE_USER both match.
                        currentSetting = r.Name;
                    }
                    else if (r.NodeType == XmlNodeType.Text) {
                        switch (currentSetting.ToLowerInvariant()) {
                            case "helptype_systemadmin":
                                HelpType_SA = GetHelpType(r.Value);
                                break;
                            case "helptype_domainadmin":
                                HelpType_DA = GetHelpType(r.Value);
                                break;
                            case "helptype_user":
                                HelpType_U = GetHelpType(r.Value);
                                break;
                            case "helpurl":
                                // An empty helpUrl element produces no text node, so HelpURL stays
                                // empty.
                                HelpURL = r.Value;
                                break;
                        }
                    }
                }
            }
            catch { }
            finally {
                // Runs on both success and failure so the file handle is released; all read errors
                // are already swallowed by the catch.
                if (r != null) r.Close();
            }
        }

        /// <summary>
        /// Maps a lowercased theme folder name to its skin version, 5 or 4.
        /// </summary>
        public static Dictionary<string, int> SkinVersions = new Dictionary<string, int>();
        public static void LoadSkinVersions() {
            // Cleared first so themes removed from disk drop out on reload; the dictionary is
            // replaced in place, without a lock.
            SkinVersions.Clear();
            string[] directories = Directory.GetDirectories(WebPath.PhysicalAppPath + @"App_Themes\");
            foreach (string directory in directories) {
                // Takes the last path segment; for example, ...\App_Themes\Blue gives "blue".
                string directoryName = directory.Substring(directory.LastIndexOf('\\') + 1);
                // A SkinV5.txt marker file in the theme folder marks version 5; every other theme
                // is recorded as 4.
                if (File.Exists(Path.Combine(directory, "SkinV5.txt")))
                    SkinVersions[directoryName.ToLowerInvariant()] = 5;
                else
                    SkinVersions[directoryName.ToLowerInvariant()] = 4;
            }
        }

        /// <summary>
        /// Loads the report engine
        /// </summary>
        private static void LoadReportEngine() {
            // Both directories must be set first, because every config path below is built from
            // ConfigDirectory.
            ReportingEngine.TemporaryDirectory = WebPath.PhysicalAppPath + @"App_Data\Temp\";
            ReportingEngine.ConfigDirectory = WebPath.PhysicalAppPath + @"App_Data\Definitions\";
            // Create the required event hook that will identify what data to return when needed.
            ReportingEngine.OnQueryData += new EventHandler<ReportQueryEventArgs>(ReportQuery.ReportEngine_OnQueryData);

            //load the color wheel
            ReportingEngine.AddColorWheel(ReportingEngine.ConfigDirectory + @"Config\Colors.xml");

            // Load the data item settings
            ReportingEngine.AddDataItems(ReportingEngine.ConfigDirectory + @"Config\DataItems.xml");

            // Load the global default data item settings
            ReportingEngine.AddGlobalDefaults(ReportingEngine.ConfigDirectory + @"Config\DataDefaults.xml");

            // Maintains the list of available reports that can be created.  Individual reports can also be loaded by calling AddReportFromConfig()
            ReportingEngine.AddReportFromConfig(ReportingEngine.ConfigDirectory + "XmlFilesToLoad.txt");

            // Default to the current file version, which is based on the publish version 
            ReportingEngine.ProductName = ProductNameAndVersion.ProductNameResourceID;
            // Copies the values SetApplicationNameAndVersion set earlier during startup.
            ReportingEngine.ProductVersion = ProductNameAndVersion.ProductVersion;
        }

        /// <summary>
        /// Rebuilds NavigationSection.Navigation from two pipe-separated files: Navigation.txt
        /// gives "User" entries and AdminNavigation.txt gives "Admin" entries. An admin entry with
        /// the same script name replaces the user entry.
        /// </summary>
        public static void LoadNavigation() {
            NavigationSection.Navigation.Clear();

            // A missing or unreadable file throws out of this method; only per-line parse errors
            // are swallowed.
            using (StreamReader sr = new StreamReader(WebPath.PhysicalAppPath + @"App_Data\Navigation\Navigation.txt")) {
                while (sr.Peek() != -1) {
                    // Every space and tab is removed, including those inside fields, so a value
                    // like "My Frame" becomes "MyFrame".
                    string lineText = sr.ReadLine().Trim().Replace(" ", "").Replace("\t", "");
                    // Blank lines and lines starting with // are comments and are skipped.
                    if (lineText.Length > 0 && !lineText.StartsWith("//")) {
                        try {
                            // Field order is script|frame|requirements|resource; for example,
                            // a|b|c|d gives script a, frame b, requirements c and resource d.
                            // Lines with fewer than four fields throw IndexOutOfRangeException and
                            // are skipped by the catch.
                            string[] values = lineText.Split('|');
                            string script = values[0];
                            string requirementsMet = values[2];
                            string userLevelRequired = "User";
                            string frame = values[1];
                            string resource = values[3];

                            if (script.ToLowerInvariant() == "splitter") {
                                NavigationSection splitter = new NavigationSection(true, userLevelRequired);
                                // Each splitter gets a unique key from a new Guid, so any number
                                // of splitters can coexist, while other entries are keyed by
                                // script name.
                                NavigationSection.Navigation["Splitter" + Guid.NewGuid().ToString("n")] = splitter;
                            }
                            else {
                                NavigationSection navSection = new NavigationSection(frame, script, userLevelRequired, requirementsMet, resource);
                                // Keys are lowercased script names, so a later line for the same
                                // script, in any case, replaces the earlier one.
                                NavigationSection.Navigation[script.ToLowerInvariant()] = navSection;
                            }
                        }
                        catch {
                        }
                    }
                }
            }
            // Same format as Navigation.txt, but entries require the Admin level.
            using (StreamReader sr = new StreamReader(WebPath.PhysicalAppPath + @"App_Data\Navigation\AdminNavigation.txt")) {
                while (sr.Peek() != -1) {
                    string lineText = sr.ReadLine().Trim().Replace(" ", "").Replace("\t", "");
                    if (lineText.Length > 0 && !lineText.StartsWith("//")) {
                        try {
                            string[] values = lineText.Split('|');
                            string script = values[0];
                            string requirementsMet = values[2];
                            string userLevelRequired = "Admin";
                            string frame = values[1];
                            string resource = values[3];

                            if (script.ToLowerInvariant() == "splitter") {
                                NavigationSection splitter = new NavigationSection(true, userLevelRequired);
                                NavigationSection.Navigation["Splitter" + Guid.NewGuid().ToString("n")] = splitter;
                            }
                            else {
                                NavigationSection navSection = new NavigationSection(frame, script, userLevelRequired, requirementsMet, resource);
                                NavigationSection.Navigation[script.ToLowerInvariant()] = navSection;
                            }
                        }
                        catch {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets up per-session state: the animation flag, the user count, a refreshed product name,
        /// and a guid that links the session to the online-users dictionary.
        /// </summary>
        protected void Session_Start(Object sender, EventArgs e) {
            // The resource manager is fetched here, and the local is not used afterwards in this
            // method.
            ResourceManager mrm = ResourceManager.MRM;

            Session["enableAnimations"] = true;

            Interlocked.Increment(ref UsersInWebMail);

            // Only socket errors are ignored, so a failed connection does not block the session;
            // other exceptions propagate.
            try {
                CustomMailPage.RefreshApplicationFriendlyName();
            }
            catch (SocketException) {
            }

            // The guid is stored in the session so that Session_End and the login setters can find
            // this session's entry later.
            string guid = Guid.NewGuid().ToString();
            Session["guid"] = guid;

            // record new session
            ReportNewSession(guid);
        }
        #endregion
        #region Member Properties
        /// <summary>
        /// Gets if the person is currently impersonating a user
        /// </summary>
        public static bool IsImpersonating {
            // True only when both an admin and a separate user are stored in the session, meaning
            // an admin is acting as another user.
            get {
                if (HttpContext.Current.Session["--CurrentAdmin--"] != null && HttpContext.Current.Session["--CurrentUser--"] != null)
                    return true;
                else return false;
            }
        }
        /// <summary>
        /// Set and get current user
        /// </summary>
        public static UserData CurrentUser {
            // Falls back to the admin when no user is set, so a system admin logged in without
            // impersonating is returned as the current user.
            get {
                object obj = HttpContext.Current.Session["--CurrentUser--"];
                if (obj == null) {
                    if (CurrentAdmin != null)
                        return CurrentAdmin;
                    return null;
                }
                return (UserData)obj;
            }
            // A system admin is stored only in the admin slot, and the user slot is cleared. Any
            // other user goes in the user slot, and the admin slot is kept, which is what makes
            // IsImpersonating true.
            set {
                // we're just setting the admin since we don't want systemadmins to be reset accidentally.
                if (value != null && value.securityFlags.IsSystemAdmin) {
                    HttpContext.Current.Session["--CurrentUser--"] = null;
                    CurrentAdmin = value;
                }
                else {
                    // A user without a session string inherits the admin's one, so remote calls
                    // made while impersonating reuse the admin's session.
                    if (value != null && CurrentAdmin != null && value.sessionStr == null)
                        value.sessionStr = CurrentAdmin.sessionStr;
                    HttpContext.Current.Session["--CurrentUser--"] = value;

                    // Record the login for ReportUserLogin
                    try {
                        if (value != null) {
                            // Relies on the guid set in Session_Start; any failure while reporting
                            // is ignored, so the assignment still takes effect.
                            string guid = (string)HttpContext.Current.Session["guid"];
                            ReportUserLogin(guid, value.EmailAddress);
                        }
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Returns null when the session holds no admin.
        /// </summary>
        public static UserData CurrentAdmin {
            get {
                if (HttpContext.Current.Session["--CurrentAdmin--"] == null)
                    return null;
                return (UserData)HttpContext.Current.Session["--CurrentAdmin--"];
            }
            set {
                // Assigning null removes the admin but does not touch the online-users entry.
                HttpContext.Current.Session["--CurrentAdmin--"] = value;

                // Record the login for ReportUserLogin
                try {
                    if (value != null) {
                        string guid = (string)HttpContext.Current.Session["guid"];
                        // Online-user listings show admins under this fixed label instead of an
                        // email address.
                        ReportUserLogin(guid, "System Administrator");
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Loads the current user's address book the first time it is requested and caches it in
        /// the session. Later calls return the cached copy until UserAddressBook is set again.
        /// </summary>
        public static HelperClasses.Contacts.AddressBook GetUserAddressBook() {
            if (HttpContext.Current.Session["--CurrentUserAddressBook--"] == null) {
                // Uses CurrentUser, which falls back to the admin; with neither set, this throws
                // NullReferenceException.
                UserAddressBook = HelperClasses.Contacts.AddressBook.LoadUserAB(CurrentUser.EmailAddress);
            }
            return (HelperClasses.Contacts.AddressBook)HttpContext.Current.Session["--CurrentUserAddressBook--"];
        }

        /// <summary>
        /// Write-only setter; assigning null clears the cache, so the next GetUserAddressBook
        /// reloads it.
        /// </summary>
        public static HelperClasses.Contacts.AddressBook UserAddressBook {
            set {
                HttpContext.Current.Session["--CurrentUserAddressBook--"] = value;
            }
        }

        /// <summary>
        /// Unlike the user book, this is loaded again on every read, using the current user's
        /// domain.
        /// </summary>
        public static HelperClasses.Contacts.AddressBook DomainAddressBook {
            get {
                return HelperClasses.Contacts.AddressBook.LoadDomainAB(CurrentUser.domain);
            }
        }

        // tells us if the product is activated or not
        protected static bool _IsActivated = false;
        /// <summary>
        /// Setting the flag also refreshes the product name, which can depend on activation state.
        /// </summary>
        public static bool IsActivated {
            get {
                return _IsActivated;
            }
            set {
                _IsActivated = value;
                CustomMailPage.RefreshApplicationFriendlyName();
            }

        }

        #endregion
        #region Language Selection Stuff
        /// <summary>
        /// Picks the culture from the browser and the SelectedLanguage cookie.
        /// </summary>
        public static void SetLanguage() {
            SetLanguage(null);
        }
        /// <summary>
        /// A non-null cooklang takes the place of the cookie; an empty one leaves the browser
        /// language in force.
        /// </summary>
        public static void SetLanguage(string cooklang) {
            string language = "";

            // The "resourcetest" thread slot starts as "false" on every call, so test modes never
            // carry over from an earlier request on the same thread.
            Thread.SetData(Thread.GetNamedDataSlot("resourcetest"), "false");

            try {
                if (HttpContext.Current.Request.UserLanguages != null) {
                    // Uses only the first browser language and drops any quality part; for
                    // example, "fr-CA;q=0.8" gives "fr-CA".
                    language = HttpContext.Current.Request.UserLanguages[0].Split(';')[0];

                    if (language.ToLowerInvariant().EndsWith("-test")) {
                        // Strips the five-character suffix; for example, "en-US-test" becomes
                        // "en-US" and switches resources to test mode.
                        language = language.Substring(0, language.Length - 5);
                        Thread.SetData(Thread.GetNamedDataSlot("resourcetest"), "test");
                    }
                    // The suffix is checked on the already-trimmed value, so "xx-test-tags" ends
                    // in tag mode with "-test" still attached.
                    if (language.ToLowerInvariant().EndsWith("-tags")) {
                        language = language.Substring(0, language.Length - 5);
                        Thread.SetData(Thread.GetNamedDataSlot("resourcetest"), "showtags");
                    }

                    // The cookie and cooklang are consulted only when the browser sent at least
                    // one language.
                    try {
                        if (cooklang == null) {
                            HttpCookie cook = HttpContext.Current.Request.Cookies["SelectedLanguage"];
                            if (cook != null && cook.Value.Length > 0) {
                                language = cook.Value;
                            }
                        }
                        else {
                            if (cooklang.Length > 0) {
                                language = cooklang;
                            }
                        }
                    }
                    catch { }

                    // CurrentCulture changes only inside this branch; a request with no browser
                    // languages keeps the thread's existing culture.
                    Thread.CurrentThread.CurrentCulture = GetSpecificCulture(language);
                }
            }
            catch { }
            try {
                // The UI culture is set even when no language was found. If the specific culture
                // fails, the neutral part is tried; for example, "xx-YY" falls back to "xx".
                Thread.CurrentThread.CurrentUICulture = GetSpecificCulture(language);
            }
            catch {
                try {
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo(language.Split('-')[0]);
                }
                catch { }
            }
        }

        #endregion

        /// <summary>
        /// For .aspx and .asmx requests, this sets the thread culture and rewrites calendar paths
        /// to the real pages. For other files under app_themes, it sets client caching.
        /// </summary>
        protected void Application_BeginRequest(Object sender, EventArgs e) {
            HttpContext context = HttpContext.Current;
            string currentURL = context.Request.Url.AbsolutePath;
            if (IsPage(currentURL)) {
                SetLanguage();

                // CALENDAR REWRITE PATH
                if (currentURL.IndexOf("Main/Calendar/_vti_bin/lists.asmx") >= 0) {
                    string newURL = WebPath.VirtualAppPath + "Services/svcCalendar.asmx";
                    context.RewritePath(newURL, false);
                }
                else if (currentURL.IndexOf("Main/Calendar/_vti_bin/") >= 0) {
                    string newURL = currentURL.Replace("Main/Calendar/_vti_bin/", "Services/");
                    context.RewritePath(newURL, false);
                }
                else if (currentURL.IndexOf("Main/Calendar/calendar/EditForm.aspx") >= 0) {
                    string newURL = WebPath.VirtualAppPath + "Main/Calendar/frmOverview.aspx";
                    context.RewritePath(newURL, false);
                }
                else if (currentURL.IndexOf("Main/Calendar/contacts/EditForm.aspx") >= 0) {
                    string newURL = WebPath.VirtualAppPath + "Main/frmContacts.aspx";
                    context.RewritePath(newURL, false);
                }
                else if (currentURL.IndexOf("Main/Calendar/domaincontacts/EditForm.aspx") >= 0) {
                    string newURL = WebPath.VirtualAppPath + "Main/frmGAL.aspx";
                    context.RewritePath(newURL, false);
                }

            }
            else {
                // Lowercased so that the folder name and extension checks ignore case.
                currentURL = currentURL.ToLowerInvariant();
                if (currentURL.IndexOf("app_themes") != -1) {
                    if (currentURL.EndsWith("gif") || currentURL.EndsWith("css") || currentURL.EndsWith("png")) {
                        HttpCachePolicy c = Response.Cache;
                        c.SetCacheability(HttpCacheability.Private);
                        // Theme images and styles may be cached privately by the browser for seven
                        // days from now.
                        c.SetExpires(DateTime.Now.Add(new TimeSpan(7, 0, 0, 0)));
                    }
                }
            }
        }
        /// <summary>
        /// Returns true if the path is a page
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private bool IsPage(string path) {
            // A path shorter than five characters cannot end in ".aspx", and null counts as not a
            // page.
            if (path == null || path.Length < 5)
                return false;
            string extension = path.Substring(path.Length - 5);
            if (String.Compare(".aspx", extension, true, CultureInfo.InvariantCulture) == 0 || String.Compare(".asmx", extension, true, CultureInfo.InvariantCulture) == 0)
                return true;
            return false;
        }


        /// <summary>
        /// Because .net is stupid and can't do it, this makes a culture info from a language string.
        /// </summary>
        /// <param name="lang">Language ID to make culture info from</param>
        /// <returns></returns>
        protected static CultureInfo GetSpecificCulture(string lang) {
            // Tries a specific culture first; if the name is rejected, it is used as given.
            try {
                return CultureInfo.CreateSpecificCulture(lang);
            }
            catch (ArgumentException) {
                return new CultureInfo(lang);
            }
        }

        protected void Application_Error(Object sender, EventArgs e) {
            try {
                // The inner exception is taken because the cause of an unhandled page error is
                // usually wrapped inside it.
                Exception lastError = Server.GetLastError().InnerException;
                HelperClasses.Utility.LogError(lastError, "Application Error");

                // A session timeout sends the browser to the login page, with the requested URL
                // encoded as RedirectUrl so the user can return after logging in.
                if (lastError is SessionTimeOutException) {
                    string url = WebPath.VirtualAppPath + "login.aspx?RedirectUrl=" + HttpUtility.UrlEncode(Request.Url.ToString());
                    Response.Redirect(url);
                }
                else {
                    // Other errors are kept in application state under LastError plus the
                    // upper-cased path, one slot per path, each overwriting the last.
                    Application["LastError" + Request.Url.AbsolutePath.ToUpper()] = lastError;
                }
            }
            catch {
            }
        }

        /// <summary>
        /// Lowers the user count and removes this session's online-users entry using the guid saved
        /// in Session_Start.
        /// </summary>
        protected void Session_End(Object sender, EventArgs e) {
            Interlocked.Decrement(ref UsersInWebMail);

            // record the end of session
            try {
                string guid = (string)Session["guid"];
                ReportSessionEnd(guid);
            }
            catch { }
        }

        /// <summary>
        /// Aborts the stray-file, GC, statistics and RSS threads. Each abort sits in its own try,
        /// so one failure does not stop the others.
        /// </summary>
        protected void Application_End(Object sender, EventArgs e) {
            try {
                StrayFileDeletionThread.Abort();
            }
            catch {
            }

            try {
                GCThread.Abort();
            }
            catch {
            }

            try {
                webStatisticsUpdateThread.Abort();
            }
            catch {
            }

            try {
                rssUpdateThread.Abort();
            }
            catch {
            }
        }

    }
}
