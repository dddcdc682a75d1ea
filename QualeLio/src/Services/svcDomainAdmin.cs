namespace QualeLio.Services
{
    using System;
    using System.Collections.Generic;
    using System.Collections;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Web;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Security.Cryptography;

    using EvbeDex.Web;
    using EvbeDex.Common;
    using EvbeDex.ZallaLio.DomainKeys;
    using EvbeDex.ZallaLio.Remoting;
    using QualeLio.HelperClasses;

    /// <summary>
    /// These attributes publish the class as an ASMX web service conforming to WS-I Basic Profile
    /// 1.1, and ToolboxItem(false) keeps it out of the designer toolbox. Each public method marked
    /// WebMethod becomes one SOAP operation. Its parameters and the nested result structs below are
    /// serialized by the framework, so the public fields of those structs form the wire format that
    /// callers see.
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class svcDomainAdmin : System.Web.Services.WebService
    {
        /// <summary>
        /// Flat result used by GetDomainDefaults and GetDomainSettings. The two size fields are in
        /// MB, obtained by integer division of the stored values by 1024. MaxMessageSize and the
        /// count limits are passed through without conversion. When login, permission or the lookup
        /// fails, the numeric fields keep their zero defaults and the strings stay null, so callers
        /// must check Result before trusting any other field.
        /// </summary>
        public struct DomainSettingsResult
        {
            /// <summary>
            /// False whenever a method in this service reports a failure; each failing branch sets
            /// it together with a negative ResultCode and a Message.
            /// </summary>
            public bool Result;
            /// <summary>
            /// 0 on success. Across this service, -1 means the credentials were rejected and -20
            /// means either a login lockout or missing rights. Codes from -2 to -9 mean different
            /// things in different methods, so a code has to be read together with the method that
            /// returned it.
            /// </summary>
            public int ResultCode;
            /// <summary>
            /// Empty on success. Otherwise it holds a readable explanation, and a few methods (the
            /// two key methods and the settings step of AddDomain and AddDomainEx) append the full
            /// exception text.
            /// </summary>
            public string Message;
            /// <summary>
            /// Filled only by GetDomainSettings, from the domain's stored serverIP.
            /// GetDomainDefaults does not assign it, so it stays null in that result.
            /// </summary>
            public string ServerIP;
            /// <summary>
            /// GetDomainSettings puts the domain's folder here, taken from a separate GetDomain
            /// lookup. GetDomainDefaults puts the server's root mail path here instead.
            /// </summary>
            public string Path;
            /// <summary>
            /// Ports are copied unchanged from the stored settings or global defaults, with no
            /// range check in either reader.
            /// </summary>
            public int ImapPort;
            public int PopPort;
            public int SmtpPort;
            public int MaxAliases;
            public int MaxDomainAliases;
            public int MaxLists;
            /// <summary>
            /// Stored size divided by 1024 with the remainder dropped. AddDomain and UpdateDomain
            /// do the reverse multiplication when writing, so a value written as 500 MB reads back
            /// as 500.
            /// </summary>
            public int MaxDomainSizeInMB;
            public int MaxDomainUsers;
            /// <summary>
            /// Also derived by integer division by 1024, from the mailbox size limit. No method in
            /// this service writes that limit through this struct's MB form.
            /// </summary>
            public int MaxMailboxSizeInMB;
            public int MaxMessageSize;
            public int MaxRecipients;
            public bool ShowDomainAliasMenu;
            public bool ShowContentFilteringMenu;
            public bool ShowSpamMenu;
            public bool ShowStatsMenu;
            public bool ShowListMenu;
            public bool RequireSmtpAuthentication;
            /// <summary>
            /// GetDomainSettings returns the stored value. GetDomainDefaults returns a fixed
            /// literal instead of reading a global setting.
            /// </summary>
            public string ListCommandAddress;
        }

        /// <summary>
        /// Returned by GetDomainInfo. Apart from the three status fields it carries only the
        /// domain's folder path.
        /// </summary>
        public struct DomainInfoResult
        {
            public bool Result;
            public int ResultCode;
            public string Message;
            /// <summary>
            /// Null on any failure, because it is assigned only after GetDomain succeeds.
            /// </summary>
            public string Path;
        }

        /// <summary>
        /// Status-only result returned by most methods that change state. Callers read Result and
        /// ResultCode and, on failure, Message.
        /// </summary>
        public struct GenericResult
        {
            public bool Result;
            public int ResultCode;
            public string Message;
        }

        /// <summary>
        /// Returned by GetRequestedDomainDefaults and GetRequestedDomainSettings. settingValues is
        /// built from an ArrayList after the login checks, so on a failure it holds whatever
        /// entries had been collected before the error, which is usually none.
        /// </summary>
        public struct SettingsRequestResult
        {
            public bool Result;
            public int ResultCode;
            public string Message;
            /// <summary>
            /// Entries appear in the order the names were requested. Each is the lower-cased name,
            /// '=', then the value's string form.
            /// </summary>
            public string[] settingValues;
        }

        /// <summary>
        /// Returned by GetPrimaryDomainAdmin. PrimaryAdmin is preset to an empty string, so callers
        /// never see null there even when the lookup fails.
        /// </summary>
        public struct PrimaryDomainAdminResult
        {
            public bool Result;
            public int ResultCode;
            public string Message;
            /// <summary>
            /// The admin's userName exactly as the server returns it, not combined with the domain.
            /// </summary>
            public string PrimaryAdmin;
        }

        /// <summary>
        /// Returned by GetAllDomains. The names are copied in the order ListDomains returns them.
        /// </summary>
        public struct DomainListResult
        {
            public bool Result;
            public int ResultCode;
            public string Message;
            /// <summary>
            /// Names are not trimmed or lower-cased on the way out.
            /// </summary>
            public string[] DomainNames;
        }

        /// <summary>
        /// Filled by GetDomainCounts from a single GetDomain lookup. When it fails, every count
        /// stays 0, so a zero here means nothing unless Result is true.
        /// </summary>
        public struct DomainCountInfoResult
        {
            public bool Result;
            public int ResultCode;
            public string Message;
            public int Users;
            public int MailingLists;
            public int Aliases;
            /// <summary>
            /// Copied from the domain's Size with no unit conversion in this service, unlike the MB
            /// fields of DomainSettingsResult.
            /// </summary>
            public long Size;
        }

        /// <summary>
        /// One entry in GetAllDomainStatistics. The two byte counters for traffic are converted
        /// from kilobytes by multiplying by 1024. BytesSize is the disk usage exactly as reported.
        /// A counter stays 0 when the matching statistic or disk entry is missing for that domain.
        /// </summary>
        public struct DomainStatInfo
        {
            /// <summary>
            /// Keeps the spelling from the domain list, while the dictionary key used to build the
            /// entry is trimmed and lower-cased.
            /// </summary>
            public string DomainName;
            public long MessagesReceived;
            public long MessagesSent;
            public long BytesReceived;
            public long BytesSent;
            /// <summary>
            /// Disk space copied as reported by the disk-usage call, with no multiply, unlike
            /// BytesReceived and BytesSent.
            /// </summary>
            public long BytesSize;
        }

        /// <summary>
        /// Totals for one domain from GetDomainStatistics. It uses the same units as
        /// DomainStatInfo: traffic bytes are KB times 1024, and disk size is as reported.
        /// </summary>
        public struct StatInfoResult
        {
            public bool Result;
            public int ResultCode;
            public string Message;
            public long MessagesReceived;
            public long MessagesSent;
            public long BytesReceived;
            public long BytesSent;
            public long BytesSize;
        }

        /// <summary>
        /// Stats is assigned only at the end of the successful path. It stays null, not empty,
        /// after a login, permission or remote failure.
        /// </summary>
        public struct AllDomainStatResult
        {
            public bool Result;
            public int ResultCode;
            public string Message;
            /// <summary>
            /// An empty domain list still produces an empty array here, because finalStats.ToArray
            /// runs whenever the remote calls succeed.
            /// </summary>
            public DomainStatInfo[] Stats;
        }

        /// <summary>
        /// Carries PEM text produced by PemHelper from GenerateDomainKeysCert, or the stored values
        /// from GetDomainKeysCert, together with the selector.
        /// </summary>
        public struct DomainKeyResult
        {
            public bool Result;
            public int ResultCode;
            public string Message;

            /// <summary>
            /// PEM text of the RSA private key. GenerateDomainKeysCert fills it before saving, so
            /// it is present even when that save fails.
            /// </summary>
            public string privateKey;
            public string publicKey;

            /// <summary>
            /// Returned exactly as given to or stored by the generate method, with no
            /// normalization.
            /// </summary>
            public string selector;
        }

        /// <summary>
        /// Serializable copy of one forwarding block: its server-assigned ID, its target address
        /// and its list of domains.
        /// </summary>
        public struct DomainForwardBlockInfo
        {
            /// <summary>
            /// A block returned with the default 0 and a null targetAddress means the by-address
            /// lookup found nothing. The lookup methods use -1 internally only as a not-found
            /// marker.
            /// </summary>
            public int blockID;
            public string targetAddress;
            /// <summary>
            /// The array is assigned directly from the server data in both lookup paths.
            /// </summary>
            public string[] domains;
        }

        /// <summary>
        /// Returned by the two single-block lookups. The nested struct starts with default values
        /// and is filled only when a block is found.
        /// </summary>
        public struct DomainForwardBlockInfoResult
        {
            public bool Result;
            public int ResultCode;
            public string Message;
            /// <summary>
            /// Because this is a struct field, the methods set its members in place on r without
            /// creating a separate object.
            /// </summary>
            public DomainForwardBlockInfo domainForwardBlock;
        }

        /// <summary>
        /// Returned by GetDomainForwarding, with one element per block the server lists.
        /// </summary>
        public struct DomainForwardInfoResult
        {
            public bool Result;
            public int ResultCode;
            public string Message;
            /// <summary>
            /// Null on failure, because the array is created only after GetDomainForwarding
            /// succeeds.
            /// </summary>
            public DomainForwardBlockInfo[] blocks;
        }

        /// <summary>
        /// Creates a domain with explicit limits and menu flags, then adds a primary domain admin,
        /// then saves the settings. Codes: -1 and -20 from login, -7 for a negative limit, -8 for a
        /// protected path, -9 for a path already in use, -5 if building the settings throws, -6
        /// when the domain limit is reached, -2 for any other creation failure, -4 when admin setup
        /// fails (the domain is then removed), and -3 when the settings cannot be saved (the domain
        /// is kept).
        /// </summary>
        [WebMethod(Description = "Creates a new domain in the specified folder")]
        public GenericResult AddDomain(
        string AuthUserName,
        string AuthPassword,
        string DomainName,
        string Path,
        string PrimaryDomainAdminUserName,
        string PrimaryDomainAdminPassword,
        string PrimaryDomainAdminFirstName,
        string PrimaryDomainAdminLastName,
        string IP,
        int ImapPort,
        int PopPort,
        int SmtpPort,
        int MaxAliases,
        int MaxDomainSizeInMB,
        int MaxDomainUsers,
        int MaxMailboxSizeInMB,
        int MaxMessageSize,
        int MaxRecipients,
        int MaxDomainAliases,
        int MaxLists,
        bool ShowDomainAliasMenu,
        bool ShowContentFilteringMenu,
        bool ShowSpamMenu,
        bool ShowStatsMenu,
        bool RequireSmtpAuthentication,
        bool ShowListMenu,
        string ListCommandAddress)
        {
            // r starts as success, and each failing branch overwrites all three fields. A returned
            // ResultCode of 0 therefore means no step reported a failure, although the swallowed
            // default-loading steps may still have failed.
            GenericResult r = new GenericResult();
            r.Message = "";
            r.ResultCode = 0;
            r.Result = true;

            // Declared outside the try so the later SetDomainSettings call can use it. Every path
            // that leaves that try without assigning it returns first, which satisfies the
            // compiler's definite-assignment rule.
            DomainSettingsData ds;

            //attempt to log in
            UserData a = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);

            //make sure we logged in
            if (a == null)
            {
                // A null login result means the caller is temporarily locked out after repeated
                // attempts. It shares code -20 with the permission failure.
                r.ResultCode = -20;
                r.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                r.Result = false;
                return r;
            }
            else if (a == UserData.Empty)
            {
                // UserData.Empty marks credentials that were rejected, as opposed to the lockout
                // case above.
                r.ResultCode = -1;
                r.Message = "Failed to log in.";
                r.Result = false;
                return r;
            }
            else if (a.securityFlags.IsSystemAdmin == false)
            {
                r.ResultCode = -20;
                r.Message = "Invalid Permissions.";
                r.Result = false;
                return r;
            }

            // Covers validation and building ds. The explicit checks inside return their own codes
            // before reaching the catch, and anything else that throws here ends as -5 while no
            // domain exists yet, so there is nothing to undo.
            try
            {
                // Negative maxima are rejected before anything is created. The mailbox size is not
                // checked here.
                if (MaxAliases < 0 ||
                    MaxDomainSizeInMB < 0 ||
                    MaxMessageSize < 0 ||
                    MaxRecipients < 0 ||
                    MaxDomainUsers < 0 ||
                    MaxDomainAliases < 0 ||
                    MaxLists < 0)
                {
                    // This is checked before the path checks, so a request with both a negative
                    // limit and a bad path gets -7, not -8 or -9.
                    r.ResultCode = -7;
                    r.Message = "A negative number was given for a maximum value setting.";
                    r.Result = false;
                    return r;
                }

                //if protected folder abort
                if (Utility.IsProtectedFolder(Path))
                {
                    // The protected-path check comes before the in-use check, so a path that is
                    // both protected and in use reports -8.
                    r.ResultCode = -8;
                    r.Message = String.Format("The path \"{0}\" is a protected path.  Please choose another path to store the domain.", Path);
                    r.Result = false;
                    return r;
                }

                //if conflicting folder abort
                string conflictName, conflictPath;
                // This reports the domain and path already using the folder so the message can
                // name them.
                if (Utility.IsFolderInUse(a, Path, DomainName, out conflictName, out conflictPath))
                {
                    r.ResultCode = -9;
                    r.Message = String.Format("The path \"{0}\" conflicts with the path \"{1}\" which is currently in use by the domain \"{2}\".  Please choose another path to store the domain.", Path, conflictPath, conflictName);
                    r.Result = false;
                    return r;
                }
                
                // Starts from the DomainSettingsData constructor's defaults. The global copy below
                // and the argument copy after it both write onto this same object.
                ds = new DomainSettingsData();

                // Server-wide defaults are copied in first, and any failure to read them is
                // ignored. The domain is then created with whatever defaults DomainSettingsData
                // starts with for these fields.
                try
                {
                    // Only these thirteen fields come from the global defaults here. Limits,
                    // ports, IP and menu flags come from the arguments further down, and any field
                    // named in neither place keeps its constructor value.
                    GlobalMailSettingsData gms = RemoteWrapper.GetGlobalMailSettings(a); ;
                    ds.altSmtpPort = gms.defaultAltSmtpPort;
                    ds.bypassForwardBlackList = gms.defaultBypassForwardBlackList;
                    ds.LDAP_Port = gms.LDAP_Port;
                    ds.LDAP_DisallowOptOut = gms.LDAP_DisallowOptOut;
                    ds.restrictedEvents = gms.defaultRestrictedEvents;
                    ds.sharedCalendars = gms.defaultSharedCal;
                    ds.sharedContacts = gms.defaultSharedContact;
                    ds.sharedFolders = gms.defaultSharedFolder;
                    ds.sharedNotes = gms.defaultSharedNotes;
                    ds.sharedTasks = gms.defaultSharedTasks;
                    ds.showUserReports = gms.defaultShowUserReports;
                    ds.showDomainReports = gms.defaultShowDomainReports;
                    ds.sharedGlobalAddressList = gms.defaultSharedGAL;
                }
                catch { }

                // The caller's explicit values are applied after the global defaults, so they
                // always win for the fields listed here.
                ds.serverIP = IP;
                // Ports are not range-checked in this method; whatever int the caller sends is
                // placed in the settings.
                ds.imapPort = ImapPort;
                ds.popPort = PopPort;
                ds.smtpPort = SmtpPort;
                ds.maxAliases = MaxAliases;
                // The size is given in MB and stored as MB times 1024. For example, 500 MB is
                // stored as 512,000.
                ds.maxSize = MaxDomainSizeInMB * 1024; //display units to base units
                // An int overflow in the MB-to-base-unit multiply wraps negative, and this clamps
                // it to the largest int. For example, 2,097,152 MB times 1024 is 2^31, which wraps
                // to -2,147,483,648 and is then set to 2,147,483,647. Negative inputs were already
                // rejected above.
                if (ds.maxSize < 0)
                    ds.maxSize = Int32.MaxValue;
                // User, message-size and recipient limits are stored as given, with no unit
                // conversion, unlike the domain size above.
                ds.maxUsers = MaxDomainUsers;
                ds.maxMessageSize = MaxMessageSize;
                ds.maxRecipients = MaxRecipients;
                ds.showContentFilteringMenu = ShowContentFilteringMenu;
                ds.showSpamMenu = ShowSpamMenu;
                ds.maxDomainAliases = MaxDomainAliases;
                ds.showDomainAliasMenu = ShowDomainAliasMenu;
                ds.requireSmtpAuthentication = RequireSmtpAuthentication;
                ds.showListMenu = ShowListMenu;
                ds.maxLists = MaxLists;
                ds.listCommandAddress = ListCommandAddress.Split('@')[0];
            }
            catch (Exception)
            {
                // The exception is not included in the message, so a caller cannot tell which
                // setting was rejected.
                r.ResultCode = -5;
                r.Message = "One or more of the settings you have specified is invalid.";
                r.Result = false;
                return r;
            }

            // The steps run in a fixed order: create the domain, create the primary admin, then
            // apply the settings. Each step runs only if the previous one succeeded, as tracked by
            // domainCreated.
            bool domainCreated = false;
            try
            {
                // The DomainData constructor gets the raw name and path. If it or AddDomain
                // rejects them, one of the catch blocks below sets the code and domainCreated
                // stays false.
                DomainData dd = new DomainData(DomainName, Path);
                RemoteWrapper.AddDomain(a, dd);
                domainCreated = true;
            }
            catch (EvbeDex.ZallaLio.Remoting.SystemLimitExceededException)
            {
                // SystemLimitExceededException must be caught before the general Exception clause.
                // C# rejects a specific catch placed after a more general one, and moving it would
                // fold -6 into -2.
                r.ResultCode = -6;
                r.Message = "Failed to create '" + DomainName + "'. The maximum number of domains allowed has been reached.";
                r.Result = false;
            }
            catch (Exception)
            {
                // Any other failure leaves domainCreated false, so the admin and settings blocks
                // below are both skipped and -2 is returned.
                r.ResultCode = -2;
                r.Message = "Failed to create '" + DomainName + "'";
                r.Result = false;
            }

            if (domainCreated)
            {
                // adus supplies the admin's Windows domain, POP retrieval flag and authentication
                // type, and it is the source of the default mail settings copied below.
                UserSettings adus = new UserSettings();

                // Failure to load or apply the new-user defaults is ignored. In that case adus
                // stays as the freshly constructed UserSettings, and the admin is created from its
                // values.
                try
                {
                    // If GetSystemNewUserDefaults throws, adus keeps the empty instance. If only
                    // the UpdateDomain call after it throws, adus already holds the loaded
                    // defaults and they are still used for the admin.
                    adus = UserSettingsHelper.GetSystemNewUserDefaults(a);
                    RemoteWrapper.UpdateDomain(a, DomainName, adus);
                    
                }
                catch { }

                //now add the primary domain admin
                try
                {
                    UserData pda = new UserData();
                    // pdaUser serves both as the user name and as the local part for the full
                    // address used in the later lookups.
                    string pdaUser = PrimaryDomainAdminUserName;
                    // When the name contains '@', every occurrence of "@" followed by what
                    // Parser.StripDomain returns for that name is removed. The domain given in the
                    // name is not compared with DomainName.
                    if (PrimaryDomainAdminUserName.Contains("@"))
                        pdaUser = PrimaryDomainAdminUserName.Replace("@" + Parser.StripDomain(PrimaryDomainAdminUserName), "");
                    pda.userName = pdaUser;
                    pda.password = PrimaryDomainAdminPassword;
                    // Trim removes the separating space when either name part is empty. For
                    // example, "" and "Smith" give "Smith".
                    pda.fullName = (PrimaryDomainAdminFirstName + " " + PrimaryDomainAdminLastName).Trim();
                    // These three fields come from adus, so they reflect the system's new-user
                    // defaults or, when loading them failed, an empty UserSettings.
                    pda.securityFlags.AuthenticatingWindowsDomain = adus.WindowsDomainName;
                    pda.enablePopRetrieval = adus.enablePopRetrieval;
                    pda.securityFlags.AuthType = adus.AuthType;

                    // The user must exist before its forward list and mail settings can be read
                    // back and changed below.
                    RemoteWrapper.AddUser(a, DomainName, pda);

                    // The address is rebuilt as pdaUser + "@" + DomainName. The lookups therefore
                    // target the user just created, whatever domain the caller wrote in
                    // PrimaryDomainAdminUserName.
                    MailboxForwardList mbfl = RemoteWrapper.GetMailboxForwardList(a, pdaUser + "@" + DomainName);
                    UserMailSettingsData umsd = RemoteWrapper.GetUsersMailSettings(a, pdaUser + "@" + DomainName);
                    // A new ContactData with only DisplayAs set replaces the mailbox's contact
                    // info, so the admin is listed under the local part of its name.
                    ContactData cd = new ContactData();
                    cd.DisplayAs = pdaUser;
                    umsd.UserContactInfo = cd;

                    // CopyDefaultUserSettings receives umsd and mbfl by ref and may change or
                    // replace them. The two Set calls below save whatever it leaves in those
                    // variables.
                    if(adus != null)
                        UserSettingsHelper.CopyDefaultUserSettings(ref umsd, ref mbfl, adus);

                    // Mail settings are saved before the forward list. If either save throws, the
                    // catch below deletes the whole domain.
                    RemoteWrapper.SetUsersMailSettings(a, pdaUser + "@" + DomainName, umsd);
                    RemoteWrapper.SetMailboxForwardList(a, pdaUser + "@" + DomainName, mbfl);

                    // The primary admin is set last, so only a user whose settings were fully
                    // applied becomes the primary admin.
                    RemoteWrapper.SetPrimaryDomainAdmin(a, DomainName, pda.userName);
                }
                catch
                {
                    // Every exception from the admin block lands here, including those from
                    // AddUser, the reads, the saves and SetPrimaryDomainAdmin.
                    r.ResultCode = -4;
                    r.Message = "Failed to create the primary domain admin";
                    r.Result = false;
                    // Clearing domainCreated also stops the settings step below, so nothing is
                    // written to a domain that is being deleted.
                    domainCreated = false;
                    // If any admin step fails, the half-built domain is deleted along with its
                    // files, so no domain is left without a primary admin. Errors during this
                    // cleanup are swallowed, and the result still reports -4.
                    try
                    {
                        RemoteWrapper.DeleteDomain(a, DomainName, true);
                    }
                    catch { }
                }
            }

            if (domainCreated)
            {
                try
                {
                    // The settings are applied only after the admin exists. If this step fails,
                    // the domain and admin remain and the result is -3, with the exception text
                    // included in the message.
                    RemoteWrapper.SetDomainSettings(a, DomainName, ds);
                }
                catch (Exception ex)
                {
                    r.ResultCode = -3;
                    // The exception text follows the closing quote with no separator, so the
                    // message runs straight on into the exception type and stack trace.
                    r.Message = "Failed to apply the settings for '" + DomainName + "'" + ex.ToString();
                    r.Result = false;
                }
            }

            // Also reached after -2, -3, -4 or -6, because those branches set r without returning.
            return r;
        }

        /// <summary>
        /// Creates a domain the same way as AddDomain, but fills the settings from the server's
        /// default values. Result codes are those of AddDomain, except that -7 cannot occur because
        /// no limit arguments are taken or checked.
        /// </summary>
        [WebMethod(Description = "Creates a new domain using the system's default domain settings")]
        public GenericResult AddDomainEx(
        string AuthUserName,
        string AuthPassword,
        string DomainName,
        string Path,
        string PrimaryDomainAdminUserName,
        string PrimaryDomainAdminPassword,
        string PrimaryDomainAdminFirstName,
        string PrimaryDomainAdminLastName,
        string IP)
        {
            // This behaves like AddDomain, except that every domain limit is taken from the
            // server-wide defaults instead of from parameters. Only the IP comes from the caller.
            GenericResult r = new GenericResult();
            r.Message = "";
            r.ResultCode = 0;
            r.Result = true;

            // Declared outside the try for the same definite-assignment reason as in AddDomain.
            DomainSettingsData ds;

            //attempt to log in
            UserData a = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);

            //make sure we logged in
            if (a == null)
            {
                r.ResultCode = -20;
                r.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                r.Result = false;
                return r;
            }
            else if (a == UserData.Empty)
            {
                r.ResultCode = -1;
                r.Message = "Failed to log in.";
                r.Result = false;
                return r;
            }
            else if (a.securityFlags.IsSystemAdmin == false)
            {
                r.ResultCode = -20;
                r.Message = "Invalid Permissions.";
                r.Result = false;
                return r;
            }

            // Only the two path checks, the settings construction and the IP assignment can throw
            // into this catch. Failures while reading the defaults are swallowed by the inner
            // catch.
            try
            {
                //if protected folder abort
                if (Utility.IsProtectedFolder(Path))
                {
                    r.ResultCode = -8;
                    r.Message = String.Format("The path \"{0}\" is a protected path.  Please choose another path to store the domain.", Path);
                    r.Result = false;
                    return r;
                }

                //if conflicting folder abort
                string conflictName, conflictPath;
                if (Utility.IsFolderInUse(a, Path, DomainName, out conflictName, out conflictPath))
                {
                    r.ResultCode = -9;
                    r.Message = String.Format("The path \"{0}\" conflicts with the path \"{1}\" which is currently in use by the domain \"{2}\".  Please choose another path to store the domain.", Path, conflictPath, conflictName);
                    r.Result = false;
                    return r;
                }

                ds = new DomainSettingsData();

                // If reading the global defaults fails, the exception is swallowed. The domain is
                // then created with DomainSettingsData defaults, including for the list command
                // address.
                try
                {
                    // The first exception stops the rest of this block. Assignments already made
                    // stay in ds, so a failure partway leaves a mix of global defaults and
                    // constructor values.
                    GlobalMailSettingsData gms = RemoteWrapper.GetGlobalMailSettings(a); ;

                    ds.allowUnlimitedAutoResponders = gms.defaultAllowUnlimitedAutoResponders;
                    ds.altSmtpPort = gms.defaultAltSmtpPort;
                    ds.altSmtpPortEnabled = gms.defaultAltSmtpPortEnabled;
                    ds.bypassGreyListing = gms.defaultBypassGreyListing;
                    ds.caRestrictionLevel = gms.defaultCaRestrictionLevel;
                    ds.enableDomainKeySigning = gms.defaultEnableDomainKeys;
                    ds.enableEmailReports = gms.defaultEnableEmailReports;
                    ds.enablePopRetrieval = gms.defaultEnablePopRetrieval;
                    ds.imapPort = gms.defaultImapPort;
                    ds.maxAliases = gms.defaultMaxAliases;
                    ds.maxBouncesReceivedPerHour = gms.defaultMaxBouncesReceivedPerHour;
                    ds.maxBouncesReceivedPerHourEnabled = gms.defaultMaxBouncesReceivedPerHourEnabled;
                    ds.maxDomainAliases = gms.defaultMaxDomainAliases;
                    // The global default size is assigned as stored, with no multiply by 1024.
                    // That value already uses the units DomainSettingsData holds, which
                    // GetDomainDefaults divides by 1024 for display.
                    ds.maxSize = gms.defaultMaxDomainSize;
                    ds.maxUsers = gms.defaultMaxDomainUsers;
                    ds.maxLists = gms.defaultMaxLists;
                    ds.maxMessageSize = gms.defaultMaxMessageSize;
                    ds.maxMessagesPerHour = gms.defaultMaxMessagesPerHour;
                    ds.maxMessagesPerHourEnabled = gms.defaultMaxMessagesPerHourEnabled;
                    ds.maxPopRetrievalAccounts = gms.defaultMaxPopRetrievalAccounts;
                    ds.maxRecipients = gms.defaultMaxRecipients;
                    ds.maxSmtpOutBandwidthPerHour = gms.defaultMaxSmtpOutBandwidthPerHour;
                    ds.maxSmtpOutBandwidthPerHourEnabled = gms.defaultMaxSmtpOutBandwidthPerHourEnabled;
                    // The priority fields and their Enabled flags are copied pair by pair from the
                    // matching defaults. Each value and its switch come from the same global
                    // snapshot.
                    ds.messagePriority = gms.defaultMessagePriority;
                    ds.messagePriority_AutoResponderPriority = gms.defaultMessagePriority_AutoResponderPriority;
                    ds.messagePriority_AutoResponderPriorityEnabled = gms.defaultMessagePriority_AutoResponderPriorityEnabled;
                    ds.messagePriority_BouncePriority = gms.defaultMessagePriority_BouncePriority;
                    ds.messagePriority_BouncePriorityEnabled = gms.defaultMessagePriority_BouncePriorityEnabled;
                    ds.messagePriority_EmailReportPriority = gms.defaultMessagePriority_EmailReportPriority;
                    ds.messagePriority_EmailReportPriorityEnabled = gms.defaultMessagePriority_EmailReportPriorityEnabled;
                    ds.messagePriority_EventEmailPriority = gms.defaultMessagePriority_EventEmailPriority;
                    ds.messagePriority_EventEmailPriorityEnabled = gms.defaultMessagePriority_EventEmailPriorityEnabled;
                    ds.messagePriority_FirstRetryPriority = gms.defaultMessagePriority_FirstRetryPriority;
                    ds.messagePriority_FirstRetryPriorityEnabled = gms.defaultMessagePriority_FirstRetryPriorityEnabled;
                    ds.messagePriority_MailingListPriority = gms.defaultMessagePriority_MailingListPriority;
                    ds.messagePriority_MailingListPriorityEnabled = gms.defaultMessagePriority_MailingListPriorityEnabled;
                    ds.messagePriority_SecondRetryPriority = gms.defaultMessagePriority_SecondRetryPriority;
                    ds.messagePriority_SecondRetryPriorityEnabled = gms.defaultMessagePriority_SecondRetryPriorityEnabled;
                    ds.messagePriority_SizeThreshold = gms.defaultMessagePriority_SizeThreshold;
                    ds.messagePriority_SizeThresholdEnabled = gms.defaultMessagePriority_SizeThresholdEnabled;
                    ds.messagePriority_SizeThresholdPriority = gms.defaultMessagePriority_SizeThresholdPriority;
                    ds.messagePriorityEnabled = gms.defaultMessagePriorityEnabled;
                    ds.popPort = gms.defaultPopPort;
                    ds.restrictedEvents = gms.defaultRestrictedEvents;
                    ds.sharedCalendars = gms.defaultSharedCal;
                    ds.sharedContacts = gms.defaultSharedContact;
                    ds.sharedFolders = gms.defaultSharedFolder;
                    ds.sharedGlobalAddressList = gms.defaultSharedGAL;
                    ds.sharedNotes = gms.defaultSharedNotes;
                    ds.sharedTasks = gms.defaultSharedTasks;
                    ds.showCalendar = gms.defaultShowCalendar;
                    ds.showContacts = gms.defaultShowContacts;
                    ds.showContentFilteringMenu = gms.defaultShowContentFilteringMenu;
                    ds.showDomainAliasMenu = gms.defaultShowDomainAliasMenu;
                    ds.showDomainReports = gms.defaultShowDomainReports;
                    ds.showListMenu = gms.defaultShowListMenu;
                    ds.showNotes = gms.defaultShowNotes;
                    ds.showSpamMenu = gms.defaultShowSpamMenu;
                    ds.showTasks = gms.defaultShowTasks;
                    ds.showUserReports = gms.defaultShowUserReports;
                    // The SMTP authentication default is stored under requireSmtpAuthentication,
                    // the same domain field AddDomain fills from its RequireSmtpAuthentication
                    // argument.
                    ds.requireSmtpAuthentication = gms.defaultSmtpAuthenticationRequired;
                    ds.smtpPort = gms.defaultSmtpPort;
                    ds.spamForwardOption = gms.defaultSpamForwardOption;
                    ds.spamRelayOption = gms.defaultSpamRelayOption;
                    ds.syncML = gms.defaultSyncML;
                    ds.LDAP_DisallowOptOut = gms.LDAP_DisallowOptOut;
                    ds.LDAP_Port = gms.LDAP_Port;
                    // A fixed literal is used for the list command address, since no global
                    // default for it is read here. It is set only when the defaults load without
                    // an exception.
                    ds.listCommandAddress = "stserv";
                }
                catch { }

                // The IP is assigned outside the defaults block, so it is set even when reading
                // the defaults fails.
                ds.serverIP = IP;
            }
            catch (Exception)
            {
                r.ResultCode = -5;
                r.Message = "One or more of the settings you have specified is invalid.";
                r.Result = false;
                return r;
            }

            // As in AddDomain, this flag gates the admin and settings steps. It becomes true only
            // after the server accepts the new domain.
            bool domainCreated = false;
            try
            {
                DomainData dd = new DomainData(DomainName, Path);
                RemoteWrapper.AddDomain(a, dd);
                domainCreated = true;
            }
            catch (EvbeDex.ZallaLio.Remoting.SystemLimitExceededException)
            {
                r.ResultCode = -6;
                r.Message = "Failed to create '" + DomainName + "'. The maximum number of domains allowed has been reached.";
                r.Result = false;
            }
            catch (Exception)
            {
                r.ResultCode = -2;
                r.Message = "Failed to create '" + DomainName + "'";
                r.Result = false;
            }

            // This follows the same sequence as AddDomain: create the domain, then the admin, then
            // apply the settings. The domain and its files are deleted if the admin step fails.
            if (domainCreated)
            {
                UserSettings adus = new UserSettings();

                try
                {
                    // As in AddDomain, if only UpdateDomain throws, adus still holds the loaded
                    // defaults and the admin is built from them.
                    adus = UserSettingsHelper.GetSystemNewUserDefaults(a);
                    RemoteWrapper.UpdateDomain(a, DomainName, adus);

                }
                catch { }

                //now add the primary domain admin
                try
                {
                    UserData pda = new UserData();
                    string pdaUser = PrimaryDomainAdminUserName;
                    // "user@domain" is reduced to "user", so the admin is created as a local part
                    // under DomainName.
                    if (PrimaryDomainAdminUserName.Contains("@"))
                        pdaUser = PrimaryDomainAdminUserName.Replace("@" + Parser.StripDomain(PrimaryDomainAdminUserName), "");
                    pda.userName = pdaUser;
                    pda.password = PrimaryDomainAdminPassword;
                    pda.fullName = (PrimaryDomainAdminFirstName + " " + PrimaryDomainAdminLastName).Trim();
                    pda.securityFlags.AuthenticatingWindowsDomain = adus.WindowsDomainName;
                    pda.enablePopRetrieval = adus.enablePopRetrieval;
                    pda.securityFlags.AuthType = adus.AuthType;

                    RemoteWrapper.AddUser(a, DomainName, pda);

                    // The forward list and mail settings are read after AddUser, because they
                    // belong to the mailbox that call creates.
                    MailboxForwardList mbfl = RemoteWrapper.GetMailboxForwardList(a, pdaUser + "@" + DomainName);
                    UserMailSettingsData umsd = RemoteWrapper.GetUsersMailSettings(a, pdaUser + "@" + DomainName);
                    ContactData cd = new ContactData();
                    cd.DisplayAs = pdaUser;
                    umsd.UserContactInfo = cd;

                    if (adus != null)
                        UserSettingsHelper.CopyDefaultUserSettings(ref umsd, ref mbfl, adus);

                    RemoteWrapper.SetUsersMailSettings(a, pdaUser + "@" + DomainName, umsd);
                    RemoteWrapper.SetMailboxForwardList(a, pdaUser + "@" + DomainName, mbfl);

                    // SetPrimaryDomainAdmin runs after both saves. A failure here still sends
                    // control to the catch, which deletes the domain.
                    RemoteWrapper.SetPrimaryDomainAdmin(a, DomainName, pda.userName);
                }
                catch
                {
                    r.ResultCode = -4;
                    r.Message = "Failed to create the primary domain admin";
                    r.Result = false;
                    domainCreated = false;
                    try
                    {
                        // This deletes the domain together with its files, so a failed admin
                        // leaves no domain behind. Errors in the delete are ignored.
                        RemoteWrapper.DeleteDomain(a, DomainName, true);
                    }
                    catch { }
                }
            }

            if (domainCreated)
            {
                try
                {
                    // Settings are applied only once the admin exists. If they fail, the domain is
                    // kept and -3 is returned.
                    RemoteWrapper.SetDomainSettings(a, DomainName, ds);
                }
                catch (Exception ex)
                {
                    r.ResultCode = -3;
                    // As in AddDomain, the exception text is appended with no separator after the
                    // quoted domain name.
                    r.Message = "Failed to apply the settings for '" + DomainName + "'" + ex.ToString();
                    r.Result = false;
                }
            }

            // Returns success only when the domain, the admin and the settings were all created
            // without a reported failure.
            return r;
        }

        /// <summary>
        /// Codes: -4 if the DomainData constructor rejects the new name or path, -1 or -20 from
        /// login, and -3 if UpdateDomain throws. The login branches here do not return early; they
        /// fall through to the single return at the end.
        /// </summary>
        [WebMethod(Description = "Changes the specified domain's name and/or path")]
        public GenericResult UpdateDomainNameAndPath(string AuthUserName,
        string AuthPassword,
        string OldDomainName,
        string NewDomainName,
        string NewDomainPath)
        {
            // Renames and moves are both handled through a single UpdateDomain call.
            GenericResult r = new GenericResult();
            r.Message = "";
            r.ResultCode = 0;
            r.Result = true;


            //validate the domain object
            DomainData nd;
            // DomainData is built before the login attempt, so a bad name or path returns -4
            // without a login being tried.
            try
            {
                // The DomainData constructor is the only check on the new name and path. Whatever
                // it rejects by throwing becomes -4, and nothing reaches the server.
                nd = new DomainData(NewDomainName, NewDomainPath);
            }
            catch
            {
                r.ResultCode = -4;
                r.Message = "One or more of the settings you have specified is invalid.";
                r.Result = false;
                return r;
            }


            //attempt to log in
            UserData a = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);

            //make sure we logged in
            if (a == null)
            {
                r.ResultCode = -20;
                r.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                r.Result = false;
            }
            else if (a == UserData.Empty)
            {
                r.ResultCode = -1;
                r.Message = "Failed to log in.";
                r.Result = false;
            }
            else if (a.securityFlags.IsSystemAdmin == false)
            {
                r.ResultCode = -20;
                r.Message = "Invalid Permissions.";
                r.Result = false;
            }
            else
            {
                try
                {
                    // The domain is looked up by its old name and receives the new name and path
                    // together.
                    RemoteWrapper.UpdateDomain(a, OldDomainName, nd);
                }
                catch
                {
                    // Any exception from UpdateDomain becomes -3, and the message names only the
                    // old domain, not the cause.
                    r.ResultCode = -3;
                    r.Message = "Failed apply the new settings for '" + OldDomainName + "'";
                    r.Result = false;
                }
            }

            return r;
        }

        /// <summary>
        /// Codes: -6 for an unsupported or too large key size, -9 when DomainKeys signing is off
        /// for the domain, and -8 for any exception, with the exception text as Message. Login
        /// codes are the usual -1 and -20.
        /// </summary>
        [WebMethod(Description = "Creates a public and private key for a domain")]
        public DomainKeyResult GenerateDomainKeysCert(
        string AuthUserName,
        string AuthPassword,
        string DomainName, 
        int KeySize,
        string selector)
        {
            // This generates an RSA key pair, stores it on the domain's DomainKeys settings, and
            // also returns both keys and the selector to the caller.
            DomainKeyResult r = new DomainKeyResult();
            r.Message = "";
            r.ResultCode = 0;
            r.Result = true;

            //attempt to log in
            UserData a = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);

            //make sure we logged in
            if (a == null)
            {
                r.ResultCode = -20;
                r.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                r.Result = false;
                return r;
            }
            else if (a == UserData.Empty)
            {
                r.ResultCode = -1;
                r.Message = "Failed to log in.";
                r.Result = false;
                return r;
            }
            else if (a.securityFlags.IsSystemAdmin == false)
            {
                r.ResultCode = -20;
                r.Message = "Invalid Permissions.";
                r.Result = false;
                return r;
            }

            try
            {
                // The maximum key size is read from the global settings on each call, so a change
                // to dkMaxKeySize applies to the next request.
                GlobalMailSettingsData gms = RemoteWrapper.GetGlobalMailSettings(a);
                int maxKeysize = gms.dkMaxKeySize;
                // The key size must be one of the listed values and must not exceed the server's
                // configured maximum. For example, 2048 is refused when the maximum is 1024, and
                // 1000 is always refused.
                if (KeySize > maxKeysize ||
                    (KeySize != 512 && KeySize != 768 && KeySize != 1024 && KeySize != 1536 && KeySize != 2048))
                {
                    r.ResultCode = -6;
                    r.Message = "Invalid Key Size";
                    r.Result = false;
                    return r;
                }

                // The machine key store flag is the only parameter set, so the provider chooses
                // the container itself.
                CspParameters cp = new CspParameters();
                // The key container is kept in the machine key store, so generation does not
                // depend on a loaded user profile for the process account.
                cp.Flags = CspProviderFlags.UseMachineKeyStore;
                // The provider is created with the requested modulus size in bits. For example, a
                // KeySize of 1024 yields a 1024-bit RSA key pair.
                RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(KeySize, cp);

                // The key pair is generated and converted to PEM before the enabled check below.
                // When signing is disabled, the new keys are discarded and nothing is saved.
                string privateKey = PemHelper.GetPemFromPrivateRsaKey(rsa);
                string publicKey = PemHelper.GetPemFromPublicRsaKey(rsa);

                // Reading the settings after key generation means an unknown domain or remote
                // error throws here. The result is then -8, and no keys are set on r.
                DomainSettingsData ds = RemoteWrapper.GetDomainSettings(a, DomainName);

                if (ds.enableDomainKeySigning == false)
                {
                    r.ResultCode = -9;
                    r.Message = "DomainKeys is not enabled for this domain";
                    r.Result = false;
                    return r;
                }

                // The selector is stored exactly as given, with no checks.
                ds.domainKeysSettings.selector = selector;
                // The keys are placed on the loaded settings object, which is saved as a whole
                // below. Every other domain setting is therefore rewritten with the values just
                // read.
                ds.domainKeysSettings.privateKey = privateKey;
                ds.domainKeysSettings.publicKey = publicKey;
                r.privateKey = privateKey;
                r.publicKey = publicKey;
                r.selector = selector;

                // The new keys replace the stored ones only when this save succeeds. If it fails,
                // the result still carries the generated keys, but with Result false.
                RemoteWrapper.SetDomainSettings(a, DomainName, ds);
            }
            catch (Exception ex)
            {
                // The full exception text, including the stack trace, is returned to the caller.
                r.ResultCode = -8;
                r.Message = ex.ToString();
                r.Result = false;
                return r;
            }

            // Reached with Result true only after the settings save succeeded.
            return r;
        }

        /// <summary>
        /// Returns the stored DomainKeys keys and selector for a domain. Nothing is generated or
        /// changed. Codes: -9 when signing is off, and -8 for any exception, with its full text in
        /// Message.
        /// </summary>
        [WebMethod(Description = "Gets the public and private key for a domain")]
        public DomainKeyResult GetDomainKeysCert(
        string AuthUserName,
        string AuthPassword,
        string DomainName)
        {
            DomainKeyResult r = new DomainKeyResult();
            r.Message = "";
            r.ResultCode = 0;
            r.Result = true;

            //attempt to log in
            UserData a = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);

            //make sure we logged in
            if (a == null)
            {
                r.ResultCode = -20;
                r.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                r.Result = false;
                return r;
            }
            else if (a == UserData.Empty)
            {
                r.ResultCode = -1;
                r.Message = "Failed to log in.";
                r.Result = false;
                return r;
            }
            else if (a.securityFlags.IsSystemAdmin == false)
            {
                r.ResultCode = -20;
                r.Message = "Invalid Permissions.";
                r.Result = false;
                return r;
            }

            try
            {
                // An unknown domain or a remote error throws here and becomes -8.
                DomainSettingsData ds = RemoteWrapper.GetDomainSettings(a, DomainName);

                // Keys are returned only while signing is enabled. Otherwise the result is -9 and
                // the key fields are left null.
                if (ds.enableDomainKeySigning == false)
                {
                    r.ResultCode = -9;
                    r.Message = "DomainKeys is not enabled for this domain";
                    r.Result = false;
                    return r;
                }

                // The values are returned exactly as stored, with no check that a key pair was
                // ever generated for the domain.
                r.privateKey = ds.domainKeysSettings.privateKey;
                r.publicKey = ds.domainKeysSettings.publicKey;
                r.selector = ds.domainKeysSettings.selector;
            }
            catch (Exception ex)
            {
                r.ResultCode = -8;
                r.Message = ex.ToString();
                r.Result = false;
                return r;
            }

            return r;
        }

        /// <summary>
        /// Renames a domain after checking the new name by validating it as part of an e-mail
        /// address. Codes: -2 for an invalid new name and -3 when the rename fails, plus the usual
        /// login codes.
        /// </summary>
        [WebMethod(Description = "Renames the specified domain")]
        public GenericResult RenameDomain(string AuthUserName,
        string AuthPassword,
        string OldDomainName,
        string NewDomainName)
        {
            GenericResult r = new GenericResult();
            r.Message = "";
            r.ResultCode = 0;
            r.Result = true;

            // Login runs outside any try. An exception thrown by it propagates to the web service
            // framework instead of becoming a result code, and the same holds in every method
            // here.
            UserData a = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);

            //make sure we logged in
            if (a == null)
            {
                r.ResultCode = -20;
                r.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                r.Result = false;
            }
            else if (a == UserData.Empty)
            {
                r.ResultCode = -1;
                r.Message = "Failed to log in.";
                r.Result = false;
            }
            else if (a.securityFlags.IsSystemAdmin == false)
            {
                r.ResultCode = -20;
                r.Message = "Invalid Permissions.";
                r.Result = false;
            }
            else if (!Parser.VerifyEmail("bob@" + NewDomainName))
            {
                // The check builds an address from a fixed local part and NewDomainName. The new
                // name passes exactly when Parser.VerifyEmail accepts that address. OldDomainName
                // is not checked before the rename is attempted.
                r.ResultCode = -2;
                r.Message = "The new domain name is invalid.";
                r.Result = false;
            }
            else
            {
                try
                {
                    RemoteWrapper.RenameDomain(a, OldDomainName, NewDomainName);
                }
                catch
                {
                    // The message names both domains but not the reason the server gave.
                    r.ResultCode = -3;
                    r.Message = "Failed to rename domain '" + OldDomainName + "' to '" + NewDomainName + "'";
                    r.Result = false;
                }
            }

            return r;
        }

        /// <summary>
        /// Asks the server to reload one domain. This method itself reads or changes no settings.
        /// </summary>
        [WebMethod(Description = "Reloads the specified domain's settings")]
        public GenericResult ReloadDomain(string AuthUserName,
        string AuthPassword,
        string DomainName)
        {
            GenericResult r = new GenericResult();
            r.Message = "";
            r.ResultCode = 0;
            r.Result = true;

            UserData a = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);

            //make sure we logged in
            if (a == null)
            {
                r.ResultCode = -20;
                r.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                r.Result = false;
            }
            else if (a == UserData.Empty)
            {
                r.ResultCode = -1;
                r.Message = "Failed to log in.";
                r.Result = false;
            }
            else if (a.securityFlags.IsSystemAdmin == false)
            {
                r.ResultCode = -20;
                r.Message = "Invalid Permissions.";
                r.Result = false;
            }
            else
            {
                try
                {
                    // A reload failure is reported only as -2, with no detail.
                    RemoteWrapper.ReloadDomain(a, DomainName);
                }
                catch
                {
                    r.ResultCode = -2;
                    r.Message = "Failed to reload domain '" + DomainName + "'";
                    r.Result = false;
                }
            }

            return r;
        }

        /// <summary>
        /// Overwrites a fixed group of one domain's settings with the given values and saves them.
        /// Codes: -7 for a negative limit, -4 if reading the settings or copying the values throws,
        /// and -3 if the save fails. It differs from AddDomain in starting from the domain's stored
        /// settings instead of the global defaults.
        /// </summary>
        [WebMethod(Description = "Updates the settings for the specified domain.")]
        public GenericResult UpdateDomain(
        string AuthUserName,
        string AuthPassword,
        string DomainName,
        string ServerIP,
        int ImapPort,
        int PopPort,
        int SmtpPort,
        int MaxAliases,
        int MaxDomainSizeInMB,
        int MaxDomainUsers,
        int MaxMailboxSizeInMB,
        int MaxMessageSize,
        int MaxRecipients,
        int MaxDomainAliases,
        int MaxLists,
        bool ShowDomainAliasMenu,
        bool ShowContentFilteringMenu,
        bool ShowSpamMenu,
        bool ShowStatsMenu,
        bool RequireSmtpAuthentication,
        bool ShowListMenu,
        string ListCommandAddress)
        {
            GenericResult r = new GenericResult();
            r.Message = "";
            r.ResultCode = 0;
            r.Result = true;

            //attempt to log in
            UserData a = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);

            //make sure we logged in
            if (a == null)
            {
                r.ResultCode = -20;
                r.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                r.Result = false;
                return r;
            }
            else if (a == UserData.Empty)
            {
                r.ResultCode = -1;
                r.Message = "Failed to log in.";
                r.Result = false;
                return r;
            }
            else if (a.securityFlags.IsSystemAdmin == false)
            {
                r.ResultCode = -20;
                r.Message = "Invalid Permissions.";
                r.Result = false;
                return r;
            }

            // The current settings are read first and only the fields below are overwritten. All
            // other domain settings keep their stored values.
            DomainSettingsData ds;
            // Everything up to and including the copy of the arguments is in this try. Any
            // exception other than the explicit -7 return becomes -4, and nothing is saved in that
            // case.
            try
            {
                // The same non-negative rule as in AddDomain applies. Ports and the mailbox size
                // are not checked.
                if (MaxAliases < 0 ||
                    MaxDomainSizeInMB < 0 ||
                    MaxMessageSize < 0 ||
                    MaxRecipients < 0 ||
                    MaxDomainUsers < 0 ||
                    MaxDomainAliases < 0 ||
                    MaxLists < 0)
                {
                    r.ResultCode = -7;
                    r.Message = "A negative number was given for a maximum value setting.";
                    r.Result = false;
                    return r;
                }

                // An unknown domain makes this call throw. It is reported as -4, the same code as
                // an invalid value.
                ds = QualeLio.HelperClasses.RemoteWrapper.GetDomainSettings(a, DomainName);

                // ServerIP is stored as given, with no format check in this method.
                ds.serverIP = ServerIP;
                ds.imapPort = ImapPort;
                ds.popPort = PopPort;
                ds.smtpPort = SmtpPort;
                ds.maxAliases = MaxAliases;
                // The size is given in MB and stored as MB times 1024. For example, 250 MB is
                // stored as 256,000.
                ds.maxSize = MaxDomainSizeInMB * 1024; //display units to base units
                // An int overflow in the MB-to-base-unit multiply wraps negative, and this clamps
                // it to the largest int. For example, 2,097,152 MB times 1024 wraps to
                // -2,147,483,648 and becomes 2,147,483,647.
                if (ds.maxSize < 0)
                    ds.maxSize = Int32.MaxValue;
                // User, message-size and recipient limits are copied without conversion. Only the
                // domain size is scaled by 1024.
                ds.maxUsers = MaxDomainUsers;
                ds.maxMessageSize = MaxMessageSize;
                ds.maxRecipients = MaxRecipients;
                ds.showContentFilteringMenu = ShowContentFilteringMenu;
                ds.showSpamMenu = ShowSpamMenu;
                ds.maxDomainAliases = MaxDomainAliases;
                ds.showDomainAliasMenu = ShowDomainAliasMenu;
                ds.requireSmtpAuthentication = RequireSmtpAuthentication;
                ds.maxLists = MaxLists;
                ds.showListMenu = ShowListMenu;
                // As in AddDomain, only the text before the first '@' is kept. A null value throws
                // after the earlier fields were set on the local copy, and that copy is discarded
                // when -4 is returned.
                ds.listCommandAddress = ListCommandAddress.Split('@')[0];
            }
            catch
            {
                r.ResultCode = -4;
                r.Message = "One or more of the settings you have specified is invalid.";
                r.Result = false;
                return r;
            }

            // A failure to save leaves the domain's stored settings as they were before the call.
            try
            {
                // The whole settings object is written back, including every field this method did
                // not touch.
                RemoteWrapper.SetDomainSettings(a, DomainName, ds);
            }
            catch
            {
                r.ResultCode = -3;
                r.Message = "Failed apply the settings for '" + DomainName + "'";
                r.Result = false;
            }
            // Reached after either a successful save or a -3 failure.
            return r;
        }

        /// <summary>
        /// Codes: -4 if reading the global settings or iterating requestedSettings throws, which a
        /// null array does. Otherwise the call succeeds even when no name matched.
        /// </summary>
        [WebMethod(Description = "Returns the requested default domain settings")]
        public SettingsRequestResult GetRequestedDomainDefaults(string AuthUserName,
        string AuthPassword,
        string[] requestedSettings)
        {
            // Each returned entry has the form "name=value", using the lower-case request name.
            SettingsRequestResult r = new SettingsRequestResult();
            r.Message = "";
            r.ResultCode = 0;
            r.Result = true;
            // The list starts empty and is returned even after a login or permission failure, so
            // settingValues is never null.
            ArrayList returnValues = new ArrayList();

            //attempt to log in
            UserData a = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);

            //make sure we logged in
            if (a == null)
            {
                r.ResultCode = -20;
                r.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                r.Result = false;
            }
            else if (a == UserData.Empty)
            {
                r.ResultCode = -1;
                r.Message = "Failed to log in.";
                r.Result = false;
            }
            else if (a.securityFlags.IsSystemAdmin == false)
            {
                r.ResultCode = -20;
                r.Message = "Invalid Permissions.";
                r.Result = false;
            }
            else
            {
                try
                {
                    // The global settings are read once, and every requested name is answered from
                    // that one snapshot.
                    GlobalMailSettingsData gms = RemoteWrapper.GetGlobalMailSettings(a);

                    // Entries come back in request order. A name asked for twice appears twice,
                    // and unknown names are skipped without any error.
                    foreach (string setting in requestedSettings)
                    {
                        // A failure on one setting is swallowed, so the remaining settings are
                        // still returned.
                        try
                        {
                            // Names are matched after trimming and lower-casing. For example, "
                            // DefaultImapPort " matches.
                            string lower = setting.Trim().ToLowerInvariant();
                            switch (lower)
                            {
                                #region settings
                                case "defaultaltsmtpport":
                                    returnValues.Add(String.Format("defaultaltsmtpport={0}", gms.defaultAltSmtpPort.ToString()));
                                    break;

                                case "defaultaltsmtpportenabled":
                                    // Booleans are formatted with bool.ToString, which yields
                                    // "True" or "False". The setter methods can parse these back,
                                    // because Boolean.Parse ignores case.
                                    returnValues.Add(String.Format("defaultaltsmtpportenabled={0}", gms.defaultAltSmtpPortEnabled.ToString()));
                                    break;

                                // This reports the AllowUnlimitedAutoResponders flag inverted, to
                                // match SetRequestedDomainDefaults, which inverts the value it is
                                // given for this name.
                                case "defaultautoresponderrestriction":
                                    returnValues.Add(String.Format("defaultautoresponderrestriction={0}", (!gms.defaultAllowUnlimitedAutoResponders).ToString()));
                                    break;

                                // This name can be read here, but SetRequestedDomainDefaults has
                                // no case for it. Sending it there is skipped like any unknown
                                // name.
                                case "defaultbypassforwardblacklist":
                                    returnValues.Add(String.Format("defaultbypassforwardblacklist={0}", gms.defaultBypassForwardBlackList.ToString()));
                                    break;

                                case "defaultbypassgreylisting":
                                    returnValues.Add(String.Format("defaultbypassgreylisting={0}", gms.defaultBypassGreyListing.ToString()));
                                    break;

                                // The catch-all restriction level is reported by its enum name,
                                // not as true or false.
                                case "defaultenablecatchalls":
                                    returnValues.Add(String.Format("defaultenablecatchalls={0}", gms.defaultCaRestrictionLevel.ToString()));
                                    break;

                                case "defaultenabledomainkeys":
                                    returnValues.Add(String.Format("defaultenabledomainkeys={0}", gms.defaultEnableDomainKeys.ToString()));
                                    break;

                                case "defaultenableemailreports":
                                    returnValues.Add(String.Format("defaultenableemailreports={0}", gms.defaultEnableEmailReports.ToString()));
                                    break;

                                case "defaultenablepopretrieval":
                                    returnValues.Add(String.Format("defaultenablepopretrieval={0}", gms.defaultEnablePopRetrieval.ToString()));
                                    break;

                                case "defaultimapport":
                                    // Ports and limits are formatted as plain integers with the
                                    // current culture's ToString.
                                    returnValues.Add(String.Format("defaultimapport={0}", gms.defaultImapPort.ToString()));
                                    break;

                                case "defaultldapdisallowoptout":
                                    returnValues.Add(String.Format("defaultldapdisallowoptout={0}", gms.LDAP_DisallowOptOut.ToString()));
                                    break;

                                case "defaultldapport":
                                    // The two LDAP entries read gms.LDAP_Port and
                                    // gms.LDAP_DisallowOptOut. AddDomain and AddDomainEx copy
                                    // these same values into each new domain.
                                    returnValues.Add(String.Format("defaultldapport={0}", gms.LDAP_Port.ToString()));
                                    break;

                                case "defaultmaxaliases":
                                    returnValues.Add(String.Format("defaultmaxaliases={0}", gms.defaultMaxAliases.ToString()));
                                    break;

                                case "defaultmaxdomainaliases":
                                    returnValues.Add(String.Format("defaultmaxdomainaliases={0}", gms.defaultMaxDomainAliases.ToString()));
                                    break;

                                case "defaultmaxdomainsize":
                                    // The size is reported in stored units, not MB. For example, a
                                    // stored 512,000 is returned as "defaultmaxdomainsize=512000",
                                    // while GetDomainDefaults reports the same value as 500.
                                    returnValues.Add(String.Format("defaultmaxdomainsize={0}", gms.defaultMaxDomainSize));
                                    break;

                                case "defaultmaxdomainusers":
                                    returnValues.Add(String.Format("defaultmaxdomainusers={0}", gms.defaultMaxDomainUsers.ToString()));
                                    break;

                                case "defaultmaxlists":
                                    returnValues.Add(String.Format("defaultmaxlists={0}", gms.defaultMaxLists.ToString()));
                                    break;

                                case "defaultmaxmailboxsize":
                                    // The mailbox size is also reported in stored units here,
                                    // undivided, unlike GetDomainDefaults.
                                    returnValues.Add(String.Format("defaultmaxmailboxsize={0}", gms.defaultMaxMailboxSize.ToString()));
                                    break;

                                case "defaultmaxmessagesize":
                                    returnValues.Add(String.Format("defaultmaxmessagesize={0}", gms.defaultMaxMessageSize.ToString()));
                                    break;

                                case "defaultmaxpopretrievalaccounts":
                                    returnValues.Add(String.Format("defaultmaxpopretrievalaccounts={0}", gms.defaultMaxPopRetrievalAccounts.ToString()));
                                    break;

                                case "defaultmaxrecipients":
                                    returnValues.Add(String.Format("defaultmaxrecipients={0}", gms.defaultMaxRecipients.ToString()));
                                    break;

                                case "defaultpopport":
                                    returnValues.Add(String.Format("defaultpopport={0}", gms.defaultPopPort.ToString()));
                                    break;

                                case "defaultsharedcalendar":
                                    returnValues.Add(String.Format("defaultsharedcalendar={0}", gms.defaultSharedCal.ToString()));
                                    break;

                                case "defaultsharedcontact":
                                    returnValues.Add(String.Format("defaultsharedcontact={0}", gms.defaultSharedContact.ToString()));
                                    break;

                                case "defaultsharedfolder":
                                    returnValues.Add(String.Format("defaultsharedfolder={0}", gms.defaultSharedFolder.ToString()));
                                    break;

                                case "defaultsharedgal":
                                    returnValues.Add(String.Format("defaultsharedgal={0}", gms.defaultSharedGAL.ToString()));
                                    break;

                                case "defaultsharednotes":
                                    returnValues.Add(String.Format("defaultsharednotes={0}", gms.defaultSharedNotes.ToString()));
                                    break;

                                case "defaultsharedtasks":
                                    returnValues.Add(String.Format("defaultsharedtasks={0}", gms.defaultSharedTasks.ToString()));
                                    break;

                                case "defaultshowcalendar":
                                    returnValues.Add(String.Format("defaultshowcalendar={0}", gms.defaultShowCalendar.ToString()));
                                    break;

                                case "defaultshowcontacts":
                                    returnValues.Add(String.Format("defaultshowcontacts={0}", gms.defaultShowContacts.ToString()));
                                    break;

                                case "defaultshowcontentfilteringmenu":
                                    returnValues.Add(String.Format("defaultshowcontentfilteringmenu={0}", gms.defaultShowContentFilteringMenu.ToString()));
                                    break;

                                case "defaultshowdomainaliasmenu":
                                    returnValues.Add(String.Format("defaultshowdomainaliasmenu={0}", gms.defaultShowDomainAliasMenu.ToString()));
                                    break;

                                case "defaultshowdomainreports":
                                    returnValues.Add(String.Format("defaultshowdomainreports={0}", gms.defaultShowDomainReports.ToString()));
                                    break;

                                case "defaultshowlistmenu":
                                    returnValues.Add(String.Format("defaultshowlistmenu={0}", gms.defaultShowListMenu.ToString()));
                                    break;

                                case "defaultshownotes":
                                    returnValues.Add(String.Format("defaultshownotes={0}", gms.defaultShowNotes.ToString()));
                                    break;

                                case "defaultsyncml":
                                    returnValues.Add(String.Format("defaultsyncml={0}", gms.defaultSyncML.ToString()));
                                    break;


                                case "defaultshowspammenu":
                                    returnValues.Add(String.Format("defaultshowspammenu={0}", gms.defaultShowSpamMenu.ToString()));
                                    break;

                                case "defaultshowtasks":
                                    returnValues.Add(String.Format("defaultshowtasks={0}", gms.defaultShowTasks.ToString()));
                                    break;

                                case "defaultshowuserreports":
                                    returnValues.Add(String.Format("defaultshowuserreports={0}", gms.defaultShowUserReports.ToString()));
                                    break;

                                case "defaultskin":
                                    // The skin is a string, so calling ToString on a null skin
                                    // throws. The per-entry catch then drops just this entry and
                                    // keeps the rest.
                                    returnValues.Add(String.Format("defaultskin={0}", gms.defaultSkin.ToString()));
                                    break;

                                case "defaultsmtpauthenticationrequired":
                                    returnValues.Add(String.Format("defaultsmtpauthenticationrequired={0}", gms.defaultSmtpAuthenticationRequired.ToString()));
                                    break;

                                case "defaultsmtpport":
                                    returnValues.Add(String.Format("defaultsmtpport={0}", gms.defaultSmtpPort.ToString()));
                                    break;

                                case "defaultspamforwardoption":
                                    // Spam options are formatted by enum member name, the form
                                    // SetRequestedDomainDefaults accepts back through Enum.Parse.
                                    returnValues.Add(String.Format("defaultspamforwardoption={0}", gms.defaultSpamForwardOption.ToString()));
                                    break;

                                case "defaultspamresponderoption":
                                    // The value comes from defaultSpamRelayOption, and the setter
                                    // writes this name to the same field, so a read and a write
                                    // round-trip.
                                    returnValues.Add(String.Format("defaultspamresponderoption={0}", gms.defaultSpamRelayOption.ToString()));
                                    break;

                                case "defaultmaxmessagesperhour":
                                    returnValues.Add(String.Format("defaultmaxmessagesperhour={0}", gms.defaultMaxMessagesPerHour.ToString()));
                                    break;

                                case "defaultmaxmessagesperhourenabled":
                                    returnValues.Add(String.Format("defaultmaxmessagesperhourenabled={0}", gms.defaultMaxMessagesPerHourEnabled.ToString()));
                                    break;

                                case "defaultmaxsmtpoutbandwidthperhour":
                                    returnValues.Add(String.Format("defaultmaxsmtpoutbandwidthperhour={0}", gms.defaultMaxSmtpOutBandwidthPerHour.ToString()));
                                    break;

                                case "defaultmaxsmtpoutbandwidthperhourenabled":
                                    returnValues.Add(String.Format("defaultmaxsmtpoutbandwidthperhourenabled={0}", gms.defaultMaxSmtpOutBandwidthPerHourEnabled.ToString()));
                                    break;

                                case "defaultmaxbouncesreceivedperhour":
                                    returnValues.Add(String.Format("defaultmaxbouncesreceivedperhour={0}", gms.defaultMaxBouncesReceivedPerHour.ToString()));
                                    break;

                                case "defaultmaxbouncesreceivedperhourenabled":
                                    returnValues.Add(String.Format("defaultmaxbouncesreceivedperhourenabled={0}", gms.defaultMaxBouncesReceivedPerHourEnabled.ToString()));
                                    break;

                                case "defaultrestrictedevents":
                                    // eventStr is created fresh for each request of this name, so
                                    // asking for it twice produces two complete entries.
                                    List<string> eventStr = new List<string>();
                                    // The event numbers are joined with commas. For example, 3, 7
                                    // and 9 become "3,7,9", and an empty list gives an empty
                                    // value.
                                    foreach (int num in gms.defaultRestrictedEvents)
                                    {
                                        eventStr.Add(num.ToString());
                                    }
                                    returnValues.Add(String.Format("defaultrestrictedevents={0}", String.Join(",", eventStr.ToArray())));
                                    break;
                                #endregion
                            }
                        }
                        catch { }
                    }
                }
                catch
                {
                    r.ResultCode = -4;
                    r.Message = "One or more of the settings you have specified is invalid.";
                    r.Result = false;
                }
            }

            // ToArray with typeof(string) turns the untyped ArrayList into a string[] that the
            // SOAP serializer can emit as a string array.
            r.settingValues = (string[])returnValues.ToArray(typeof(string));

            return r;
        }

        /// <summary>
        /// Codes: -4 if the domain's settings cannot be read (which includes an unknown domain) or
        /// requestedSettings is null. Entries that throw on their own are left out, and the call
        /// still succeeds.
        /// </summary>
        [WebMethod(Description = "Gets the settings for the specified domain.")]
        public SettingsRequestResult GetRequestedDomainSettings(
        string AuthUserName,
        string AuthPassword,
        string DomainName,
        string[] requestedSettings)
        {
            // This works like GetRequestedDomainDefaults, but reads one domain's settings and uses
            // names without the "default" prefix.
            SettingsRequestResult r = new SettingsRequestResult();
            r.Message = "";
            r.ResultCode = 0;
            r.Result = true;
            ArrayList returnValues = new ArrayList();

            //attempt to log in
            UserData a = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);

            //make sure we logged in
            if (a == null)
            {
                r.ResultCode = -20;
                r.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                r.Result = false;
            }
            else if (a == UserData.Empty)
            {
                r.ResultCode = -1;
                r.Message = "Failed to log in.";
                r.Result = false;
            }
            else if (a.securityFlags.IsSystemAdmin == false)
            {
                r.ResultCode = -20;
                r.Message = "Invalid Permissions.";
                r.Result = false;
            }
            else
            {
                try
                {
                    // The settings are fetched once for all requested names. If this call fails,
                    // settingValues ends up empty.
                    DomainSettingsData ds = RemoteWrapper.GetDomainSettings(a, DomainName);

                    // The output follows request order. Duplicates repeat and unknown names are
                    // dropped silently.
                    foreach (string setting in requestedSettings)
                    {
                        try
                        {
                            string lower = setting.Trim().ToLowerInvariant();
                            switch (lower)
                            {
                                #region settings
                                case "altsmtpport":
                                    returnValues.Add(String.Format("altsmtpport={0}", ds.altSmtpPort.ToString()));
                                    break;

                                case "altsmtpportenabled":
                                    returnValues.Add(String.Format("altsmtpportenabled={0}", ds.altSmtpPortEnabled.ToString()));
                                    break;

                                // The stored AllowUnlimitedAutoResponders flag is returned
                                // inverted, to match SetRequestedDomainSettings, which inverts the
                                // value given for this name.
                                case "autoresponderrestriction":
                                    returnValues.Add(String.Format("autoresponderrestriction={0}", (!ds.allowUnlimitedAutoResponders).ToString()));
                                    break;

                                case "bypassgreylisting":
                                    returnValues.Add(String.Format("bypassgreylisting={0}", ds.bypassGreyListing.ToString()));
                                    break;

                                // catchAll is a string, so it is formatted directly, and a null
                                // value gives "catchall=".
                                case "catchall":
                                    returnValues.Add(String.Format("catchall={0}", ds.catchAll));
                                    break;

                                case "domainurl":
                                    // Concatenation is used instead of String.Format. A null
                                    // domainUrl still gives "domainurl=", because string
                                    // concatenation treats null as empty.
                                    returnValues.Add("domainurl=" + ds.domainUrl);
                                    break;

                                // The restriction level is returned by its enum name, while the
                                // setter accepts only true or false.
                                case "enablecatchalls":
                                    returnValues.Add(String.Format("enablecatchalls={0}", ds.caRestrictionLevel.ToString()));
                                    break;

                                case "enabledomainkeys":
                                    returnValues.Add(String.Format("enabledomainkeys={0}", ds.enableDomainKeySigning.ToString()));
                                    break;

                                case "enableemailreports":
                                    returnValues.Add(String.Format("enableemailreports={0}", ds.enableEmailReports.ToString()));
                                    break;

                                case "enablepopretrieval":
                                    returnValues.Add(String.Format("enablepopretrieval={0}", ds.enablePopRetrieval.ToString()));
                                    break;

                                case "imapport":
                                    returnValues.Add(String.Format("imapport={0}", ds.imapPort.ToString()));
                                    break;

                                case "isenabled":
                                    returnValues.Add(String.Format("isenabled={0}", ds.isEnabled.ToString()));
                                    // isEnabled is the same flag that EnableDomain and
                                    // DisableDomain change.
                                    break;

                                case "ldapdisallowoptout":
                                    returnValues.Add(String.Format("ldapdisallowoptout={0}", ds.LDAP_DisallowOptOut.ToString()));
                                    break;

                                case "ldapport":
                                    returnValues.Add(String.Format("ldapport={0}", ds.LDAP_Port.ToString()));
                                    break;

                                case "listcommandaddress":
                                    // The stored value is returned as is. AddDomain and
                                    // UpdateDomain store only the part before '@', while
                                    // SetRequestedDomainSettings stores whatever trimmed text it
                                    // is given.
                                    returnValues.Add(String.Format("listcommandaddress={0}", ds.listCommandAddress));
                                    break;

                                case "maxaliases":
                                    returnValues.Add(String.Format("maxaliases={0}", ds.maxAliases.ToString()));
                                    break;

                                case "maxdomainaliases":
                                    returnValues.Add(String.Format("maxdomainaliases={0}", ds.maxDomainAliases.ToString()));
                                    break;

                                case "maxlists":
                                    returnValues.Add(String.Format("maxlists={0}", ds.maxLists.ToString()));
                                    break;

                                case "maxmessages":
                                    returnValues.Add(String.Format("maxmessages={0}", ds.maxMessages.ToString()));
                                    break;

                                case "maxmessagesize":
                                    returnValues.Add(String.Format("maxmessagesize={0}", ds.maxMessageSize.ToString()));
                                    break;

                                case "maxrecipients":
                                    returnValues.Add(String.Format("maxrecipients={0}", ds.maxRecipients.ToString()));
                                    break;

                                case "maxsize":
                                    // maxsize is in stored units, not MB. For example, a domain
                                    // created through AddDomain with 500 MB reports
                                    // "maxsize=512000".
                                    returnValues.Add(String.Format("maxsize={0}", ds.maxSize.ToString()));
                                    break;

                                case "maxpopretrievalaccounts":
                                    returnValues.Add(String.Format("maxpopretrievalaccounts={0}", ds.maxPopRetrievalAccounts.ToString()));
                                    break;

                                case "maxusers":
                                    returnValues.Add(String.Format("maxusers={0}", ds.maxUsers.ToString()));
                                    break;

                                case "popport":
                                    returnValues.Add(String.Format("popport={0}", ds.popPort.ToString()));
                                    break;

                                case "requiresmtpauthentication":
                                    returnValues.Add(String.Format("requiresmtpauthentication={0}", ds.requireSmtpAuthentication.ToString()));
                                    break;

                                case "serverip":
                                    // serverIP is a string and is formatted directly, so a null
                                    // value gives "serverip=".
                                    returnValues.Add(String.Format("serverip={0}", ds.serverIP));
                                    break;

                                case "sharedcalendar":
                                    returnValues.Add(String.Format("sharedcalendar={0}", ds.sharedCalendars.ToString()));
                                    break;

                                case "sharedcontact":
                                    returnValues.Add(String.Format("sharedcontact={0}", ds.sharedContacts.ToString()));
                                    break;

                                case "sharedfolder":
                                    returnValues.Add(String.Format("sharedfolder={0}", ds.sharedFolders.ToString()));
                                    break;

                                case "sharedgal":
                                    returnValues.Add(String.Format("sharedgal={0}", ds.sharedGlobalAddressList.ToString()));
                                    break;

                                case "sharednotes":
                                    returnValues.Add(String.Format("sharednotes={0}", ds.sharedNotes.ToString()));
                                    break;

                                case "sharedtasks":
                                    returnValues.Add(String.Format("sharedtasks={0}", ds.sharedTasks.ToString()));
                                    break;

                                case "showcalendar":
                                    returnValues.Add(String.Format("showcalendar={0}", ds.showCalendar.ToString()));
                                    break;

                                case "showcontacts":
                                    returnValues.Add(String.Format("showcontacts={0}", ds.showContacts.ToString()));
                                    break;

                                case "showcontentfilteringmenu":
                                    returnValues.Add(String.Format("showcontentfilteringmenu={0}", ds.showContentFilteringMenu.ToString()));
                                    break;

                                case "showdomainaliasmenu":
                                    returnValues.Add(String.Format("showdomainaliasmenu={0}", ds.showDomainAliasMenu.ToString()));
                                    break;

                                case "showdomainreports":
                                    returnValues.Add(String.Format("showdomainreports={0}", ds.showDomainReports.ToString()));
                                    break;

                                case "showlistmenu":
                                    returnValues.Add(String.Format("showlistmenu={0}", ds.showListMenu.ToString()));
                                    break;

                                case "shownotes":
                                    returnValues.Add(String.Format("shownotes={0}", ds.showNotes.ToString()));
                                    break;

                                case "syncml":
                                    returnValues.Add(String.Format("syncml={0}", ds.syncML.ToString()));
                                    break;


                                case "showspammenu":
                                    returnValues.Add(String.Format("showspammenu={0}", ds.showSpamMenu.ToString()));
                                    break;

                                case "showtasks":
                                    returnValues.Add(String.Format("showtasks={0}", ds.showTasks.ToString()));
                                    break;

                                case "showuserreports":
                                    returnValues.Add(String.Format("showuserreports={0}", ds.showUserReports.ToString()));
                                    break;

                                case "smtpport":
                                    returnValues.Add(String.Format("smtpport={0}", ds.smtpPort.ToString()));
                                    break;

                                case "spamforwardoption":
                                    returnValues.Add(String.Format("spamforwardoption={0}", ds.spamForwardOption.ToString()));
                                    break;

                                case "spamresponderoption":
                                    // As in the defaults method, this name reads spamRelayOption,
                                    // the same field the setter writes for it.
                                    returnValues.Add(String.Format("spamresponderoption={0}", ds.spamRelayOption.ToString()));
                                    break;

                                case "maxmessagesperhour":
                                    returnValues.Add(String.Format("maxmessagesperhour={0}", ds.maxMessagesPerHour.ToString()));
                                    break;

                                case "maxmessagesperhourenabled":
                                    returnValues.Add(String.Format("maxmessagesperhourenabled={0}", ds.maxMessagesPerHourEnabled.ToString()));
                                    break;

                                case "maxsmtpoutbandwidthperhour":
                                    returnValues.Add(String.Format("maxsmtpoutbandwidthperhour={0}", ds.maxSmtpOutBandwidthPerHour.ToString()));
                                    break;

                                case "maxsmtpoutbandwidthperhourenabled":
                                    returnValues.Add(String.Format("maxsmtpoutbandwidthperhourenabled={0}", ds.maxSmtpOutBandwidthPerHourEnabled.ToString()));
                                    break;

                                case "maxbouncesreceivedperhour":
                                    returnValues.Add(String.Format("maxbouncesreceivedperhour={0}", ds.maxBouncesReceivedPerHour.ToString()));
                                    break;

                                case "maxbouncesreceivedperhourenabled":
                                    returnValues.Add(String.Format("maxbouncesreceivedperhourenabled={0}", ds.maxBouncesReceivedPerHourEnabled.ToString()));
                                    break;

                                case "restrictedevents":
                                    // A fresh list is built for each request of this name, and the
                                    // event numbers are joined with commas in stored order.
                                    List<string> eventStr = new List<string>();
                                    // Event numbers are joined as a comma list. For example, 1 and
                                    // 4 give "restrictedevents=1,4".
                                    foreach (int num in ds.restrictedEvents)
                                    {
                                        eventStr.Add(num.ToString());
                                    }
                                    returnValues.Add(String.Format("restrictedevents={0}", String.Join(",", eventStr.ToArray())));
                                    break;
                                #endregion
                            }
                        }
                        catch { }
                    }
                }
                catch
                {
                    r.ResultCode = -4;
                    r.Message = "One or more of the settings you have specified is invalid.";
                    r.Result = false;
                }
            }

            // Entries collected before a failure are still returned alongside the failure code.
            r.settingValues = (string[])returnValues.ToArray(typeof(string));

            return r;
        }

        /// <summary>
        /// Codes: -4 if the current global settings cannot be read or newSettings is null, and -3
        /// if the save fails. Unknown names, entries without '=' and unparsable values are skipped
        /// without affecting the result.
        /// </summary>
        [WebMethod(Description = "Updates the default settings for the specified domain.")]
        public GenericResult SetRequestedDomainDefaults(
        string AuthUserName,
        string AuthPassword,
        string[] newSettings)
        {
            GenericResult r = new GenericResult();
            r.Message = "";
            r.ResultCode = 0;
            r.Result = true;

            //attempt to log in
            UserData a = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);

            //make sure we logged in
            if (a == null)
            {
                r.ResultCode = -20;
                r.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                r.Result = false;
                return r;
            }
            else if (a == UserData.Empty)
            {
                r.ResultCode = -1;
                r.Message = "Failed to log in.";
                r.Result = false;
                return r;
            }
            else if (a.securityFlags.IsSystemAdmin == false)
            {
                r.ResultCode = -20;
                r.Message = "Invalid Permissions.";
                r.Result = false;
                return r;
            }

            GlobalMailSettingsData gms;
            try
            {
                // The current global settings are loaded first, so only the named entries change
                // and everything else is written back unchanged.
                gms = RemoteWrapper.GetGlobalMailSettings(a);

                // The delimiter array is built once and reused for every entry.
                char[] delim = new char[] { '=' };
                foreach (string setting in newSettings)
                {
                    // Each entry is split at the first '=' only, so a value may itself contain
                    // '='. For example, "defaultskin=a=b" sets the skin to "a=b".
                    string[] parts = setting.Split(delim, 2);
                    // An entry without '=' is skipped without any error.
                    if (parts.Length == 2)
                    {
                        // A value that fails to parse is skipped silently while the other entries
                        // still apply. The overall result stays successful.
                        try
                        {
                            // Only the name is trimmed here. Most Parse calls below receive the
                            // raw value, so surrounding spaces can make a value fail and be
                            // skipped.
                            string lower = parts[0].Trim().ToLowerInvariant();
                            switch (lower)
                            {
                                #region settings
                                case "defaultaltsmtpport":
                                    // Int32.Parse is used for ports and counts. A non-numeric or
                                    // out-of-range value throws, and that entry is skipped.
                                    gms.defaultAltSmtpPort = Int32.Parse(parts[1]);
                                    break;

                                case "defaultaltsmtpportenabled":
                                    gms.defaultAltSmtpPortEnabled = Boolean.Parse(parts[1]);
                                    break;

                                case "defaultbypassgreylisting":
                                    gms.defaultBypassGreyListing = Boolean.Parse(parts[1]);
                                    break;

                                case "defaultenabledomainkeys":
                                    gms.defaultEnableDomainKeys = Boolean.Parse(parts[1]);
                                    break;

                                case "defaultenableemailreports":
                                    gms.defaultEnableEmailReports = Boolean.Parse(parts[1]);
                                    break;

                                case "defaultenablepopretrieval":
                                    gms.defaultEnablePopRetrieval = Boolean.Parse(parts[1]);
                                    break;

                                case "defaultimapport":
                                    gms.defaultImapPort = Int32.Parse(parts[1]);
                                    break;

                                case "defaultldapdisallowoptout":
                                    gms.LDAP_DisallowOptOut = Boolean.Parse(parts[1]);
                                    break;

                                case "defaultldapport":
                                    gms.LDAP_Port = Int32.Parse(parts[1]);
                                    break;

                                case "defaultmaxaliases":
                                    gms.defaultMaxAliases = Int32.Parse(parts[1]);
                                    break;

                                case "defaultmaxdomainaliases":
                                    gms.defaultMaxDomainAliases = Int32.Parse(parts[1]);
                                    break;

                                case "defaultmaxdomainsize":
                                    // The value is taken in stored units, with no MB conversion.
                                    // For example, a caller wanting a 500 MB default sends
                                    // "defaultmaxdomainsize=512000".
                                    gms.defaultMaxDomainSize = Int32.Parse(parts[1]);
                                    break;

                                case "defaultmaxdomainusers":
                                    gms.defaultMaxDomainUsers = Int32.Parse(parts[1]);
                                    break;

                                case "defaultmaxlists":
                                    gms.defaultMaxLists = Int32.Parse(parts[1]);
                                    break;

                                case "defaultmaxmailboxsize":
                                    // The mailbox size is likewise stored as sent, with no
                                    // conversion from MB.
                                    gms.defaultMaxMailboxSize = Int32.Parse(parts[1]);
                                    break;

                                case "defaultmaxmessagesize":
                                    gms.defaultMaxMessageSize = Int32.Parse(parts[1]);
                                    break;

                                case "defaultmaxpopretrievalaccounts":
                                    gms.defaultMaxPopRetrievalAccounts = Int32.Parse(parts[1]);
                                    break;

                                case "defaultmaxrecipients":
                                    gms.defaultMaxRecipients = Int32.Parse(parts[1]);
                                    break;

                                case "defaultpopport":
                                    gms.defaultPopPort = Int32.Parse(parts[1]);
                                    break;

                                case "defaultsharedcalendar":
                                    gms.defaultSharedCal = Boolean.Parse(parts[1]);
                                    break;

                                case "defaultsharedcontact":
                                    gms.defaultSharedContact = Boolean.Parse(parts[1]);
                                    break;

                                case "defaultsharedfolder":
                                    gms.defaultSharedFolder = Boolean.Parse(parts[1]);
                                    break;

                                case "defaultsharedgal":
                                    gms.defaultSharedGAL = Boolean.Parse(parts[1]);
                                    break;

                                case "defaultsharednotes":
                                    gms.defaultSharedNotes = Boolean.Parse(parts[1]);
                                    break;

                                case "defaultsharedtasks":
                                    gms.defaultSharedTasks = Boolean.Parse(parts[1]);
                                    break;

                                case "defaultshowcalendar":
                                    gms.defaultShowCalendar = Boolean.Parse(parts[1]);
                                    break;

                                case "defaultshowcontacts":
                                    gms.defaultShowContacts = Boolean.Parse(parts[1]);
                                    break;

                                case "defaultshowcontentfilteringmenu":
                                    gms.defaultShowContentFilteringMenu = Boolean.Parse(parts[1]);
                                    break;

                                case "defaultshowdomainaliasmenu":
                                    gms.defaultShowDomainAliasMenu = Boolean.Parse(parts[1]);
                                    break;

                                case "defaultshowlistmenu":
                                    gms.defaultShowListMenu = Boolean.Parse(parts[1]);
                                    break;

                                case "defaultshownotes":
                                    gms.defaultShowNotes = Boolean.Parse(parts[1]);
                                    break;

                                case "defaultsyncml":
                                    gms.defaultSyncML = Boolean.Parse(parts[1]);
                                    break;

                                case "defaultshowspammenu":
                                    gms.defaultShowSpamMenu = Boolean.Parse(parts[1]);
                                    break;

                                case "defaultshowtasks":
                                    gms.defaultShowTasks = Boolean.Parse(parts[1]);
                                    break;

                                case "defaultskin":
                                    // The skin text is stored exactly as sent, untrimmed.
                                    // "defaultskin=" stores an empty string.
                                    gms.defaultSkin = parts[1];
                                    break;

                                case "defaultsmtpauthenticationrequired":
                                    gms.defaultSmtpAuthenticationRequired = Boolean.Parse(parts[1]);
                                    break;

                                case "defaultsmtpport":
                                    gms.defaultSmtpPort = Int32.Parse(parts[1]);
                                    break;

                                // The enum name must match a RelayForwardSpamType member exactly,
                                // with case significant.
                                case "defaultspamresponderoption":
                                    gms.defaultSpamRelayOption = (RelayForwardSpamType)Enum.Parse(typeof(RelayForwardSpamType), parts[1]);
                                    break;

                                case "defaultspamforwardoption":
                                    // Enum.Parse also accepts a numeric string such as "0" and
                                    // stores that value as the enum, whether or not a named member
                                    // has it.
                                    gms.defaultSpamForwardOption = (RelayForwardSpamType)Enum.Parse(typeof(RelayForwardSpamType), parts[1]);
                                    break;

                                // The incoming value means "restricted", so it is inverted. For
                                // example, "true" stores AllowUnlimitedAutoResponders = false.
                                case "defaultautoresponderrestriction":
                                    gms.defaultAllowUnlimitedAutoResponders = !Boolean.Parse(parts[1]);
                                    break;

                                case "defaultshowuserreports":
                                    gms.defaultShowUserReports = Boolean.Parse(parts[1]);
                                    break;

                                case "defaultshowdomainreports":
                                    gms.defaultShowDomainReports = Boolean.Parse(parts[1]);
                                    break;
                                // A boolean is mapped onto the restriction level: true becomes
                                // Local and false becomes None. No other levels can be set through
                                // this name.
                                case "defaultenablecatchalls":
                                    // The parsed boolean chooses between
                                    // CatchAllRestrictionLevel.Enabled and
                                    // CatchAllRestrictionLevel.Disabled, so any other stored level
                                    // is replaced by one of these two.
                                    gms.defaultCaRestrictionLevel = Boolean.Parse(parts[1]) ? CatchAllRestrictionLevel.Enabled : CatchAllRestrictionLevel.Disabled;
                                    break;

                                case "defaultmaxbouncesreceivedperhour":
                                    // The hourly limits go through Convert.ToInt32 on the trimmed
                                    // value. Non-numeric text throws, and the entry is skipped.
                                    gms.defaultMaxBouncesReceivedPerHour = Convert.ToInt32(parts[1].Trim());
                                    break;

                                case "defaultmaxbouncesreceivedperhourenabled":
                                    gms.defaultMaxBouncesReceivedPerHourEnabled = Boolean.Parse(parts[1]);
                                    break;

                                case "defaultmaxmessagesperhour":
                                    gms.defaultMaxMessagesPerHour = Convert.ToInt32(parts[1].Trim());
                                    break;

                                case "defaultmaxmessagesperhourenabled":
                                    gms.defaultMaxMessagesPerHourEnabled = Boolean.Parse(parts[1]);
                                    break;

                                case "defaultmaxsmtpoutbandwidthperhour":
                                    gms.defaultMaxSmtpOutBandwidthPerHour = Convert.ToInt32(parts[1].Trim());
                                    break;

                                case "defaultmaxsmtpoutbandwidthperhourenabled":
                                    gms.defaultMaxSmtpOutBandwidthPerHourEnabled = Boolean.Parse(parts[1]);
                                    break;

                                case "defaultrestrictedevents":
                                    // Entries that are not numbers are dropped. For example,
                                    // "1,x,3" stores 1 and 3. An empty value replaces the existing
                                    // list with an empty one.
                                    string[] events = parts[1].Trim().Split(',');
                                    List<int> newRestrictedEvents = new List<int>();
                                    foreach (string evt in events)
                                    {
                                        int val;
                                        // TryParse rejects empty pieces, so a trailing comma such
                                        // as "4," stores only 4.
                                        if (Int32.TryParse(evt, out val))
                                        {
                                            newRestrictedEvents.Add(val);
                                        }
                                    }
                                    // The new list replaces the old one as a whole. Changing one
                                    // event requires sending the complete list.
                                    gms.defaultRestrictedEvents = newRestrictedEvents;
                                    break;
                                #endregion
                            }
                        }
                        catch { }
                    }
                }
            }
            catch
            {
                r.ResultCode = -4;
                r.Message = "One or more of the settings you have specified is invalid.";
                r.Result = false;
                return r;
            }

            // Reached only when the global settings were loaded. The changes made above exist only
            // in the local gms until this write.
            try
            {
                // All parsed changes are saved in one write. If it fails, none of them take
                // effect.
                RemoteWrapper.SetGlobalMailSettings(a, gms);
            }
            catch
            {
                r.ResultCode = -3;
                r.Message = "Failed apply the default settings.";
                r.Result = false;
            }
            return r;
        }

        /// <summary>
        /// Per-domain counterpart of SetRequestedDomainDefaults. It loads one domain's settings,
        /// applies the name=value pairs and saves them in one call. Codes: -4 when the domain's
        /// settings cannot be read or newSettings is null, and -3 when the save fails.
        /// </summary>
        [WebMethod(Description = "Updates the settings for the specified domain.")]
        public GenericResult SetRequestedDomainSettings(
        string AuthUserName,
        string AuthPassword,
        string DomainName,
        string[] newSettings)
        {
            GenericResult r = new GenericResult();
            r.Message = "";
            r.ResultCode = 0;
            r.Result = true;

            //attempt to log in
            UserData a = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);

            //make sure we logged in
            if (a == null)
            {
                r.ResultCode = -20;
                r.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                r.Result = false;
                return r;
            }
            else if (a == UserData.Empty)
            {
                r.ResultCode = -1;
                r.Message = "Failed to log in.";
                r.Result = false;
                return r;
            }
            else if (a.securityFlags.IsSystemAdmin == false)
            {
                r.ResultCode = -20;
                r.Message = "Invalid Permissions.";
                r.Result = false;
                return r;
            }

            DomainSettingsData ds;
            // Loading and parsing share this try. Only a failure outside the per-entry catch, such
            // as the initial read or a null array, returns -4.
            try
            {
                // The domain's current settings are loaded, so fields that are not named keep
                // their values.
                ds = RemoteWrapper.GetDomainSettings(a, DomainName);

                char[] delim = new char[] { '=' };
                foreach (string setting in newSettings)
                {
                    // The split is at the first '=' only, so "catchall=a=b" gives the value "a=b".
                    string[] parts = setting.Split(delim, 2);
                    if (parts.Length == 2)
                    {
                        // A bad value is ignored and the remaining entries still apply, so the
                        // result can be success even though some values were not applied.
                        try
                        {
                            string lower = parts[0].Trim().ToLowerInvariant();
                            switch (lower)
                            {
                                #region settings
                                case "altsmtpport":
                                    // Most values here are trimmed before parsing.
                                    // Convert.ToBoolean on a string accepts only true or false, in
                                    // any case, just like Boolean.Parse.
                                    ds.altSmtpPort = Convert.ToInt32(parts[1].Trim());
                                    break;

                                case "altsmtpportenabled":
                                    ds.altSmtpPortEnabled = Convert.ToBoolean(parts[1].Trim());
                                    break;

                                case "bypassgreylisting":
                                    ds.bypassGreyListing = Boolean.Parse(parts[1].Trim());
                                    break;

                                case "catchall":
                                    // The catch-all is stored as the trimmed text, and "catchall="
                                    // sets it to an empty string.
                                    ds.catchAll = parts[1].Trim();
                                    break;

                                case "domainurl":
                                    ds.domainUrl = parts[1].Trim();
                                    break;

                                case "enableemailreports":
                                    ds.enableEmailReports = Boolean.Parse(parts[1].Trim());
                                    break;

                                case "enablepopretrieval":
                                    ds.enablePopRetrieval = Boolean.Parse(parts[1].Trim());
                                    break;

                                case "imapport":
                                    ds.imapPort = Convert.ToInt32(parts[1].Trim());
                                    break;

                                case "isenabled":
                                    // This changes the same flag as EnableDomain and
                                    // DisableDomain, so a batch can enable or disable a domain
                                    // along with other changes.
                                    ds.isEnabled = Convert.ToBoolean(parts[1].Trim());
                                    break;

                                case "ldapdisallowoptout":
                                    ds.LDAP_DisallowOptOut = Convert.ToBoolean(parts[1].Trim());
                                    break;

                                case "ldapport":
                                    ds.LDAP_Port = Convert.ToInt32(parts[1].Trim());
                                    break;

                                case "listcommandaddress":
                                    // Unlike AddDomain and UpdateDomain, this keeps the full
                                    // trimmed value, including any '@' part.
                                    ds.listCommandAddress = parts[1].Trim();
                                    break;

                                case "maxaliases":
                                    ds.maxAliases = Convert.ToInt32(parts[1].Trim());
                                    break;

                                case "maxdomainaliases":
                                    ds.maxDomainAliases = Convert.ToInt32(parts[1].Trim());
                                    break;

                                case "maxlists":
                                    ds.maxLists = Convert.ToInt32(parts[1].Trim());
                                    break;

                                case "maxmessages":
                                    ds.maxMessages = Convert.ToInt32(parts[1].Trim());
                                    break;

                                case "maxmessagesize":
                                    ds.maxMessageSize = Convert.ToInt32(parts[1].Trim());
                                    break;

                                case "maxrecipients":
                                    ds.maxRecipients = Convert.ToInt32(parts[1].Trim());
                                    break;

                                case "maxsize":
                                    // The size is taken in stored units, not MB. No negative check
                                    // is made here, unlike UpdateDomain.
                                    ds.maxSize = Convert.ToInt32(parts[1].Trim());
                                    break;

                                case "maxpopretrievalaccounts":
                                    ds.maxPopRetrievalAccounts = Convert.ToInt32(parts[1].Trim());
                                    break;

                                case "maxusers":
                                    ds.maxUsers = Convert.ToInt32(parts[1].Trim());
                                    break;

                                case "popport":
                                    ds.popPort = Convert.ToInt32(parts[1].Trim());
                                    break;

                                case "requiresmtpauthentication":
                                    ds.requireSmtpAuthentication = Convert.ToBoolean(parts[1].Trim());
                                    break;

                                case "serverip":
                                    // The IP is stored as trimmed text with no format check.
                                    ds.serverIP = parts[1].Trim();
                                    break;

                                case "sharedcalendar":
                                    ds.sharedCalendars = Convert.ToBoolean(parts[1].Trim());
                                    break;

                                case "sharedcontact":
                                    ds.sharedContacts = Convert.ToBoolean(parts[1].Trim());
                                    break;

                                case "sharedfolder":
                                    ds.sharedFolders = Convert.ToBoolean(parts[1].Trim());
                                    break;

                                case "sharedgal":
                                    ds.sharedGlobalAddressList = Convert.ToBoolean(parts[1].Trim());
                                    break;

                                case "sharednotes":
                                    ds.sharedNotes = Convert.ToBoolean(parts[1].Trim());
                                    break;

                                case "sharedtasks":
                                    ds.sharedTasks = Convert.ToBoolean(parts[1].Trim());
                                    break;

                                case "showcalendar":
                                    ds.showCalendar = Convert.ToBoolean(parts[1].Trim());
                                    break;

                                case "showcontacts":
                                    ds.showContacts = Convert.ToBoolean(parts[1].Trim());
                                    break;

                                case "showcontentfilteringmenu":
                                    ds.showContentFilteringMenu = Convert.ToBoolean(parts[1].Trim());
                                    break;

                                case "showdomainaliasmenu":
                                    ds.showDomainAliasMenu = Convert.ToBoolean(parts[1].Trim());
                                    break;

                                case "showlistmenu":
                                    ds.showListMenu = Convert.ToBoolean(parts[1].Trim());
                                    break;

                                case "shownotes":
                                    ds.showNotes = Convert.ToBoolean(parts[1].Trim());
                                    break;

                                case "syncml":
                                    ds.syncML = Convert.ToBoolean(parts[1].Trim());
                                    break;

                                case "showspammenu":
                                    ds.showSpamMenu = Convert.ToBoolean(parts[1].Trim());
                                    break;

                                case "showtasks":
                                    ds.showTasks = Convert.ToBoolean(parts[1].Trim());
                                    break;

                                case "smtpport":
                                    ds.smtpPort = Convert.ToInt32(parts[1].Trim());
                                    break;

                                // The enum name must match exactly, and the value is not trimmed
                                // before parsing.
                                case "spamresponderoption":
                                    ds.spamRelayOption = (RelayForwardSpamType)Enum.Parse(typeof(RelayForwardSpamType), parts[1]);
                                    break;

                                case "spamforwardoption":
                                    // As in the defaults method, Enum.Parse also accepts a numeric
                                    // string and stores that value.
                                    ds.spamForwardOption = (RelayForwardSpamType)Enum.Parse(typeof(RelayForwardSpamType), parts[1]);
                                    break;

                                // The incoming flag means "restricted", so it is stored inverted.
                                // For example, "false" allows unlimited autoresponders.
                                case "autoresponderrestriction":
                                    ds.allowUnlimitedAutoResponders = !Boolean.Parse(parts[1]);
                                    break;

                                case "showuserreports":
                                    ds.showUserReports = Boolean.Parse(parts[1]);
                                    break;

                                case "showdomainreports":
                                    ds.showDomainReports = Boolean.Parse(parts[1]);
                                    break;

                                // Only two levels can be set here: true becomes Local and false
                                // becomes None.
                                case "enablecatchalls":
                                    // The stored level is replaced outright, so a level other than
                                    // these two that was set elsewhere is lost once this name is
                                    // sent.
                                    ds.caRestrictionLevel = Boolean.Parse(parts[1]) ? CatchAllRestrictionLevel.Enabled : CatchAllRestrictionLevel.Disabled;
                                    break;

                                case "enabledomainkeys":
                                    // Turning signing on does not create keys.
                                    // GenerateDomainKeysCert does that, and it refuses to run
                                    // while this flag is false.
                                    ds.enableDomainKeySigning = Boolean.Parse(parts[1]);
                                    break;

                                case "maxmessagesperhour":
                                    ds.maxMessagesPerHour = Convert.ToInt32(parts[1].Trim());
                                    break;

                                case "maxmessagesperhourenabled":
                                    ds.maxMessagesPerHourEnabled = Boolean.Parse(parts[1]);
                                    break;

                                case "maxsmtpoutbandwidthperhour":
                                    ds.maxSmtpOutBandwidthPerHour = Convert.ToInt32(parts[1].Trim());
                                    break;

                                case "maxsmtpoutbandwidthperhourenabled":
                                    ds.maxSmtpOutBandwidthPerHourEnabled = Boolean.Parse(parts[1]);
                                    break;

                                case "maxbouncesreceivedperhour":
                                    ds.maxBouncesReceivedPerHour = Convert.ToInt32(parts[1].Trim());
                                    break;

                                case "maxbouncesreceivedperhourenabled":
                                    ds.maxBouncesReceivedPerHourEnabled = Boolean.Parse(parts[1]);
                                    break;

                                case "restrictedevents":
                                    // Non-numeric pieces are dropped and the existing list is
                                    // replaced as a whole. For example, "2,,5" stores 2 and 5.
                                    string[] events = parts[1].Trim().Split(',');
                                    List<int> newRestrictedEvents = new List<int>();
                                    foreach (string evt in events)
                                    {
                                        int val;
                                        // Duplicate numbers are kept, so "3,3" stores 3 twice.
                                        if (Int32.TryParse(evt, out val))
                                        {
                                            newRestrictedEvents.Add(val);
                                        }
                                    }
                                    ds.restrictedEvents = newRestrictedEvents;
                                    break;
                                #endregion
                            }
                        }
                        catch { }
                    }
                }
            }
            catch
            {
                r.ResultCode = -4;
                r.Message = "One or more of the settings you have specified is invalid.";
                r.Result = false;
                return r;
            }

            // The per-domain settings are written once, after all entries have been parsed.
            try
            {
                // All parsed changes are written together. If the write fails, nothing is saved.
                RemoteWrapper.SetDomainSettings(a, DomainName, ds);
            }
            catch
            {
                r.ResultCode = -3;
                r.Message = "Failed apply the settings for '" + DomainName + "'";
                r.Result = false;
            }
            return r;
        }

        /// <summary>
        /// Deletes a domain, then removes its users' spell-check files and the domain's aliases.
        /// Code -2 is returned if listing users, the delete or the file cleanup throws. The alias
        /// cleanup never changes the result.
        /// </summary>
        [WebMethod(Description = "Deletes the specified domain")]
        public GenericResult DeleteDomain(
        string AuthUserName,
        string AuthPassword,
        string DomainName,
        bool DeleteFiles)
        {
            GenericResult r = new GenericResult();
            r.Message = "";
            r.ResultCode = 0;
            r.Result = true;

            //attempt to log in
            UserData a = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);

            //make sure we logged in
            if (a == null)
            {
                r.ResultCode = -20;
                r.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                r.Result = false;
            }
            else if (a == UserData.Empty)
            {
                r.ResultCode = -1;
                r.Message = "Failed to log in.";
                r.Result = false;
            }
            else if (a.securityFlags.IsSystemAdmin == false)
            {
                r.ResultCode = -20;
                r.Message = "Invalid Permissions.";
                r.Result = false;
            }
            else
            {
                try
                {
                    // The users are listed before the domain is deleted, because afterwards they
                    // can no longer be read, and their addresses are needed to find the
                    // spell-check files.
                    UserData[] uList = RemoteWrapper.ListUsers(a, DomainName);
                    // DeleteFiles is passed straight to the server. This method deletes no domain
                    // folder itself.
                    RemoteWrapper.DeleteDomain(a, DomainName, DeleteFiles);

                    //delete the spell check files of the deleted domain's users
                    string spellPath = EvbeDex.Web.WebPath.PhysicalSpellPath;
                    if (Directory.Exists(spellPath))
                    {
                        // The file list is read once and reused for every user, so a file deleted
                        // for one user is still in the array for later users.
                        string[] swFiles = Directory.GetFiles(spellPath);

                        foreach (UserData u in uList)
                        {
                            foreach (string fileN in swFiles)
                            {
                                // A file matches when its name contains the user's address
                                // anywhere. Only the first matching file for each user is deleted,
                                // because of the break.
                                if (fileN.Contains(u.EmailAddress))
                                {
                                    // If File.Delete throws, the catch below reports -2 even
                                    // though the domain has already been deleted, and the alias
                                    // cleanup is then skipped.
                                    File.Delete(fileN);
                                    break;
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    r.ResultCode = -2;
                    r.Message = "Failed to delete the domain '" + DomainName + "'";
                    r.Result = false;
                }
            }

            // Alias cleanup runs only after a successful login and delete, since a may be null or
            // unprivileged otherwise.
            if (r.Result == false)
                return r;

            //delete domain aliases with the domain
            try
            {
                // Alias failures are ignored, so the delete is reported as successful even if some
                // aliases remain.
                DomainAliasData[] alList = RemoteWrapper.GetDomainAliases(a, DomainName);
                // Aliases are deleted by name, one at a time. The first exception stops the loop
                // and leaves the later aliases in place.
                for (int i = 0; i < alList.Length; i++)
                {
                    RemoteWrapper.DeleteDomainAlias(a, alList[i].Name);
                }
            }
            catch
            {
            }

            return r;
        }

        /// <summary>
        /// Lists all domain names for a system admin. Codes: -2 if ListDomains throws, and -3 if
        /// building the name list fails.
        /// </summary>
        [WebMethod(Description = "Returns a list of all domain names")]
        public DomainListResult GetAllDomains(string AuthUserName,
        string AuthPassword)
        {
            DomainListResult r = new DomainListResult();
            r.Message = "";
            r.ResultCode = 0;
            r.Result = true;
            // The list starts as an empty array, so callers get an empty list rather than null
            // when there are no domains or the login fails.
            r.DomainNames = new string[] { };

            //attempt to log in
            UserData a = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);

            //make sure we logged in
            if (a == null)
            {
                r.ResultCode = -20;
                r.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                r.Result = false;
            }
            else if (a == UserData.Empty)
            {
                r.ResultCode = -1;
                r.Message = "Failed to log in.";
                r.Result = false;
            }
            else if (a.securityFlags.IsSystemAdmin == false)
            {
                r.ResultCode = -20;
                r.Message = "Invalid Permissions.";
                r.Result = false;
            }
            else
            {
                try
                {
                    DomainData[] domains = RemoteWrapper.ListDomains(a);

                    try
                    {
                        ArrayList domainNames = new ArrayList();

                        foreach (DomainData d in domains)
                        {
                            // Names are copied as stored, without trimming or lower-casing.
                            domainNames.Add(d.name);
                        }

                        // With no domains, the preset empty array is kept instead of being
                        // replaced.
                        if (domainNames.Count > 0)
                            r.DomainNames = (string[])domainNames.ToArray(typeof(string));
                    }
                    catch
                    {
                        r.ResultCode = -3;
                        r.Message = "Failed to intrepret the domain list.";
                        r.Result = false;
                    }
                }
                catch (Exception)
                {
                    r.ResultCode = -2;
                    r.Message = "Failed to retrieve the domain list.";
                    r.Result = false;
                }
            }

            return r;
        }

        /// <summary>
        /// Returns the user, list and alias counts and the size of one domain from a single
        /// GetDomain call. Only system admins pass the permission check here. Code -2 is returned
        /// on failure.
        /// </summary>
        [WebMethod(Description = "Returns the usage counts for the specified domain")]
        public DomainCountInfoResult GetDomainCounts(
        string AuthUserName,
        string AuthPassword,
        string DomainName)
        {
            DomainCountInfoResult r = new DomainCountInfoResult();
            r.Message = "";
            r.ResultCode = 0;
            r.Result = true;

            //attempt to log in
            UserData a = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);

            //make sure we logged in
            if (a == null)
            {
                r.ResultCode = -20;
                r.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                r.Result = false;
            }
            else if (a == UserData.Empty)
            {
                r.ResultCode = -1;
                r.Message = "Failed to log in.";
                r.Result = false;
            }
            else if (a.securityFlags.IsSystemAdmin == false)
            {
                r.ResultCode = -20;
                r.Message = "Invalid Permissions.";
                r.Result = false;
            }
            else
            {
                try
                {
                    // An unknown domain or a remote error throws here and becomes -2.
                    DomainData dd = RemoteWrapper.GetDomain(a, DomainName);
                    r.Users = dd.UserCount;
                    r.MailingLists = dd.ListCount;
                    r.Aliases = dd.AliasCount;
                    r.Size = dd.Size;
                }
                catch
                {
                    r.ResultCode = -2;
                    r.Message = "Failed to retrieve the counts for " + DomainName + ".";
                    r.Result = false;
                }
            }

            return r;
        }

        /// <summary>
        /// Returns totals for one domain over a date range: disk usage plus messages and bytes
        /// received and sent. Besides system admins, a user whose own domain equals DomainName,
        /// ignoring case and surrounding spaces, may call it. Codes: -2 if a remote call throws,
        /// and -3 if reading the results throws.
        /// </summary>
        [WebMethod(Description = "Returns the statistics for the specified domain over the specified period of time")]
        public StatInfoResult GetDomainStatistics(
        string AuthUserName,
        string AuthPassword,
        string DomainName,
        DateTime StartDate,
        DateTime EndDate)
        {
            StatInfoResult r = new StatInfoResult();
            r.Message = "";
            r.ResultCode = 0;
            r.Result = true;

            //attempt to log in
            UserData a = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);

            //make sure we logged in
            if (a == null)
            {
                r.ResultCode = -20;
                r.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                r.Result = false;
            }
            else if (a == UserData.Empty)
            {
                r.ResultCode = -1;
                r.Message = "Failed to log in.";
                r.Result = false;
            }
            else if (a.securityFlags.IsSystemAdmin == false && a.domain.Trim().ToLowerInvariant() != DomainName.Trim().ToLowerInvariant())
            {
                r.ResultCode = -20;
                r.Message = "Invalid Permissions.";
                r.Result = false;
            }
            else
            {
                try
                {
                    // Disk usage is read before the statistics, and a failure in either call
                    // reports -2.
                    DiskSpaceUsage du = RemoteWrapper.GetDiskSpaceForDomain(a, DomainName);
                    DomainStatRequest dsrq = new DomainStatRequest();
                    // StartDate is used as given, including any time of day.
                    dsrq.startDate = StartDate;
                    // The end date is pushed to the last second of that day so the whole day is
                    // counted. For example, an EndDate of 10 March 00:00:00 becomes 10 March
                    // 23:59:59. A caller who passes a time of day other than midnight moves the
                    // cutoff by the same amount.
                    dsrq.endDate = EndDate.AddDays(1).AddSeconds(-1);
                    // Time zone index 0 is always used, so the day boundaries do not depend on the
                    // caller.
                    dsrq.timeZoneIndex = 0;
                    // Only these four statistic types are requested, and the switch below maps
                    // each one to a single result field.
                    dsrq.types = new DomainStatType[] { DomainStatType.SmtpIn_Bandwidth, DomainStatType.SmtpOut_Bandwidth, DomainStatType.MessagesIn, DomainStatType.MessagesOut };
                    // The statistics are requested in daily steps, and only each type's total is
                    // used.
                    dsrq.step = StatisticData2Step.Daily;
                    DomainStatResult dsr = RemoteWrapper.GetTotalStatsForDomain(a, DomainName, dsrq);

                    try
                    {
                        // Disk space is copied as reported, without the KB-to-byte multiply
                        // applied to the traffic totals.
                        r.BytesSize = du.diskSpace;
                        // If the server returns a type more than once, the later total overwrites
                        // the earlier one.
                        foreach (DomainStatResultItem dsi in dsr.results)
                        {
                            switch (dsi.type)
                            {
                                case DomainStatType.SmtpIn_Bandwidth:
                                    // The server reports kilobytes; this converts to bytes. The
                                    // cast to long comes first so the multiply cannot overflow an
                                    // int. For example, 2,500,000 KB becomes 2,560,000,000 bytes.
                                    r.BytesReceived = (long)dsi.total * 1024;
                                    continue;
                                case DomainStatType.SmtpOut_Bandwidth:
                                    r.BytesSent = (long)dsi.total * 1024;
                                    continue;
                                case DomainStatType.MessagesIn:
                                    // Message counts are stored as returned, with no scaling.
                                    r.MessagesReceived = dsi.total;
                                    continue;
                                case DomainStatType.MessagesOut:
                                    r.MessagesSent = dsi.total;
                                    continue;
                                // Any other type is ignored. Here continue just moves on to the
                                // next item, which is what break would do at the end of the
                                // switch.
                                default:
                                    continue;
                            }
                        }
                    }
                    catch
                    {
                        r.ResultCode = -3;
                        r.Message = "Failed to intrepret the statistics.";
                        r.Result = false;
                    }
                }
                catch (Exception)
                {
                    r.ResultCode = -2;
                    r.Message = "Failed to retrieve the statistics for " + DomainName + ".";
                    r.Result = false;
                }
            }

            return r;
        }

        /// <summary>
        /// Builds one DomainStatInfo per listed domain, fills disk usage from one bulk call and
        /// traffic from another, and returns all of them. Only system admins may call it. Any
        /// failure in these steps gives -2 and leaves Stats null.
        /// </summary>
        [WebMethod(Description = "Returns the statistics for all domains over the specified period of time")]
        public AllDomainStatResult GetAllDomainStatistics(
        string AuthUserName,
        string AuthPassword,
        DateTime StartDate,
        DateTime EndDate)
        {
            AllDomainStatResult r = new AllDomainStatResult();
            r.Message = "";
            r.ResultCode = 0;
            r.Result = true;

            //attempt to log in
            UserData a = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);

            //make sure we logged in
            if (a == null)
            {
                r.ResultCode = -20;
                r.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                r.Result = false;
            }
            else if (a == UserData.Empty)
            {
                r.ResultCode = -1;
                r.Message = "Failed to log in.";
                r.Result = false;
            }
            else if (a.securityFlags.IsSystemAdmin == false)
            {
                r.ResultCode = -20;
                r.Message = "Invalid Permissions.";
                r.Result = false;
            }
            else
            {
                try
                {
                    // Dates given in reverse order are swapped rather than rejected. Equal dates
                    // also take this branch, which leaves them unchanged and yields a one-day
                    // range.
                    if (StartDate >= EndDate)
                    {
                        // For example, a start of 10 March and an end of 1 March become a start of
                        // 1 March and an end of 10 March.
                        DateTime dt = StartDate;
                        StartDate = EndDate;
                        EndDate = dt;
                    }

                    //Get list of all domains
                    DomainData[] domains = RemoteWrapper.ListDomains(a);

                    //Create the dictionary to store the stats for each domain
                    Dictionary<string, DomainStatInfo> currentInfo = new Dictionary<string, DomainStatInfo>();
                    foreach (DomainData domain in domains)
                    {
                        // Keys are trimmed and lower-cased so that the disk-usage and statistics
                        // lists, which carry their own copies of the name, match regardless of
                        // case or stray spaces. DomainName keeps the original spelling.
                        string domainNameKey = domain.name.Trim().ToLowerInvariant();
                        DomainStatInfo dsi = new DomainStatInfo();
                        dsi.DomainName = domain.name;
                        // Assigning through the indexer instead of Add means two listed domains
                        // whose names differ only in case or spacing share one entry, with the
                        // later one winning.
                        currentInfo[domainNameKey] = dsi;
                    }

                    //Get the size of all domains
                    DiskSpaceUsage[] domainSpace = RemoteWrapper.GetDiskSpaceByDomain(a);
                    foreach (DiskSpaceUsage dsu in domainSpace)
                    {
                        string domainNameKey = dsu.name.Trim().ToLowerInvariant();
                        DomainStatInfo dsr;
                        // Disk usage for a name that is not in the domain list is ignored. A
                        // listed domain with no usage entry keeps a BytesSize of 0.
                        if (currentInfo.TryGetValue(domainNameKey, out dsr))
                        {
                            dsr.BytesSize = dsu.diskSpace;
                            // DomainStatInfo is a struct, so TryGetValue hands back a copy. The
                            // copy must be stored back under the same key, or the size is lost.
                            currentInfo[domainNameKey] = dsr;
                        }
                    }

                    //Create the request to get the stats for all domains
                    DomainStatRequest dsrq = new DomainStatRequest();
                    // The range uses the possibly swapped start date, with its time of day kept.
                    dsrq.startDate = StartDate;
                    // As in the single-domain query, the end date is pushed to 23:59:59 of that
                    // day. This runs after the swap above, so it always extends the later of the
                    // two dates.
                    dsrq.endDate = EndDate.AddDays(1).AddSeconds(-1);
                    // Time zone index 0 and daily steps match the single-domain query, so both
                    // methods compute totals on the same basis.
                    dsrq.timeZoneIndex = 0;
                    dsrq.types = new DomainStatType[] { DomainStatType.SmtpIn_Bandwidth, DomainStatType.SmtpOut_Bandwidth, DomainStatType.MessagesIn, DomainStatType.MessagesOut };
                    dsrq.step = StatisticData2Step.Daily;
                    
                    //Get the stats
                    DomainStatResult[] statArray = RemoteWrapper.GetStatsByDomain(a, dsrq);
                    // Statistics for a domain not in the list are skipped by the ContainsKey check
                    // below.
                    foreach (DomainStatResult dsr in statArray)
                    {
                        string domainNameKey = dsr.domainName.Trim().ToLowerInvariant();
                        
                        //Get the domain stats for this domain
                        if (!currentInfo.ContainsKey(domainNameKey))
                            continue;
                        // This copy already holds DomainName and BytesSize from the earlier
                        // passes, so those carry over when it is written back.
                        DomainStatInfo dsi = currentInfo[domainNameKey];

                        //Check the domain piece of the stat result
                        foreach (DomainStatResultItem srt in dsr.results)
                        {
                            switch (srt.type)
                            {
                                case DomainStatType.SmtpIn_Bandwidth:
                                    // The cast to long happens before the multiply, so the product
                                    // is computed in 64 bits. For example, 3,000,000 KB gives
                                    // 3,072,000,000 bytes, which is beyond the range of an int.
                                    dsi.BytesReceived = (long)srt.total * 1024;
                                    continue;
                                case DomainStatType.SmtpOut_Bandwidth:
                                    dsi.BytesSent = (long)srt.total * 1024;
                                    continue;
                                case DomainStatType.MessagesIn:
                                    dsi.MessagesReceived = srt.total;
                                    continue;
                                case DomainStatType.MessagesOut:
                                    dsi.MessagesSent = srt.total;
                                    continue;
                                default:
                                    continue;
                            }
                        }

                        // dsi is a copy of the dictionary's struct value. Without this write-back,
                        // the counters set in the loop above would be dropped.
                        currentInfo[domainNameKey] = dsi;
                    }

                    //Add the domain stats to the return list
                    List<DomainStatInfo> finalStats = new List<DomainStatInfo>();
                    // Dictionary order is not defined, so callers should not rely on the order of
                    // Stats.
                    foreach (DomainStatInfo dsInfo in currentInfo.Values)
                    {
                        finalStats.Add(dsInfo);
                    }
                    // An empty domain list yields an empty array, not null.
                    r.Stats = finalStats.ToArray();
                }
                catch (Exception)
                {
                    r.ResultCode = -2;
                    r.Message = "Failed to retreive the domain list";
                    r.Result = false;
                }
            }

            return r;
        }

        /// <summary>
        /// Returns the user name of a domain's primary admin. System admins and users of that same
        /// domain may call it. Code -2 is returned if the lookup throws, and PrimaryAdmin then
        /// stays empty.
        /// </summary>
        [WebMethod(Description = "Gets the primary domain admin of the specified domain")]
        public PrimaryDomainAdminResult GetPrimaryDomainAdmin(
        string AuthUserName,
        string AuthPassword,
        string DomainName)
        {
            PrimaryDomainAdminResult r = new PrimaryDomainAdminResult();
            r.Message = "";
            r.ResultCode = 0;
            r.Result = true;
            r.PrimaryAdmin = "";

            //attempt to log in
            UserData a = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);

            //make sure we logged in
            if (a == null)
            {
                r.ResultCode = -20;
                r.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                r.Result = false;
            }
            else if (a == UserData.Empty)
            {
                r.ResultCode = -1;
                r.Message = "Failed to log in.";
                r.Result = false;
            }
            else if (a.securityFlags.IsSystemAdmin == false && a.domain.Trim().ToLowerInvariant() != DomainName.Trim().ToLowerInvariant())
            {
                r.ResultCode = -20;
                r.Message = "Invalid Permissions.";
                r.Result = false;
            }
            else
            {
                try
                {
                    UserData ud = RemoteWrapper.GetPrimaryDomainAdmin(a, DomainName);
                    // Only the user name is returned, not a full address.
                    r.PrimaryAdmin = ud.userName;
                }
                catch (Exception)
                {
                    r.ResultCode = -2;
                    r.Message = "Failed to get the primary admin.";
                    r.Result = false;
                }
            }

            return r;
        }

        /// <summary>
        /// Makes AdminUserName the primary admin of DomainName. Besides system admins, a caller
        /// whose own domain matches, ignoring case and surrounding spaces, is accepted. Code -2 is
        /// returned if the server rejects the change. This method does not check that the user
        /// exists.
        /// </summary>
        [WebMethod(Description = "Sets the specified user to be the primary domain admin of the specified domain")]
        public GenericResult SetPrimaryDomainAdmin(
        string AuthUserName,
        string AuthPassword,
        string DomainName,
        string AdminUserName)
        {
            GenericResult r = new GenericResult();
            r.Message = "";
            r.ResultCode = 0;
            r.Result = true;
            
            //attempt to log in
            UserData a = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);

            //make sure we logged in
            if (a == null)
            {
                r.ResultCode = -20;
                r.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                r.Result = false;
            }
            else if (a == UserData.Empty)
            {
                r.ResultCode = -1;
                r.Message = "Failed to log in.";
                r.Result = false;
            }
            else if (a.securityFlags.IsSystemAdmin == false && a.domain.Trim().ToLowerInvariant() != DomainName.Trim().ToLowerInvariant())
            {
                r.ResultCode = -20;
                r.Message = "Invalid Permissions.";
                r.Result = false;
            }
            else
            {
                try
                {
                    // The name is passed unchanged. Any check that it is a user of the domain is
                    // left to the server.
                    RemoteWrapper.SetPrimaryDomainAdmin(a, DomainName, AdminUserName);
                }
                catch (Exception)
                {
                    r.ResultCode = -2;
                    r.Message = "Failed to set the primary admin.";
                    r.Result = false;
                }
            }

            return r;
        }

        /// <summary>
        /// Reports the server-wide defaults in the DomainSettingsResult shape. Path holds the root
        /// mail path and the sizes are converted to MB, while fields not assigned here, such as
        /// ServerIP and ShowStatsMenu, keep their defaults. Code -2 is returned on failure.
        /// </summary>
        [WebMethod(Description = "Returns the default domain settings in a DomainSettingsResult object")]
        public DomainSettingsResult GetDomainDefaults(
        string AuthUserName,
        string AuthPassword)
        {
            DomainSettingsResult r = new DomainSettingsResult();
            r.Message = "";
            r.ResultCode = 0;
            r.Result = true;


            //attempt to log in
            UserData a = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);

            //make sure we logged in
            if (a == null)
            {
                r.ResultCode = -20;
                r.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                r.Result = false;
            }
            else if (a == UserData.Empty)
            {
                r.ResultCode = -1;
                r.Message = "Failed to log in.";
                r.Result = false;
            }
            else if (a.securityFlags.IsSystemAdmin == false)
            {
                r.ResultCode = -20;
                r.Message = "Invalid Permissions.";
                r.Result = false;
            }
            else
            {
                try
                {
                    // One read of the global settings supplies every field below.
                    GlobalMailSettingsData gms = RemoteWrapper.GetGlobalMailSettings(a);
                    r.Path = gms.rootMailPath;
                    r.ImapPort = gms.defaultImapPort;
                    r.PopPort = gms.defaultPopPort;
                    r.SmtpPort = gms.defaultSmtpPort;
                    r.MaxAliases = gms.defaultMaxAliases;
                    // The stored value is divided by 1024 with integer division, so any remainder
                    // is dropped. For example, 1,536 becomes 1.
                    r.MaxDomainSizeInMB = gms.defaultMaxDomainSize / 1024; //base units to display units
                    r.MaxDomainUsers = gms.defaultMaxDomainUsers;
                    // This is integer division by 1024, so a stored 524,288 is reported as 512 and
                    // any remainder is truncated.
                    r.MaxMailboxSizeInMB = gms.defaultMaxMailboxSize / 1024; //base units to display units
                    r.MaxMessageSize = gms.defaultMaxMessageSize;
                    r.MaxRecipients = gms.defaultMaxRecipients;
                    r.ShowContentFilteringMenu = gms.defaultShowContentFilteringMenu;
                    r.ShowSpamMenu = gms.defaultShowSpamMenu;
                    r.RequireSmtpAuthentication = gms.defaultSmtpAuthenticationRequired;
                    r.ShowDomainAliasMenu = gms.defaultShowDomainAliasMenu;
                    r.MaxDomainAliases = gms.defaultMaxDomainAliases;
                    r.MaxLists = gms.defaultMaxLists;
                    r.ShowListMenu = gms.defaultShowListMenu;
                    // The list command address is not read from the global settings; this fixed
                    // value is always returned.
                    r.ListCommandAddress = "stList";
                }
                catch (Exception)
                {
                    r.ResultCode = -2;
                    r.Message = "Failed to get the default domain settings.";
                    r.Result = false;
                }
            }

            return r;
        }

        [WebMethod(Description = "Disable the given domain")]
        public GenericResult DisableDomain(
        string AuthUserName,
        string AuthPassword,
        string domainName)
        {
           // Passes false to the shared helper, so the result codes are those of
           // EnableDisableDomain.
           return EnableDisableDomain(AuthUserName, AuthPassword, domainName, false);
        }

        [WebMethod(Description = "Enable the given domain")]
        public GenericResult EnableDomain(
        string AuthUserName,
        string AuthPassword,
        string domainName)
        {
            // Passes true to the shared helper.
            return EnableDisableDomain(AuthUserName, AuthPassword, domainName, true);
        }

        /// <summary>
        /// This is shared by EnableDomain and DisableDomain. It reads the settings, flips only
        /// isEnabled, and writes everything back.
        /// </summary>
        private GenericResult EnableDisableDomain(
        string AuthUserName,
        string AuthPassword,
        string domainName,
        bool enable)
        {
            GenericResult r = new GenericResult();
            r.Message = "";
            r.ResultCode = 0;
            r.Result = true;

            //attempt to log in
            UserData a = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);

            //make sure we logged in
            if (a == null)
            {
                r.ResultCode = -20;
                r.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                r.Result = false;
            }
            else if (a == UserData.Empty)
            {
                r.ResultCode = -1;
                r.Message = "Failed to log in.";
                r.Result = false;
            }
            else if (a.securityFlags.IsSystemAdmin == false)
            {
                r.ResultCode = -20;
                r.Message = "Invalid Permissions.";
                r.Result = false;
            }
            else
            {
                // Every other setting is read and written back unchanged, so only the enabled
                // state changes.
                try
                {
                    // An unknown domain throws here, and the result is -2 with nothing written.
                    DomainSettingsData ds = RemoteWrapper.GetDomainSettings(a, domainName);
                    ds.isEnabled = enable;
                    RemoteWrapper.SetDomainSettings(a, domainName, ds);
                }
                catch (Exception)
                {
                    r.ResultCode = -2;
                    // The verb in the message follows the flag. For example, a failed disable of
                    // "x" reads "Failed to disable the domain 'x'."
                    r.Message = String.Format("Failed to {0} the domain '{1}'.", enable ? "enable" : "disable", domainName);
                    r.Result = false;
                }
            }

            return r;

        }

        /// <summary>
        /// Returns only the folder path of a domain. System admins and users of that domain may
        /// call it. Code -2 is returned on failure.
        /// </summary>
        [WebMethod(Description = "Returns the default domain settings in a DomainSettingsResult object")]
        public DomainInfoResult GetDomainInfo(
        string AuthUserName,
        string AuthPassword,
        string domainName)
        {
            DomainInfoResult r = new DomainInfoResult();
            r.Message = "";
            r.ResultCode = 0;
            r.Result = true;

            //attempt to log in
            UserData a = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);

            //make sure we logged in
            if (a == null)
            {
                r.ResultCode = -20;
                r.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                r.Result = false;
            }
            else if (a == UserData.Empty)
            {
                r.ResultCode = -1;
                r.Message = "Failed to log in.";
                r.Result = false;
            }
            else if (a.securityFlags.IsSystemAdmin == false && a.domain.Trim().ToLowerInvariant() != domainName.Trim().ToLowerInvariant())
            {
                r.ResultCode = -20;
                r.Message = "Invalid Permissions.";
                r.Result = false;
            }
            else
            {
                try
                {
                    EvbeDex.ZallaLio.Remoting.DomainData dsi = RemoteWrapper.GetDomain(a, domainName);
                    // The path is copied from the domain record, not from the domain settings.
                    r.Path = dsi.path;
                }
                catch (Exception)
                {
                    r.ResultCode = -2;
                    r.Message = "Failed to get the domain information.";
                    r.Result = false;
                }
            }

            return r;
        }

        /// <summary>
        /// Returns one domain's main settings in DomainSettingsResult. System admins and users of
        /// that domain may call it. Code -2 is returned if either remote lookup throws.
        /// </summary>
        [WebMethod(Description = "Returns the default domain settings in a DomainSettingsResult object")]
        public DomainSettingsResult GetDomainSettings(
        string AuthUserName,
        string AuthPassword,
        string domainName)
        {
            DomainSettingsResult r = new DomainSettingsResult();
            r.Message = "";
            r.ResultCode = 0;
            r.Result = true;

            //attempt to log in
            UserData a = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);

            //make sure we logged in
            if (a == null)
            {
                r.ResultCode = -20;
                r.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                r.Result = false;
            }
            else if (a == UserData.Empty)
            {
                r.ResultCode = -1;
                r.Message = "Failed to log in.";
                r.Result = false;
            }
            else if (a.securityFlags.IsSystemAdmin == false && a.domain.Trim().ToLowerInvariant() != domainName.Trim().ToLowerInvariant())
            {
                r.ResultCode = -20;
                r.Message = "Invalid Permissions.";
                r.Result = false;
            }
            else
            {
                try
                {
                    DomainSettingsData ds = RemoteWrapper.GetDomainSettings(a, domainName);

                    // The path comes from a separate domain lookup, so a failure there also
                    // returns -2.
                    r.Path = RemoteWrapper.GetDomain(a, domainName).path;
                    r.ServerIP = ds.serverIP;
                    r.ImapPort = ds.imapPort;
                    r.PopPort = ds.popPort;
                    r.SmtpPort = ds.smtpPort;
                    r.MaxAliases = ds.maxAliases;
                    // The size is converted back to MB by integer division. For example, 512,000
                    // gives 500, while 1,500 gives 1.
                    r.MaxDomainSizeInMB = ds.maxSize / 1024; //base units to display units
                    r.MaxDomainUsers = ds.maxUsers;
                    // This is integer division by 1024, so any fraction of a MB is dropped.
                    r.MaxMailboxSizeInMB = ds.maxMailboxSize / 1024; //base units to display units
                    r.MaxMessageSize = ds.maxMessageSize;
                    r.MaxRecipients = ds.maxRecipients;
                    r.ShowContentFilteringMenu = ds.showContentFilteringMenu;
                    r.ShowSpamMenu = ds.showSpamMenu;
                    r.RequireSmtpAuthentication = ds.requireSmtpAuthentication;
                    r.ShowDomainAliasMenu = ds.showDomainAliasMenu;
                    r.MaxDomainAliases = ds.maxDomainAliases;
                    r.ShowListMenu = ds.showListMenu;
                    r.MaxLists = ds.maxLists;
                    // The list command address is returned exactly as stored.
                    r.ListCommandAddress = ds.listCommandAddress;
                }
                catch (Exception)
                {
                    r.ResultCode = -2;
                    r.Message = "Failed to get the domain settings.";
                    r.Result = false;
                }
            }

            return r;
        }

        /// <summary>
        /// Returns every domain forwarding block with its ID, target address and domain list.
        /// includeDomains is passed on to the server. Code -2 is returned on failure.
        /// </summary>
        [WebMethod(Description = "Returns the domain forwarding info in a DomainForwardInfoResult object")]
        public DomainForwardInfoResult GetDomainForwarding(
        string AuthUserName,
        string AuthPassword,
        bool includeDomains)
        {
            DomainForwardInfoResult r = new DomainForwardInfoResult();
            r.Message = "";
            r.ResultCode = 0;
            r.Result = true;

            //attempt to log in
            UserData a = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);

            //make sure we logged in
            if (a == null)
            {
                r.ResultCode = -20;
                r.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                r.Result = false;
            }
            else if (a == UserData.Empty)
            {
                r.ResultCode = -1;
                r.Message = "Failed to log in.";
                r.Result = false;
            }
            else if (a.securityFlags.IsSystemAdmin == false)
            {
                r.ResultCode = -20;
                r.Message = "Invalid Permissions.";
                r.Result = false;
            }
            else
            {
                try
                {
                    DomainForwardingData gms = RemoteWrapper.GetDomainForwarding(a, includeDomains);
                    // The array is sized to the server's block count. If includeDomains is false,
                    // each block's domains are passed through as the server returned them.
                    r.blocks = new DomainForwardBlockInfo[gms.blocks.Length];
                    for (int i = 0; i < gms.blocks.Length; i++)
                    {
                        r.blocks[i] = new DomainForwardBlockInfo();
                        r.blocks[i].blockID = gms.blocks[i].blockID;
                        r.blocks[i].targetAddress = gms.blocks[i].targetAddress;
                        // The domain array is assigned directly from the server's block, not
                        // rebuilt element by element.
                        r.blocks[i].domains = gms.blocks[i].domains;
                    }
                }
                catch (Exception)
                {
                    r.ResultCode = -2;
                    r.Message = "Failed to get the domain forwarding information.";
                    r.Result = false;
                }
            }

            return r;
        }

        /// <summary>
        /// Looks up one forwarding block by its ID. Code -2 is returned if the lookup throws.
        /// </summary>
        [WebMethod(Description = "Returns the domain forwarding block settings in a DomainForwardBlockInfoResult object")]
        public DomainForwardBlockInfoResult GetDomainForwardingBlock(
        string AuthUserName,
        string AuthPassword,
        int blockID)
        {
            DomainForwardBlockInfoResult r = new DomainForwardBlockInfoResult();
            r.Message = "";
            r.ResultCode = 0;
            r.Result = true;

            //attempt to log in
            UserData a = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);

            //make sure we logged in
            if (a == null)
            {
                r.ResultCode = -20;
                r.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                r.Result = false;
            }
            else if (a == UserData.Empty)
            {
                r.ResultCode = -1;
                r.Message = "Failed to log in.";
                r.Result = false;
            }
            else if (a.securityFlags.IsSystemAdmin == false)
            {
                r.ResultCode = -20;
                r.Message = "Invalid Permissions.";
                r.Result = false;
            }
            else
            {
                try
                {
                    DomainForwardingBlockData gms = RemoteWrapper.GetDomainForwardingBlock(a, blockID);
                    // The result struct's nested block starts with default values, and they stay
                    // that way if the lookup throws.
                    r.domainForwardBlock.blockID = gms.blockID;
                    r.domainForwardBlock.targetAddress = gms.targetAddress;
                    r.domainForwardBlock.domains = gms.domains;
                }
                catch (Exception)
                {
                    r.ResultCode = -2;
                    r.Message = "Failed to get the domain forwarding block information.";
                    r.Result = false;
                }
            }

            return r;
        }

        /// <summary>
        /// Finds a block by target address, then fetches it by ID. The first pass asks for the list
        /// with includeDomains false, so the domains in the result come from the second call. Code
        /// -2 is returned on failure.
        /// </summary>
        [WebMethod(Description = "Returns the domain forwarding block settings in a DomainForwardBlockInfoResult object")]
        public DomainForwardBlockInfoResult GetDomainForwardingBlockByTargetAddress(
        string AuthUserName,
        string AuthPassword,
        string targetAddress)
        {
            DomainForwardBlockInfoResult r = new DomainForwardBlockInfoResult();
            r.Message = "";
            r.ResultCode = 0;
            r.Result = true;

            //attempt to log in
            UserData a = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);

            //make sure we logged in
            if (a == null)
            {
                r.ResultCode = -20;
                r.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                r.Result = false;
            }
            else if (a == UserData.Empty)
            {
                r.ResultCode = -1;
                r.Message = "Failed to log in.";
                r.Result = false;
            }
            else if (a.securityFlags.IsSystemAdmin == false)
            {
                r.ResultCode = -20;
                r.Message = "Invalid Permissions.";
                r.Result = false;
            }
            else
            {
                try
                {
                    DomainForwardingData dfd = RemoteWrapper.GetDomainForwarding(a, false);
                    int blockID = -1;
                    // Matching ignores case and surrounding spaces, and the first block that
                    // matches wins.
                    targetAddress = targetAddress.Trim().ToLowerInvariant();
                    foreach (DomainForwardingBlockData d1 in dfd.blocks)
                    {
                        if (d1.targetAddress.Trim().ToLowerInvariant() == targetAddress)
                        {
                            blockID = d1.blockID;
                            break;
                        }
                    }
                    // When no block matches, the call still succeeds with a default
                    // domainForwardBlock, so callers must check blockID or targetAddress.
                    if (blockID != -1)
                    {
                        // The block is fetched again by ID, so the returned data comes from this
                        // second call and not from the search list.
                        DomainForwardingBlockData d = RemoteWrapper.GetDomainForwardingBlock(a, blockID);
                        r.domainForwardBlock.blockID = d.blockID;
                        r.domainForwardBlock.targetAddress = d.targetAddress;
                        r.domainForwardBlock.domains = d.domains;
                    }
                }
                catch (Exception)
                {
                    r.ResultCode = -2;
                    r.Message = "Failed to get the domain forwarding block information.";
                    r.Result = false;
                }
            }

            return r;
        }

        /// <summary>
        /// Replaces a block's target address and domain list by ID. The final argument is always
        /// false from this service. Code -2 is returned on failure.
        /// </summary>
        [WebMethod(Description = "Updates the target address and domains in a domain forwarding block")]
        public GenericResult SetDomainForwardingBlock(
        string AuthUserName,
        string AuthPassword,
        int blockID,
        string targetAddress,
        string[] domains)
        {
            GenericResult r = new GenericResult();
            r.Message = "";
            r.ResultCode = 0;
            r.Result = true;

            //attempt to log in
            UserData a = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);

            //make sure we logged in
            if (a == null)
            {
                r.ResultCode = -20;
                r.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                r.Result = false;
            }
            else if (a == UserData.Empty)
            {
                r.ResultCode = -1;
                r.Message = "Failed to log in.";
                r.Result = false;
            }
            else if (a.securityFlags.IsSystemAdmin == false)
            {
                r.ResultCode = -20;
                r.Message = "Invalid Permissions.";
                r.Result = false;
            }
            else
            {
                try
                {
                    // targetAddress and domains are passed through unchanged, so the stored
                    // address keeps the caller's case and spacing.
                    RemoteWrapper.SetDomainForwardingBlock(a, blockID, targetAddress, domains, false);
                }
                catch (Exception)
                {
                    r.ResultCode = -2;
                    r.Message = "Failed to set the domain forwarding block information.";
                    r.Result = false;
                }
            }

            return r;
        }

        /// <summary>
        /// Finds a block by its current target address and rewrites it with the given domains. Code
        /// -2 is returned on failure. A target that matches nothing returns success without
        /// changing anything.
        /// </summary>
        [WebMethod(Description = "Updates the target address and domains in a domain forwarding block")]
        public GenericResult SetDomainForwardingBlockByTargetAddress(
        string AuthUserName,
        string AuthPassword,
        string targetAddress,
        string[] domains)
        {
            GenericResult r = new GenericResult();
            r.Message = "";
            r.ResultCode = 0;
            r.Result = true;

            //attempt to log in
            UserData a = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);

            //make sure we logged in
            if (a == null)
            {
                r.ResultCode = -20;
                r.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                r.Result = false;
            }
            else if (a == UserData.Empty)
            {
                r.ResultCode = -1;
                r.Message = "Failed to log in.";
                r.Result = false;
            }
            else if (a.securityFlags.IsSystemAdmin == false)
            {
                r.ResultCode = -20;
                r.Message = "Invalid Permissions.";
                r.Result = false;
            }
            else
            {
                try
                {
                    DomainForwardingData dfd = RemoteWrapper.GetDomainForwarding(a, false);
                    int blockID = -1;
                    // The target is trimmed and lower-cased here, and this normalized form is what
                    // gets written back to the block below.
                    targetAddress = targetAddress.Trim().ToLowerInvariant();
                    foreach (DomainForwardingBlockData d1 in dfd.blocks)
                    {
                        if (d1.targetAddress.Trim().ToLowerInvariant() == targetAddress)
                        {
                            blockID = d1.blockID;
                            break;
                        }
                    }
                    // An unknown target address changes nothing, yet the result is still success.
                    if (blockID != -1)
                    {
                        RemoteWrapper.SetDomainForwardingBlock(a, blockID, targetAddress, domains, false);
                    }
                }
                catch (Exception)
                {
                    r.ResultCode = -2;
                    r.Message = "Failed to set the domain forwarding block information.";
                    r.Result = false;
                }
            }

            return r;
        }

        /// <summary>
        /// Adds a new forwarding block with the given target address and domains. Code -2 is
        /// returned on failure.
        /// </summary>
        [WebMethod(Description = "Adds a domain forwarding block")]
        public GenericResult AddDomainForwardingBlock(
        string AuthUserName,
        string AuthPassword,
        string targetAddress,
        string[] domains)
        {
            GenericResult r = new GenericResult();
            r.Message = "";
            r.ResultCode = 0;
            r.Result = true;

            //attempt to log in
            UserData a = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);

            //make sure we logged in
            if (a == null)
            {
                r.ResultCode = -20;
                r.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                r.Result = false;
            }
            else if (a == UserData.Empty)
            {
                r.ResultCode = -1;
                r.Message = "Failed to log in.";
                r.Result = false;
            }
            else if (a.securityFlags.IsSystemAdmin == false)
            {
                r.ResultCode = -20;
                r.Message = "Invalid Permissions.";
                r.Result = false;
            }
            else
            {
                try
                {
                    // Blocks are not checked for a duplicate target address before adding, so the
                    // lookups by address will only ever find the first one.
                    RemoteWrapper.AddDomainForwardingBlock(a, targetAddress, domains, false);
                }
                catch (Exception)
                {
                    r.ResultCode = -2;
                    r.Message = "Failed to set the domain forwarding block information.";
                    r.Result = false;
                }
            }

            return r;
        }

        /// <summary>
        /// Deletes a forwarding block by ID. Code -2 is returned if the server call throws.
        /// </summary>
        [WebMethod(Description = "Deletes a domain forwarding block")]
        public GenericResult DeleteDomainForwardingBlock(
        string AuthUserName,
        string AuthPassword,
        int blockID)
        {
            GenericResult r = new GenericResult();
            r.Message = "";
            r.ResultCode = 0;
            r.Result = true;

            //attempt to log in
            UserData a = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);

            //make sure we logged in
            if (a == null)
            {
                r.ResultCode = -20;
                r.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                r.Result = false;
            }
            else if (a == UserData.Empty)
            {
                r.ResultCode = -1;
                r.Message = "Failed to log in.";
                r.Result = false;
            }
            else if (a.securityFlags.IsSystemAdmin == false)
            {
                r.ResultCode = -20;
                r.Message = "Invalid Permissions.";
                r.Result = false;
            }
            else
            {
                try
                {
                    RemoteWrapper.DeleteDomainForwardingBlock(a, blockID);
                }
                catch (Exception)
                {
                    r.ResultCode = -2;
                    r.Message = "Failed to delete the domain forwarding block information.";
                    r.Result = false;
                }
            }

            return r;
        }

        /// <summary>
        /// Deletes the first forwarding block whose target address matches, ignoring case and
        /// surrounding spaces. Code -2 is returned on failure.
        /// </summary>
        [WebMethod(Description = "Deletes a domain forwarding block")]
        public GenericResult DeleteDomainForwardBlockByTargetAddress(
        string AuthUserName,
        string AuthPassword,
        string targetAddress)
        {
            GenericResult r = new GenericResult();
            r.Message = "";
            r.ResultCode = 0;
            r.Result = true;

            //attempt to log in
            UserData a = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);

            //make sure we logged in
            if (a == null)
            {
                r.ResultCode = -20;
                r.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                r.Result = false;
            }
            else if (a == UserData.Empty)
            {
                r.ResultCode = -1;
                r.Message = "Failed to log in.";
                r.Result = false;
            }
            else if (a.securityFlags.IsSystemAdmin == false)
            {
                r.ResultCode = -20;
                r.Message = "Invalid Permissions.";
                r.Result = false;
            }
            else
            {
                try
                {
                    // The list is requested without domains, since only IDs and target addresses
                    // are needed to find the block.
                    DomainForwardingData dfd = RemoteWrapper.GetDomainForwarding(a, false);
                    int blockID = -1;
                    // The match ignores case and surrounding spaces. Only the first matching block
                    // is deleted.
                    targetAddress = targetAddress.Trim().ToLowerInvariant();
                    foreach (DomainForwardingBlockData d1 in dfd.blocks)
                    {
                        if (d1.targetAddress.Trim().ToLowerInvariant() == targetAddress)
                        {
                            blockID = d1.blockID;
                            break;
                        }
                    }
                    // A target that is not found is treated as success without deleting anything.
                    if(blockID != -1)
                        RemoteWrapper.DeleteDomainForwardingBlock(a, blockID);
                }
                catch (Exception)
                {
                    r.ResultCode = -2;
                    r.Message = "Failed to delete the domain forwarding block information.";
                    r.Result = false;
                }
            }

            return r;
        }
    }
}
