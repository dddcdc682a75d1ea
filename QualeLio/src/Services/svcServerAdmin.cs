/*
 * Exposes a SOAP web service that lets a system administrator read server status, read and write
 * global mail settings, read the spool message count, and list, fetch, add, update and remove
 * gateways. Every web method follows the same sequence. It builds a result struct preset to
 * success (Result true, code 0, empty message), authenticates through
 * HelperClasses.RemoteWrapper.Login, rejects any caller that is not a system admin, then calls
 * RemoteWrapper operations, mostly inside a try block, and copies the outcome into the result. The
 * class has no fields, so calls share no state and each request carries its own credentials.
 * Failures caught by the methods are reported through ResultCode and Message, not as SOAP faults:
 * -20 for a refused login or missing admin rights, -1 for bad credentials, -5 for exceptions, and
 * -6 for an unknown gateway guid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.Services;
using System.Web.Services.Protocols;
using EvbeDex.ZallaLio.Remoting;

namespace QualeLio.Services
{
    /// <summary>
    /// ASMX service class whose attributes declare its XML namespace and Basic Profile 1.1
    /// conformance, and keep it out of the designer toolbox. The nested result structs are returned
    /// by value and serialized as their public fields. A field a method never assigns therefore
    /// reaches the client with its default value: null for strings and arrays, false for bools and
    /// 0 for ints.
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class svcServerAdmin : System.Web.Services.WebService
    {
        #region metadata structrure
        /// <summary>
        /// Struct that stores metadata information about the ServerStatus.
        /// </summary>
        public struct RequestStatusResult
        {
            /// <summary>
            /// The result of the API call.
            /// </summary>
            public bool Result;
            /// <summary>
            ///  The result code of the API call.
            /// </summary>
            public int ResultCode;
            /// <summary>
            /// The result message of the API call.
            /// </summary>
            public string Message;
            /// <summary>
            /// Contains the list of settings that were requested
            /// as key value pairs.
            /// </summary>
            public string[] KeyValuePairs;
        }
        /// <summary>
        /// Struct that stores the requested system settings.
        /// </summary>
        public struct RequestSettingsResult
        {
            /// <summary>
            /// The result of the API call.
            /// </summary>
            public bool Result;
            /// <summary>
            ///  The result code of the API call.
            /// </summary>
            public int ResultCode;
            /// <summary>
            /// The result message of the API call.
            /// </summary>
            public string Message;
            /// <summary>
            /// Contains the list of settings that were requested
            /// as key value pairs.
            /// </summary>
            public string[] KeyValuePairs;
        }

        /// <summary>
        /// The generic result class returns the success or failure of the API call along with a message and a result code.
        /// </summary>
        public struct GenericResult
        {
            /// <summary>
            /// The result of the API call.
            /// </summary>
            public bool Result;
            /// <summary>
            /// The result code of the API call.
            /// </summary>
            public int ResultCode;
            /// <summary>
            /// The result message of the API call.
            /// </summary>
            public string Message;
        }

        /// <summary>
        /// The result class for requesting the message count.  This is for the Spool
        /// on this server.
        /// </summary>
        public struct MessageCountResult
        {
            /// <summary>
            /// The result of the API call.
            /// </summary>
            public bool Result;
            /// <summary>
            /// The result code of the API call.
            /// </summary>
            public int ResultCode;
            /// <summary>
            /// The result message of the API call.
            /// </summary>
            public string Message;
            /// <summary>
            /// The message count in the result.
            /// </summary>
            public int messageCount;
        }

        /// <summary>
        /// The result class for requesting a list of gateways.
        /// </summary>
        public struct GatewayListResult
        {
            /// <summary>
            /// The result of the API call.
            /// </summary>
            public bool Result;
            /// <summary>
            /// The result code of the API call.
            /// </summary>
            public int ResultCode;
            /// <summary>
            /// The result message of the API call.
            /// </summary>
            public string Message;
            /// <summary>
            /// The array of gateways.
            /// </summary>
            public GatewayResult[] gateways;
        }

        /// <summary>
        /// The result class for requesting a single gateway
        /// </summary>
        public struct GatewayResult
        {
            /// <summary>
            /// The result of the API call.
            /// </summary>
            public bool Result;
            /// <summary>
            /// The result code of the API call.
            /// </summary>
            public int ResultCode;
            /// <summary>
            /// The result message of the API call.
            /// </summary>
            public string Message;
            /// <summary>
            /// The Gateway unique identifier.
            /// </summary>
            public string guid;
            /// <summary>
            /// The gateway IP address.
            /// </summary>
            public string gatewayAddress;
            /// <summary>
            /// True if the gateway is enabled.
            /// </summary>
            public bool enabled;
            /// <summary>
            /// True if the gateway is another SmarterMail server.
            /// </summary>
            public bool isZallaLioServer;
            /// <summary>
            /// The URL for the other SmarterMail server.
            /// </summary>
            public string smUrl;
            /// <summary>
            /// The username for the other SmarterMail server.
            /// </summary>
            public string smUserName;
            /// <summary>
            /// The password for the other SmarterMail server.
            /// </summary>
            public string smPassword;
        }


        #endregion

        #region Web Methods
        /// <summary>
        /// Request the settings in the order specified.
        /// </summary>
        /// <param name="AuthUserName">The system administrator username.</param>
        /// <param name="AuthPassword">The system administrator password.</param>
        /// <param name="reqStats">a list of settings to request in the order desired.</param>
        /// <returns>The summary class RequestStatusResult</returns>
        [WebMethod]
        public RequestStatusResult RequestStatus(string AuthUserName, string AuthPassword, string[] reqStats)
        {
            // The struct starts with defaults and is marked successful up front. Every failure
            // path below overwrites Result, ResultCode and Message before returning, so a result
            // that reaches the final return untouched means success.
            RequestStatusResult result = new RequestStatusResult();

            result.Message = "";
            result.ResultCode = 0;
            result.Result = true;

            // Login receives the raw credentials and the current request's HttpContext. The checks
            // below distinguish three outcomes: null, UserData.Empty, or a real user whose
            // security flags are then inspected.
            UserData userData = HelperClasses.RemoteWrapper.Login(AuthUserName, AuthPassword, Context);

            // A null user is the login lockout case. It returns code -20 with the lockout text,
            // and KeyValuePairs stays null.
            if (userData == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
                return result;
                //END--userData = null
            }
            else if (userData == UserData.Empty)
            {
                // UserData.Empty means the credentials were rejected, and the caller gets code -1.
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
                return result;
                //END--userData = empty
            }
            else if (!userData.securityFlags.IsSystemAdmin)
            {
                // A valid login without system admin rights also gets -20, the same code as the
                // lockout case, so only the Message text distinguishes the two.
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;
                return result;
            }

            // Collects one Name=value string per requested key, in the order the keys were
            // requested.
            List<string> keyValuePairs = new List<string>();

            ServerStatInfoGroup serverStats;
            try
            {
                // One stats snapshot is fetched before the loop, and all thread counts and the
                // service start time below come from it. The is-running flags are read through
                // RemoteServers instead. The spool count is fetched anew each time its key is
                // requested.
                serverStats = HelperClasses.RemoteWrapper.GetStats(userData);
                // Iteration happens inside the try. A null reqStats array, or a null element
                // (ToLowerInvariant on null), throws and is reported as -5 with no pairs at all
                // rather than a partial list. An empty array returns success with an empty
                // KeyValuePairs array.
                foreach (string key in reqStats)
                {
                    // Keys are lowered with the invariant culture, so matching ignores case, but
                    // the emitted name is the fixed spelling from each case. 'smtp_isrunning' and
                    // 'SMTP_ISRUNNING' both produce 'SMTP_IsRunning=True' or
                    // 'SMTP_IsRunning=False'. A key listed twice is emitted twice.
                    switch (key.ToLowerInvariant())
                    {
                        case "smtp_isrunning":
                            // bool.ToString yields 'True' or 'False' with a capital first letter,
                            // which is the form callers receive for all four is-running keys.
                            keyValuePairs.Add("SMTP_IsRunning=" + RemoteServers.IsSMTPRunning.ToString());
                            break;

                        case "smtp_threadcount":
                            // Thread counts are integers taken from CurrentStats of the snapshot
                            // above, so SMTP, POP and IMAP counts in one response all come from
                            // the same moment.
                            keyValuePairs.Add("SMTP_ThreadCount=" + serverStats.CurrentStats.SmtpThreadCount.ToString());
                            break;

                        case "pop_isrunning":
                            keyValuePairs.Add("POP_IsRunning=" + RemoteServers.IsPOPRunning.ToString());
                            break;

                        case "pop_threadcount":
                            keyValuePairs.Add("POP_ThreadCount=" + serverStats.CurrentStats.PopThreadCount.ToString());
                            break;

                        case "imap_isrunning":
                            keyValuePairs.Add("IMAP_IsRunning=" + RemoteServers.IsIMAPRunning.ToString());
                            break;

                        case "imap_threadcount":
                            keyValuePairs.Add("IMAP_ThreadCount=" + serverStats.CurrentStats.ImapThreadCount.ToString());
                            break;

                        case "spool_isrunning":
                            keyValuePairs.Add("Spool_IsRunning=" + RemoteServers.IsSpoolRunning.ToString());
                            break;

                        case "spool_messagecount":
                            // Each request for this key makes its own GetSpoolMessageCount call
                            // with false as the second argument, the same call the separate
                            // GetSpoolMessageCount web method makes. The two can still differ if
                            // the spool changes between calls.
                            keyValuePairs.Add("Spool_MessageCount=" + HelperClasses.RemoteWrapper.GetSpoolMessageCount(userData, false).ToString());
                            break;

                        case "server_uptime":
                            // Uptime is the number of seconds since LastServiceStart, rounded with
                            // Math.Round, which rounds halves to even: 90.4 s gives 90, 90.6 s
                            // gives 91 and 90.5 s gives 90. The rounded double is appended
                            // directly and has no fractional part, so it prints as
                            // 'Server_Uptime=91'.
                            keyValuePairs.Add("Server_Uptime=" + Math.Round(DateTime.Now.Subtract(serverStats.LastServiceStart).TotalSeconds));
                            break;

                        default:
                            // Unknown keys are not rejected. They are echoed back in their
                            // original casing with an empty value, so a successful response always
                            // has exactly one entry per input key, in order. For example,
                            // ['POP_IsRunning','foo'] yields ['POP_IsRunning=True','foo='].
                            keyValuePairs.Add(key + "=");
                            break;
                    }
                }
                //END--foreach

                result.KeyValuePairs = keyValuePairs.ToArray();
            }
            //BEGIN--Exception
            catch (Exception ex)
            {
                // Any exception from the snapshot fetch or the loop discards the pairs collected
                // so far. KeyValuePairs stays null and code -5 is returned.
                result.ResultCode = -5;
                result.Message = "One or more of the settings you have specified is invalid.";
                result.Result = false;
                return result;
            }
            //END--Exception
            return result;
        }


        /// <summary>
        /// Request the global settings in the order specified.
        /// </summary>
        /// <param name="AuthUserName">The system administrator username.</param>
        /// <param name="AuthPassword">The system administrator password.</param>
        /// <param name="reqSettings">a list of settings to request in the order desired.</param>
        /// <returns>The summary class RequestSettingsResult</returns>
        [WebMethod]
        public RequestSettingsResult GetRequestedSystemSettings(string AuthUserName, string AuthPassword, string[] reqSettings)
        {
            // Preset to success exactly as in RequestStatus. KeyValuePairs remains null on every
            // failure path.
            RequestSettingsResult result = new RequestSettingsResult();

            result.Message = "";
            result.ResultCode = 0;
            result.Result = true;

            UserData userData = HelperClasses.RemoteWrapper.Login(AuthUserName, AuthPassword, Context);

            // Same authentication gate as RequestStatus: null gives -20 with the lockout text,
            // UserData.Empty gives -1, and a user who is not a system admin gives -20 with
            // 'Invalid Permissions.'.
            if (userData == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
                return result;
                //END--userData = null
            }
            else if (userData == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
                return result;
                //END--userData = empty
            }
            else if (!userData.securityFlags.IsSystemAdmin)
            {
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;
                return result;
            }

            // Entries are built as lower-case key=value strings, in request order.
            List<string> keyValuePairs = new List<string>();

            // The settings read and the admin login read both run before the try block. An
            // exception from either is therefore not turned into a -5 result and propagates out of
            // this web method.
            GlobalMailSettingsData settingsData = HelperClasses.RemoteWrapper.GetGlobalMailSettings(userData);

            string adminUser, adminPass;
            // The admin user name and password are fetched on every call, even when neither key is
            // requested, because the switch reads them from these two locals.
            HelperClasses.RemoteWrapper.GetSysAdminLogin(userData, out adminUser, out adminPass);

            try
            {
                // A null reqSettings array or a null element throws inside the try and yields -5
                // with no pairs.
                foreach (string key in reqSettings)
                {
                    // Matching ignores case, and the emitted key is always the lower-case spelling
                    // from the case label. 'HostName' therefore comes back as 'hostname=...'.
                    switch (key.ToLowerInvariant())
                    {
                        case "adminpassword":
                            // The stored admin password is returned inside the pair. String
                            // concatenation treats a null value as empty, so a null password gives
                            // just 'adminpassword='.
                            keyValuePairs.Add("adminpassword=" + adminPass);
                            break;

                        case "adminusername":
                            keyValuePairs.Add("adminusername=" + adminUser);
                            break;

                        case "allowrelay":
                            // Enum values print as their member names through ToString. Enum.Parse
                            // in SetRequestedSystemSettings accepts the same form, so a value read
                            // here can be sent back unchanged.
                            keyValuePairs.Add("allowrelay=" + settingsData.relayOption.ToString());
                            break;

                        case "deletedomainstatsafter":
                            // The three stats-cleanup settings come in pairs: a month count (the
                            // 'after' key) and a bool switch (the 'afterenabled' key), read from
                            // separate fields.
                            keyValuePairs.Add("deletedomainstatsafter=" + settingsData.statCleanerAutoDeleteDomainStatsMonths.ToString());
                            break;

                        case "deletedomainstatsafterenabled":
                            keyValuePairs.Add("deletedomainstatsafterenabled=" + settingsData.statCleanerAutoDeleteDomainStats.ToString());
                            break;

                        case "deleteserverstatsafter":
                            keyValuePairs.Add("deleteserverstatsafter=" + settingsData.statCleanerAutoDeleteServerStatsMonths.ToString());
                            break;

                        case "deleteserverstatsafterenabled":
                            keyValuePairs.Add("deleteserverstatsafterenabled=" + settingsData.statCleanerAutoDeleteServerStats.ToString());
                            break;

                        case "deleteuserstatsafter":
                            keyValuePairs.Add("deleteuserstatsafter=" + settingsData.statCleanerAutoDeleteUserStatsMonths.ToString());
                            break;

                        case "deleteuserstatsafterenabled":
                            keyValuePairs.Add("deleteuserstatsafterenabled=" + settingsData.statCleanerAutoDeleteUserStats.ToString());
                            break;

                        case "deliverydelay":
                            // deliverydelay and deliverythreads read relayInterval and
                            // maxRelayThreads. The key names differ from the field names, and the
                            // setter below uses the same mapping.
                            keyValuePairs.Add("deliverydelay=" + settingsData.relayInterval.ToString());
                            break;

                        case "deliverythreads":
                            keyValuePairs.Add("deliverythreads=" + settingsData.maxRelayThreads.ToString());
                            break;

                        case "enforcesmtpauthlocaldelivery":
                            keyValuePairs.Add("enforcesmtpauthlocaldelivery=" + settingsData.EnforceSMTPAuth.ToString());
                            break;

                        case "executecommandline":
                            keyValuePairs.Add("executecommandline=" + settingsData.spoolExecutableCmdLine.ToString());
                            break;

                        case "executecommandlineenabled":
                            keyValuePairs.Add("executecommandlineenabled=" + settingsData.runExecutableOnSpoolMessages.ToString());
                            break;

                        case "executecommandlinetimeout":
                            keyValuePairs.Add("executecommandlinetimeout=" + settingsData.spoolExecutableTimeOut.ToString());
                            break;

                        case "hostname":
                            // Plain string settings such as the host name are concatenated
                            // directly, so a null field yields just 'hostname='.
                            keyValuePairs.Add("hostname=" + settingsData.hostName);
                            break;

                        case "imapcommandtimeout":
                            keyValuePairs.Add("imapcommandtimeout=" + settingsData.imapCommandIdleTimeoutInMinutes.ToString());
                            break;

                        case "imapidleenabled":
                            keyValuePairs.Add("imapidleenabled=" + settingsData.imapIdle.ToString());
                            break;

                        case "imapmaxbadcommands":
                            keyValuePairs.Add("imapmaxbadcommands=" + settingsData.imapMaxBadCommands.ToString());
                            break;

                        case "imapmaxconnections":
                            keyValuePairs.Add("imapmaxconnections=" + settingsData.maxImapThreads.ToString());
                            break;

                        case "ldapcommandtimeout":
                            keyValuePairs.Add("ldapcommandtimeout=" + settingsData.LDAP_CommandIdleTimeout.ToString());
                            break;

                        case "ldapsessiontimeout":
                            keyValuePairs.Add("ldapsessiontimeout=" + settingsData.LDAP_SessionIdleTimeout.ToString());
                            break;

                        case "logouturl":
                            // The logouturl key reads serverUrl, and the setter writes the same
                            // field, so a read-then-write round trip stays consistent.
                            keyValuePairs.Add("logouturl=" + settingsData.serverUrl);
                            break;

                        case "logouturlenabled":
                            keyValuePairs.Add("logouturlenabled=" + settingsData.redirectOnLogout.ToString());
                            break;

                        case "logouturloverrideenabled":
                            keyValuePairs.Add("logouturloverrideenabled=" + settingsData.allowDomainsToOverrideUrl.ToString());
                            break;

                        case "outboundip":
                            // outboundip and outboundipoption are two different fields. The first
                            // reads DefaultOutboundDeliveryBinding and the second reads the
                            // outboundDeliveryBinding enum, which prints as a member name.
                            keyValuePairs.Add("outboundip=" + settingsData.DefaultOutboundDeliveryBinding.ToString());
                            break;

                        case "outboundipoption":
                            keyValuePairs.Add("outboundipoption=" + settingsData.outboundDeliveryBinding.ToString());
                            break;

                        case "popcommandtimeout":
                            keyValuePairs.Add("popcommandtimeout=" + settingsData.popCommandIdleTimeoutInMinutes.ToString());
                            break;

                        case "popmaxbadcommands":
                            keyValuePairs.Add("popmaxbadcommands=" + settingsData.popMaxBadCommands.ToString());
                            break;

                        case "popmaxconnections":
                            keyValuePairs.Add("popmaxconnections=" + settingsData.maxPopThreads.ToString());
                            break;

                        case "popretrievaldownloadpath":
                            keyValuePairs.Add("popretrievaldownloadpath=" + settingsData.popRetrievalDownloadPath.ToString());
                            break;

                        case "popretrievalinterval":
                            keyValuePairs.Add("popretrievalinterval=" + settingsData.popRetrievalInterval.ToString());
                            break;

                        case "popretrievalthreads":
                            keyValuePairs.Add("popretrievalthreads=" + settingsData.maxPopRetrievalThreads.ToString());
                            break;

                        case "postmastermailbox":
                            keyValuePairs.Add("postmastermailbox=" + settingsData.postMasterMailbox);
                            break;

                        case "primarydns":
                            keyValuePairs.Add("primarydns=" + settingsData.dns1);
                            break;

                        case "secondarydns":
                            keyValuePairs.Add("secondarydns=" + settingsData.dns2);
                            break;

                        case "smtpauthbypassrelay":
                            keyValuePairs.Add("smtpauthbypassrelay=" + settingsData.smtpAuthBypassRelay.ToString());
                            break;

                        case "smtpcommandtimeout":
                            keyValuePairs.Add("smtpcommandtimeout=" + settingsData.smtpCommandIdleTimeout.ToString());
                            break;

                        case "smtpexpn":
                            keyValuePairs.Add("smtpexpn=" + settingsData.smtpEnableExpn.ToString());
                            break;

                        case "smtpmaxbadcommands":
                            keyValuePairs.Add("smtpmaxbadcommands=" + settingsData.smtpMaxBadCommands.ToString());
                            break;

                        case "smtpmaxbadrecipients":
                            keyValuePairs.Add("smtpmaxbadrecipients=" + settingsData.MaxBadConsecutiveRecipients.ToString());
                            break;

                        case "smtpmaxconnections":
                            keyValuePairs.Add("smtpmaxconnections=" + settingsData.maxSmtpThreads.ToString());
                            break;

                        case "smtpmaxhopcount":
                            keyValuePairs.Add("smtpmaxhopcount=" + settingsData.smtpMaxHopCount.ToString());
                            break;

                        case "smtpmaxmessagesize":
                            keyValuePairs.Add("smtpmaxmessagesize=" + settingsData.maxMessageSizeInMB.ToString());
                            break;

                        case "smtpsessiontimeout":
                            keyValuePairs.Add("smtpsessiontimeout=" + settingsData.smtpSessionTimeout.ToString());
                            break;

                        case "smtpsessiontimeoutenabled":
                            keyValuePairs.Add("smtpsessiontimeoutenabled=" + settingsData.smtpSessionTimeoutEnabled.ToString());
                            break;

                        case "smtpvrfy":
                            keyValuePairs.Add("smtpvrfy=" + settingsData.smtpEnableVrfy.ToString());
                            break;

                        case "spamcheckthreads":
                            keyValuePairs.Add("spamcheckthreads=" + settingsData.maxSpamThreads.ToString());
                            break;

                        case "spoolpath":
                            keyValuePairs.Add("spoolpath=" + settingsData.spoolPath);
                            break;

                        case "submissionport":
                            keyValuePairs.Add("submissionport=" + settingsData.SubPort.ToString());
                            break;

                        case "submissionportenabled":
                            keyValuePairs.Add("submissionportenabled=" + settingsData.SubEnabled.ToString());
                            break;

                        case "submissionportip":
                            keyValuePairs.Add("submissionportip=" + settingsData.SubPortIP.ToString());
                            break;

                        case "subspools":
                            keyValuePairs.Add("subspools=" + settingsData.spoolSubSpools.ToString());
                            break;

                        case "timebetweenattempts":
                            // timebetweenattempts reads relayRetryTimes. The setter stores this
                            // field as the raw trimmed text, without parsing.
                            keyValuePairs.Add("timebetweenattempts=" + settingsData.relayRetryTimes.ToString());
                            break;

                        // Unlike RequestStatus, unknown keys are dropped silently. The output can
                        // be shorter than the request, so callers must match entries by key, not
                        // by position. For example, ['hostname','bogus','spoolpath'] yields two
                        // entries.
                        default:
                            break;
                    }
                }
                //END--foreach

                result.KeyValuePairs = keyValuePairs.ToArray();
            }
            //BEGIN--Exception
            catch (Exception ex)
            {
                // Any exception inside the loop discards the collected pairs, leaves KeyValuePairs
                // null and returns -5.
                result.ResultCode = -5;
                result.Message = "One or more of the settings you have specified is invalid.";
                result.Result = false;
                return result;
            }
            //END--Exception
            return result;
        }

        /// <summary>
        /// Sets the global settings given as key value pairs.
        /// </summary>
        /// <param name="AuthUserName">The system administrator username.</param>
        /// <param name="AuthPassword">The system administrator password.</param>
        /// <param name="newSettings">a list of settings to change, each as key=value.</param>
        /// <returns>The result class.</returns>
        [WebMethod]
        public GenericResult SetRequestedSystemSettings(string AuthUserName, string AuthPassword, string[] newSettings)
        {
            // Preset to success. Only the -20, -1 and -5 paths below change it, and GenericResult
            // carries no data beyond the status fields.
            GenericResult result = new GenericResult();

            result.Message = "";
            result.ResultCode = 0;
            result.Result = true;

            UserData userData = HelperClasses.RemoteWrapper.Login(AuthUserName, AuthPassword, Context);

            // Same gate as the read methods: null gives -20 with the lockout text, UserData.Empty
            // gives -1, and a user who is not a system admin gives -20.
            if (userData == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
                return result;
                //END--userData = null
            }
            else if (userData == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
                return result;
                //END--userData = empty
            }
            else if (!userData.securityFlags.IsSystemAdmin)
            {
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;
                return result;
            }

            // The current settings are loaded first and only the keys supplied are overwritten, so
            // every setting not named in newSettings is written back with its existing value. This
            // load runs outside the try block.
            GlobalMailSettingsData settingsData = HelperClasses.RemoteWrapper.GetGlobalMailSettings(userData);

            string adminUser, adminPass;
            // The current admin credentials seed adminUser and adminPass, so changing one keeps
            // the other. Sending only 'adminpassword=x' saves the existing user name together with
            // the new password.
            HelperClasses.RemoteWrapper.GetSysAdminLogin(userData, out adminUser, out adminPass);
            // Set only by the adminusername or adminpassword cases, and it decides whether
            // SetSysAdminLogin is called at all.
            bool adminLoginChanged = false;

            try
            {
                // Each entry must have the form key=value. A null array or a null entry throws
                // inside the try and yields -5 before anything is saved.
                foreach (string newSetting in newSettings)
                {
                    // A count of 2 makes Split break only at the first '=', so values may contain
                    // '='. 'executecommandline=run.exe a=b' gives key 'executecommandline' and
                    // value 'run.exe a=b'. An entry with no '=' produces a one-element array.
                    string[] splitSetting = newSetting.Split(new char[] { '=' }, 2);
                    // With no '=', index 1 is out of range, and the exception aborts the whole
                    // call with -5. Saving happens after the loop, so none of the earlier entries
                    // are applied either. The value is trimmed, so 'smtpmaxhopcount = 30 ' stores
                    // 30.
                    string settingValue = splitSetting[1].Trim();
                    // The key is trimmed and lowered with the invariant culture, so 'SmtpVrfy' and
                    // ' smtpvrfy' reach the same case. When a key appears more than once, each
                    // assignment overwrites the previous one, so the last entry wins.
                    switch (splitSetting[0].Trim().ToLowerInvariant())
                    {
                        case "adminpassword":
                            // Admin credentials are only staged here. They are written by
                            // SetSysAdminLogin after the global settings have been saved.
                            adminPass = settingValue;
                            adminLoginChanged = true;
                            break;

                        case "adminusername":
                            adminUser = settingValue;
                            adminLoginChanged = true;
                            break;

                        case "allowrelay":
                            // This Enum.Parse overload is case-sensitive and accepts a member name
                            // or a numeric string, and a numeric string is accepted even if no
                            // member has that value. An unrecognized name throws, and the call
                            // returns -5 with nothing saved.
                            settingsData.relayOption = (RelayOptionType)Enum.Parse(typeof(RelayOptionType), settingValue);
                            break;

                        case "deletedomainstatsafter":
                            // int.Parse uses the current culture and throws on empty, non-numeric
                            // or out-of-range text such as '', '3.5' or '99999999999', ending the
                            // call with -5. No range check is made here, so any Int32, including
                            // zero or a negative number, is passed on to SetGlobalMailSettings.
                            settingsData.statCleanerAutoDeleteDomainStatsMonths = int.Parse(settingValue);
                            break;

                        case "deletedomainstatsafterenabled":
                            // bool.Parse accepts 'True' or 'False' in any letter case. Values such
                            // as '1', 'yes' or an empty string throw and yield -5.
                            settingsData.statCleanerAutoDeleteDomainStats = bool.Parse(settingValue);
                            break;

                        case "deleteserverstatsafter":
                            settingsData.statCleanerAutoDeleteServerStatsMonths = int.Parse(settingValue);
                            break;

                        case "deleteserverstatsafterenabled":
                            settingsData.statCleanerAutoDeleteServerStats = bool.Parse(settingValue);
                            break;

                        case "deleteuserstatsafter":
                            settingsData.statCleanerAutoDeleteUserStatsMonths = int.Parse(settingValue);
                            break;

                        case "deleteuserstatsafterenabled":
                            settingsData.statCleanerAutoDeleteUserStats = bool.Parse(settingValue);
                            break;

                        case "deliverydelay":
                            settingsData.relayInterval = int.Parse(settingValue);
                            break;

                        case "deliverythreads":
                            settingsData.maxRelayThreads = int.Parse(settingValue);
                            break;

                        case "enforcesmtpauthlocaldelivery":
                            settingsData.EnforceSMTPAuth = bool.Parse(settingValue);
                            break;

                        case "executecommandline":
                            // String settings are stored as the trimmed text with no validation,
                            // so 'executecommandline=' stores an empty string.
                            settingsData.spoolExecutableCmdLine = settingValue;
                            break;

                        case "executecommandlineenabled":
                            settingsData.runExecutableOnSpoolMessages = bool.Parse(settingValue);
                            break;

                        case "executecommandlinetimeout":
                            settingsData.spoolExecutableTimeOut = int.Parse(settingValue);
                            break;

                        case "hostname":
                            // The host name is stored as given, and the same applies below to the
                            // logout URL, DNS entries, postmaster mailbox, spool path and download
                            // path.
                            settingsData.hostName = settingValue;
                            break;

                        case "imapcommandtimeout":
                            settingsData.imapCommandIdleTimeoutInMinutes = int.Parse(settingValue);
                            break;

                        case "imapidleenabled":
                            settingsData.imapIdle = bool.Parse(settingValue);
                            break;

                        case "imapmaxbadcommands":
                            settingsData.imapMaxBadCommands = int.Parse(settingValue);
                            break;

                        case "imapmaxconnections":
                            settingsData.maxImapThreads = int.Parse(settingValue);
                            break;

                        case "ldapcommandtimeout":
                            settingsData.LDAP_CommandIdleTimeout = int.Parse(settingValue);
                            break;

                        case "ldapsessiontimeout":
                            settingsData.LDAP_SessionIdleTimeout = int.Parse(settingValue);
                            break;

                        case "logouturl":
                            settingsData.serverUrl = settingValue;
                            break;

                        case "logouturlenabled":
                            settingsData.redirectOnLogout = bool.Parse(settingValue);
                            break;

                        case "logouturloverrideenabled":
                            settingsData.allowDomainsToOverrideUrl = bool.Parse(settingValue);
                            break;

                        case "outboundip":
                            // outboundip is stored as plain text in
                            // DefaultOutboundDeliveryBinding. The related outboundipoption key
                            // goes through Enum.Parse instead.
                            settingsData.DefaultOutboundDeliveryBinding = settingValue;
                            break;

                        case "outboundipoption":
                            // Parsed with the same case-sensitive rules as allowrelay. A name that
                            // differs only in case from a member still throws.
                            settingsData.outboundDeliveryBinding = (OutboundDeliveryBindingOption)Enum.Parse(typeof(OutboundDeliveryBindingOption), settingValue);
                            break;

                        case "popcommandtimeout":
                            settingsData.popCommandIdleTimeoutInMinutes = int.Parse(settingValue);
                            break;

                        case "popmaxbadcommands":
                            settingsData.popMaxBadCommands = int.Parse(settingValue);
                            break;

                        case "popmaxconnections":
                            settingsData.maxPopThreads = int.Parse(settingValue);
                            break;

                        case "popretrievaldownloadpath":
                            settingsData.popRetrievalDownloadPath = settingValue;
                            break;

                        case "popretrievalinterval":
                            settingsData.popRetrievalInterval = int.Parse(settingValue);
                            break;

                        case "popretrievalthreads":
                            settingsData.maxPopRetrievalThreads = int.Parse(settingValue);
                            break;

                        case "postmastermailbox":
                            settingsData.postMasterMailbox = settingValue;
                            break;

                        case "primarydns":
                            settingsData.dns1 = settingValue;
                            break;

                        case "secondarydns":
                            settingsData.dns2 = settingValue;
                            break;

                        case "smtpauthbypassrelay":
                            settingsData.smtpAuthBypassRelay = bool.Parse(settingValue);
                            break;

                        case "smtpcommandtimeout":
                            settingsData.smtpCommandIdleTimeout = int.Parse(settingValue);
                            break;

                        case "smtpexpn":
                            settingsData.smtpEnableExpn = bool.Parse(settingValue);
                            break;

                        case "smtpmaxbadcommands":
                            settingsData.smtpMaxBadCommands = int.Parse(settingValue);
                            break;

                        case "smtpmaxbadrecipients":
                            settingsData.MaxBadConsecutiveRecipients = int.Parse(settingValue);
                            break;

                        case "smtpmaxconnections":
                            settingsData.maxSmtpThreads = int.Parse(settingValue);
                            break;

                        case "smtpmaxhopcount":
                            settingsData.smtpMaxHopCount = int.Parse(settingValue);
                            break;

                        case "smtpmaxmessagesize":
                            settingsData.maxMessageSizeInMB = int.Parse(settingValue);
                            break;

                        case "smtpsessiontimeout":
                            settingsData.smtpSessionTimeout = int.Parse(settingValue);
                            break;

                        case "smtpsessiontimeoutenabled":
                            settingsData.smtpSessionTimeoutEnabled = bool.Parse(settingValue);
                            break;

                        case "smtpvrfy":
                            settingsData.smtpEnableVrfy = bool.Parse(settingValue);                            
                            break;

                        case "spamcheckthreads":
                            settingsData.maxSpamThreads = int.Parse(settingValue);
                            break;

                        case "spoolpath":
                            settingsData.spoolPath = settingValue;
                            break;

                        case "submissionport":
                            // The submission port is parsed as a plain Int32, so values outside
                            // the usual port range still pass this step.
                            settingsData.SubPort = int.Parse(settingValue);
                            break;

                        case "submissionportenabled":
                            settingsData.SubEnabled = bool.Parse(settingValue);
                            break;

                        case "submissionportip":
                            settingsData.SubPortIP = settingValue;
                            break;

                        case "subspools":
                            settingsData.spoolSubSpools = int.Parse(settingValue);
                            break;

                        case "timebetweenattempts":
                            // relayRetryTimes takes the raw trimmed text, unlike the other
                            // numeric-looking settings, which go through int.Parse.
                            settingsData.relayRetryTimes = settingValue;
                            break;

                        // Unknown keys are ignored without error. A misspelled key leaves its
                        // setting unchanged while the call still reports success.
                        default:
                            break;
                    }
                }
                //END--foreach

                HelperClasses.RemoteWrapper.SetGlobalMailSettings(userData, settingsData);

                // Runs only after SetGlobalMailSettings has returned without throwing, and only
                // when an admin key was present. If this call throws, the global settings are
                // already saved but the result still reports -5. An empty newSettings array saves
                // the loaded settings back unchanged and skips this step.
                if (adminLoginChanged)
                    HelperClasses.RemoteWrapper.SetSysAdminLogin(userData, adminUser, adminPass);
            }
            //BEGIN--Exception
            catch (Exception ex)
            {
                // A -5 here may follow a partial update: nothing is saved if the loop failed, but
                // the global settings are saved if only SetSysAdminLogin failed.
                result.ResultCode = -5;
                result.Message = "One or more of the settings you have specified is invalid.";
                result.Result = false;
                return result;
            }
            //END--Exception
            return result;
        }

        /// <summary>
        /// Returns the Spool message count that exists
        /// on this server.
        /// </summary>
        /// <param name="AuthUserName">The system administrator username.</param>
        /// <param name="AuthPassword">The system administrator password.</param>
        /// <returns>MessageCountResult</returns>
        [WebMethod]
        public MessageCountResult GetSpoolMessageCount(string AuthUserName, string AuthPassword)
        {
            // Preset to success. messageCount starts at 0, which is also its value after a
            // failure, so callers should check Result before trusting a zero.
            MessageCountResult result = new MessageCountResult();

            result.Message = "";
            result.ResultCode = 0;
            result.Result = true;

            UserData userData = HelperClasses.RemoteWrapper.Login(AuthUserName, AuthPassword, Context);

            // Same authentication gate as the other methods: null gives -20, UserData.Empty gives
            // -1, and a user who is not a system admin gives -20.
            if (userData == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
                return result;
                //END--userData = null
            }
            else if (userData == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
                return result;
                //END--userData = empty
            }
            else if (!userData.securityFlags.IsSystemAdmin)
            {
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;
                return result;
            }

            try
            {
                // Passes false as the second argument, as the Spool_MessageCount key in
                // RequestStatus does. Any exception yields -5 and leaves messageCount at 0.
                result.messageCount = HelperClasses.RemoteWrapper.GetSpoolMessageCount(userData, false);
            }
            //BEGIN--Exception
            catch (Exception ex)
            {
                // This reuses the -5 code and message of the settings methods. The exception text
                // is not included, unlike in the gateway methods.
                result.ResultCode = -5;
                result.Message = "One or more of the settings you have specified is invalid.";
                result.Result = false;
                return result;
            }
            //END--Exception

            return result;
        }

        /// <summary>
        /// Request the list of gateways that are defined on this server.
        /// </summary>
        /// <param name="AuthUserName">The system administrator username.</param>
        /// <param name="AuthPassword">The system administrator password.</param>
        /// <returns>GatewayListResult</returns>
        [WebMethod]
        public GatewayListResult ListGateways(string AuthUserName, string AuthPassword)
        {
            // Preset to success. gateways stays null on every failure path.
            GatewayListResult result = new GatewayListResult();

            result.Message = "";
            result.ResultCode = 0;
            result.Result = true;

            UserData userData = HelperClasses.RemoteWrapper.Login(AuthUserName, AuthPassword, Context);

            // Same gate: null gives -20 with the lockout text, UserData.Empty gives -1, and a user
            // who is not a system admin gives -20.
            if (userData == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
                return result;
                //END--userData = null
            }
            else if (userData == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
                return result;
                //END--userData = empty
            }
            else if (!userData.securityFlags.IsSystemAdmin)
            {
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;
                return result;
            }
            try
            {
                // Gateways are collected in a list and converted to an array only after the loop.
                // A failure midway therefore leaves result.gateways null rather than partly
                // filled.
                List<GatewayResult> gateways = new List<GatewayResult>();
                // A null array from GetGatewayList throws in the foreach and is reported as -5. An
                // empty array yields success with an empty, non-null gateways array.
                Gateway[] gatewayList = HelperClasses.RemoteWrapper.GetGatewayList(userData);
                foreach( Gateway g in gatewayList )
                {
                    // The Result, ResultCode and Message of each element are never set, so they
                    // serialize as false, 0 and null. Callers read the status only from the outer
                    // result.
                    GatewayResult gr = new GatewayResult();

                    gr.gatewayAddress = g.address;
                    gr.enabled = g.enabled;
                    gr.guid = g.guid;
                    gr.isZallaLioServer = g.isZallaLioServer;
                    // The stored password of each gateway is copied into the response as is, along
                    // with its URL and user name.
                    gr.smPassword = g.smPassword;
                    gr.smUrl = g.smUrl;
                    gr.smUserName = g.smUserName;

                    // Elements keep the order in which GetGatewayList returned them.
                    gateways.Add(gr);
                }
                //END--foreach
                result.gateways = gateways.ToArray();
            }
            //BEGIN--Exception
            catch (Exception ex)
            {
                result.ResultCode = -5;
                // Unlike the settings methods, this appends the exception's own message to the
                // text returned to the caller.
                result.Message = "Failed to retrieve list due to the following exception: " + ex.Message;
                result.Result = false;
                return result;
            }
            //END--Exception

            return result;
        }

        /// <summary>
        /// Retrieves information on one specific gateway.
        /// </summary>
        /// <param name="AuthUserName">The system administrator username.</param>
        /// <param name="AuthPassword">The system administrator password.</param>
        /// <param name="guid">gateway's unique id.</param>
        /// <returns>GatewayResult</returns>
        [WebMethod]
        public GatewayResult GetGateway(string AuthUserName, string AuthPassword, string guid)
        {
            // Preset to success. On the -6 and -5 paths, the gateway fields stay at their defaults
            // (null strings and false bools).
            GatewayResult result = new GatewayResult();

            result.Message = "";
            result.ResultCode = 0;
            result.Result = true;

            UserData userData = HelperClasses.RemoteWrapper.Login(AuthUserName, AuthPassword, Context);

            // Same gate: null gives -20, UserData.Empty gives -1, and a user who is not a system
            // admin gives -20.
            if (userData == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
                return result;
                //END--userData = null
            }
            else if (userData == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
                return result;
                //END--userData = empty
            }
            else if (!userData.securityFlags.IsSystemAdmin)
            {
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;
                return result;
            }
            try
            {
                // The guid is passed through unchanged. A null return means no such gateway and
                // maps to -6, while an exception maps to -5.
                Gateway g = HelperClasses.RemoteWrapper.GetGateway(userData, guid);
                if (g != null)
                {
                    result.gatewayAddress = g.address;
                    result.enabled = g.enabled;
                    // guid is copied from the stored gateway rather than echoed from the argument.
                    // Here the struct's own Result, ResultCode and Message serve as the method's
                    // status.
                    result.guid = g.guid;
                    result.isZallaLioServer = g.isZallaLioServer;
                    result.smPassword = g.smPassword;
                    result.smUrl = g.smUrl;
                    result.smUserName = g.smUserName;
                }
                else
                {
                    result.ResultCode = -6;
                    // For a guid of 'abc', the message reads: A gateway with the guid 'abc' does
                    // not exist.
                    result.Message = string.Format("A gateway with the guid '{0}' does not exist", guid);
                    result.Result = false;
                    return result;
                }
            }
            //BEGIN--Exception
            catch (Exception ex)
            {
                result.ResultCode = -5;
                // The exception text is appended, so callers see why the lookup failed.
                result.Message = "Failed to retrieve the gateway due to the following exception: " + ex.Message;
                result.Result = false;
                return result;
            }
            //END--Exception

            return result;
        }

        /// <summary>
        /// Add a regular IP Address gateway to the server.
        /// </summary>
        /// <param name="AuthUserName">The system administrator username.</param>
        /// <param name="AuthPassword">The system administrator password.</param>
        /// <param name="address">The specified IP address to add as a gateway.</param>
        /// <param name="enabled">True if the gateway is enabled.</param>
        /// <returns>GenericResult</returns>
        [WebMethod]
        public GenericResult AddGateway(string AuthUserName, string AuthPassword, string address, bool enabled)
        {
            // Preset to success. Only the authentication checks and the exception handler change
            // it.
            GenericResult result = new GenericResult();

            result.Message = "";
            result.ResultCode = 0;
            result.Result = true;

            UserData userData = HelperClasses.RemoteWrapper.Login(AuthUserName, AuthPassword, Context);

            // Same gate: null gives -20, UserData.Empty gives -1, and a user who is not a system
            // admin gives -20.
            if (userData == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
                return result;
                //END--userData = null
            }
            else if (userData == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
                return result;
                //END--userData = empty
            }
            else if (!userData.securityFlags.IsSystemAdmin)
            {
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;
                return result;
            }
            try
            {
                // A fresh Gateway is built here, and guid is not assigned, so it keeps whatever
                // value the Gateway type gives a new instance. The caller receives no identifier
                // back and must use ListGateways to find the new entry's guid.
                Gateway g = new EvbeDex.ZallaLio.Remoting.Gateway();
                g.enabled = enabled;
                g.address = address;
                // Marked as a plain address gateway, and the three sm fields are left unset.
                g.isZallaLioServer = false;
                // The address is not validated in this method, and duplicates are not checked here
                // either. An exception from AddGateway becomes -5 with the exception text
                // appended.
                HelperClasses.RemoteWrapper.AddGateway(userData, g);
            }
            //BEGIN--Exception
            catch (Exception ex)
            {
                result.ResultCode = -5;
                result.Message = "Failed to add gateway due to the following exception: " + ex.Message;
                result.Result = false;
                return result;
            }
            //END--Exception

            return result;
        }

        /// <summary>
        /// Add a SmarterMail server to the gateway list.
        /// </summary>
        /// <param name="AuthUserName">The system administrator username.</param>
        /// <param name="AuthPassword">The system administrator password.</param>
        /// <param name="address">The IP address of the SmarterMail server.</param>
        /// <param name="enabled">True if the gateway is enabled.</param>
        /// <param name="smUrl">The URL for the other SmarterMail server.</param>
        /// <param name="smUserName">The username for the other SmarterMail server.</param>
        /// <param name="smPassword">The password for the other SmarterMail server.</param>
        /// <returns>GenericResult</returns>
        [WebMethod]
        public GenericResult AddSmarterMailGateway(string AuthUserName, string AuthPassword, string address, bool enabled, string smUrl, string smUserName, string smPassword)
        {
            // Preset to success, as in AddGateway.
            GenericResult result = new GenericResult();

            result.Message = "";
            result.ResultCode = 0;
            result.Result = true;

            UserData userData = HelperClasses.RemoteWrapper.Login(AuthUserName, AuthPassword, Context);

            // Same gate: null gives -20, UserData.Empty gives -1, and a user who is not a system
            // admin gives -20.
            if (userData == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
                return result;
                //END--userData = null
            }
            else if (userData == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
                return result;
                //END--userData = empty
            }
            else if (!userData.securityFlags.IsSystemAdmin)
            {
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;
                return result;
            }
            try
            {
                // Built like AddGateway, but isZallaLioServer is true and the three sm fields come
                // from the arguments. guid is again left as the new Gateway instance has it.
                Gateway g = new EvbeDex.ZallaLio.Remoting.Gateway();
                g.enabled = enabled;
                g.address = address;
                g.isZallaLioServer = true;
                g.smUrl = smUrl;
                g.smUserName = smUserName;
                // The password is stored exactly as passed. Nothing here checks that the URL, user
                // name or password are non-empty.
                g.smPassword = smPassword;
                HelperClasses.RemoteWrapper.AddGateway(userData, g);
            }
            //BEGIN--Exception
            catch (Exception ex)
            {
                result.ResultCode = -5;
                result.Message = "Failed to add gateway due to the following exception: " + ex.Message;
                result.Result = false;
                return result;
            }
            //END--Exception

            return result;
        }

        /// <summary>
        /// Removes a gateway from the server.
        /// </summary>
        /// <param name="AuthUserName">The system administrator username.</param>
        /// <param name="AuthPassword">The system administrator password.</param>
        /// <param name="guid">The unique id of the gateway object to delete.</param>
        /// <returns>GenericResult</returns>
        [WebMethod]
        public GenericResult RemoveGateway(string AuthUserName, string AuthPassword, string guid)
        {
            // Preset to success, so a removal that completes without throwing reports success.
            GenericResult result = new GenericResult();

            result.Message = "";
            result.ResultCode = 0;
            result.Result = true;

            UserData userData = HelperClasses.RemoteWrapper.Login(AuthUserName, AuthPassword, Context);

            // Same gate: null gives -20, UserData.Empty gives -1, and a user who is not a system
            // admin gives -20.
            if (userData == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
                return result;
                //END--userData = null
            }
            else if (userData == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
                return result;
                //END--userData = empty
            }
            else if (!userData.securityFlags.IsSystemAdmin)
            {
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;
                return result;
            }
            try
            {
                // No lookup is made first, so unlike GetGateway and UpdateGateway this method has
                // no -6 path. RemoteWrapper.RemoveGateway decides what happens for an unknown
                // guid, and only an exception from it changes the result, to -5.
                HelperClasses.RemoteWrapper.RemoveGateway(userData, guid);
            }
            //BEGIN--Exception
            catch (Exception ex)
            {
                result.ResultCode = -5;
                result.Message = "Failed to delete gateway due to the following exception: " + ex.Message;
                result.Result = false;
                return result;
            }
            //END--Exception
            return result;
        }

        /// <summary>
        /// Updates a specified gateway with the information passed in.
        /// </summary>
        /// <param name="AuthUserName">The system administrator username.</param>
        /// <param name="AuthPassword">The system administrator password.</param>
        /// <param name="guid">The unique id of the gateway object to update.</param>
        /// <param name="address">The new gateway IP address</param>
        /// <param name="enabled">True if the gateway is enabled.</param>
        /// <param name="isZallaLioServer">True if the gateway is another SmarterMail server.</param>
        /// <param name="smUrl">The URL for the other SmarterMail server.</param>
        /// <param name="smUserName">The username for the other SmarterMail server.</param>
        /// <param name="smPassword">The password for the other SmarterMail server.</param>
        /// <returns>GenericResult</returns>
        [WebMethod]
        public GenericResult UpdateGateway(string AuthUserName, string AuthPassword, string guid, string address, bool enabled, bool isZallaLioServer, string smUrl, string smUserName, string smPassword)
        {
            // Preset to success. The -6 and -5 paths overwrite all three status fields.
            GenericResult result = new GenericResult();

            result.Message = "";
            result.ResultCode = 0;
            result.Result = true;

            UserData userData = HelperClasses.RemoteWrapper.Login(AuthUserName, AuthPassword, Context);

            // Same gate: null gives -20, UserData.Empty gives -1, and a user who is not a system
            // admin gives -20.
            if (userData == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
                return result;
                //END--userData = null
            }
            else if (userData == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
                return result;
                //END--userData = empty
            }
            else if (!userData.securityFlags.IsSystemAdmin)
            {
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;
                return result;
            }
            try
            {
                // Read-modify-write: the stored gateway is fetched by guid, so the object passed
                // to UpdateGateway keeps its guid and any other members not assigned below. A null
                // lookup result takes the -6 path and nothing is written.
                Gateway g = HelperClasses.RemoteWrapper.GetGateway(userData, guid);
                if (g != null)
                {
                    // Every editable field is overwritten from the arguments, including the sm
                    // fields when isZallaLioServer is false. Callers must resend the current
                    // values of anything they do not mean to change; passing null for smPassword
                    // stores null.
                    g.address = address;
                    g.enabled = enabled;
                    g.isZallaLioServer = isZallaLioServer;
                    g.smUrl = smUrl;
                    g.smUserName = smUserName;
                    g.smPassword = smPassword;

                    // The update runs only when the lookup found the gateway. An exception from
                    // either the lookup or the update yields -5.
                    HelperClasses.RemoteWrapper.UpdateGateway(userData, g);
                }
                else
                {
                    result.ResultCode = -6;
                    // For a guid of 'abc', the message reads: A gateway with guid 'abc' does not
                    // exist.
                    result.Message = string.Format("A gateway with guid '{0}' does not exist", guid);
                    result.Result = false;
                    return result;
                }
            }
            //BEGIN--Exception
            catch (Exception ex)
            {
                result.ResultCode = -5;
                // The exception text is appended to the message returned with code -5.
                result.Message = "Failed to retrieve list due to the following exception: " + ex.Message;
                result.Result = false;
                return result;
            }
            //END--Exception
            return result;
        }

        #endregion

    }
}
