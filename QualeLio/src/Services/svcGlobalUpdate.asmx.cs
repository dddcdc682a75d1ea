/*
 * Three SOAP methods let a system administrator send settings through
 * RemoteWrapper.UpdateAllDomainSettings, read the progress of that update and list the fields it
 * accepts. Each method logs in with the given name and password, walks the same ladder of
 * throttled, failed and non-admin outcomes, and only calls RemoteWrapper when the user is a system
 * administrator. UpdateAllDomainSettings passes every name/value pair through GetUpdateField,
 * which turns known names into typed GlobalUpdate entries and drops the rest. Errors raised inside
 * each guarded remote call come back as Result false with a code and message instead of a SOAP
 * fault.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using QualeLio.HelperClasses;
using EvbeDex.ZallaLio.Remoting;

namespace QualeLio.Services
{
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class svcGlobalUpdate : System.Web.Services.WebService
    {
        /// <summary>
        /// Shared result shape: ResultCode 0 is success, -1 a failed login, -20 either too many
        /// attempts or no admin rights, and -3 a failed remote call.
        /// </summary>
        public struct GenericResult
        {
            public bool Result;
            public int ResultCode;
            public string Message;
        }

        /// <summary>
        /// fields is set to an empty array before login, so a rejected login returns no entries
        /// rather than null.
        /// </summary>
        public struct GlobalUpdateFieldListResult
        {
            public bool Result;
            public int ResultCode;
            public string Message;
            public GlobalUpdateFieldInfoResult[] fields;
        }

        /// <summary>
        /// name is matched after trimming and ignoring case; val is parsed as int, bool or string
        /// depending on which field the name selects.
        /// </summary>
        public struct DomainSettingFieldStruct
        {
            public DomainSettingFieldStruct(string name, string val)
            {
                this.name = name;
                this.val = val;
            }
            public string name;
            public string val;
        }

        /// <summary>
        /// Filled field by field from the GlobalUpdateField entries that RemoteWrapper returns.
        /// </summary>
        public struct GlobalUpdateFieldInfoResult
        {
            public string name;
            public string description;
            public string type;
            public string defaultValue;
        }

        public struct GlobalUpdateFieldResult
        {
            public bool Result;
            public int ResultCode;
            public string Message;
            public string name;
            public string val;
        }

        /// <summary>
        /// The progress counters stay zero unless the status call succeeds.
        /// </summary>
        public struct GlobalUpdateStatusResult
        {
            public bool Result;
            public int ResultCode;
            public string Message;
            public bool isRunning;
            public int totalUpdateCount;
            public int finishedCount;
        }

        /// <summary>
        /// Builds typed updates from the raw pairs and sends them all in one remote call; it
        /// reports failure only for login, permission or a thrown exception.
        /// </summary>
        [WebMethod(Description = "Changes the specified domain's name and/or path")]
        public GenericResult UpdateAllDomainSettings(string AuthUserName, string AuthPassword, DomainSettingFieldStruct[] fields)
        {
            // Starts as success, so only the failure branches below change these fields.
            GenericResult result = new GenericResult();
            result.Message = "";
            result.ResultCode = 0;
            result.Result = true;

            ArrayList arr_fields = new ArrayList();
            GlobalUpdate updField;

            UserData rud = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            // A null user is reported as too many login attempts and UserData.Empty as bad
            // credentials; null is tested first.
            if (rud == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
            }
            else if (rud == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
            }
            else if (!rud.securityFlags.IsSystemAdmin)
            {
                // Shares code -20 with throttling, so callers must read Message to tell the two
                // apart.
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;
            }
            else
            {
                try
                {
                    // A null fields array throws here and is reported as -3; an empty one sends an
                    // empty update list.
                    for (int i = 0; i < fields.Length; i++)
                    {
                        // Unknown names and unparsable values are skipped silently, e.g.
                        // {MaxUsers,"50"} and {Color,"red"} yield one update, and Result stays
                        // true.
                        if (GetUpdateField(fields[i], out updField))
                            arr_fields.Add(updField);
                    }

                    RemoteWrapper.UpdateAllDomainSettings(rud, (GlobalUpdate[])arr_fields.ToArray(typeof(GlobalUpdate)));
                }
                catch
                {
                    result.ResultCode = -3;
                    result.Message = "Failed to update the new settings";
                    result.Result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns true only for a known name whose value converts; destField is a fresh
        /// GlobalUpdate even when false is returned.
        /// </summary>
        private bool GetUpdateField(DomainSettingFieldStruct srcField, out GlobalUpdate destField)
        {
            destField = new GlobalUpdate();

            try
            {
                // A null value is rejected here; a null name throws at Trim below and is caught as
                // an invalid field.
                if (srcField.val == null)
                    return false;

                // Normalises the name, e.g. " maxUsers " becomes "MAXUSERS".
                switch (srcField.name.Trim().ToUpperInvariant())
                {
                    case "IMAPPORT":
                        destField.field = GlobalUpdateFieldType.ImapPort;
                        // Convert.ToInt32 throws on text such as "abc" or on values past int range
                        // such as "3000000000"; the catch turns either into false.
                        destField.intValue = Convert.ToInt32(srcField.val);
                        break;
                    case "ISSMTPAUTHENTICATIONREQUIRED":
                        destField.field = GlobalUpdateFieldType.IsSmtpAuthenticationRequired;
                        // Convert.ToBoolean on a string accepts only "true" or "false" in any
                        // case, so "1" or "yes" throws and the field is dropped.
                        destField.boolValue = Convert.ToBoolean(srcField.val);
                        break;
                    case "LISTCOMMANDADDRESS":
                        destField.field = GlobalUpdateFieldType.ListCommandAddress;
                        // Only this string field is trimmed; ServerIP, SpamForwardOption and
                        // SpamRelayOption are passed on as given.
                        destField.strValue = srcField.val.Trim();
                        break;
                    case "MAXALIASES":
                        destField.field = GlobalUpdateFieldType.MaxAliases;
                        destField.intValue = Convert.ToInt32(srcField.val);
                        break;
                    case "MAXDOMAINALIASES":
                        destField.field = GlobalUpdateFieldType.MaxDomainAliases;
                        destField.intValue = Convert.ToInt32(srcField.val);
                        break;
                    case "MAXLISTS":
                        destField.field = GlobalUpdateFieldType.MaxLists;
                        destField.intValue = Convert.ToInt32(srcField.val);
                        break;
                    case "MAXMAILBOXSIZE":
                        destField.field = GlobalUpdateFieldType.MaxMailboxSize;
                        destField.intValue = Convert.ToInt32(srcField.val);
                        break;
                    case "MAXMESSAGESIZE":
                        destField.field = GlobalUpdateFieldType.MaxMessageSize;
                        destField.intValue = Convert.ToInt32(srcField.val);
                        break;
                    case "MAXRECIPIENTS":
                        destField.field = GlobalUpdateFieldType.MaxRecipients;
                        destField.intValue = Convert.ToInt32(srcField.val);
                        break;
                    case "MAXSIZE":
                        destField.field = GlobalUpdateFieldType.MaxSize;
                        destField.intValue = Convert.ToInt32(srcField.val);
                        break;
                    case "MAXUSERS":
                        destField.field = GlobalUpdateFieldType.MaxUsers;
                        destField.intValue = Convert.ToInt32(srcField.val);
                        break;
                    case "POPPORT":
                        destField.field = GlobalUpdateFieldType.PopPort;
                        destField.intValue = Convert.ToInt32(srcField.val);
                        break;
                    case "SERVERIP":
                        destField.field = GlobalUpdateFieldType.ServerIP;
                        destField.strValue = srcField.val;
                        break;
                    case "SHOWCONTENTFILTERINGMENU":
                        destField.field = GlobalUpdateFieldType.ShowContentFilteringMenu;
                        destField.boolValue = Convert.ToBoolean(srcField.val);
                        break;
                    case "SHOWDOMAINALIASMENU":
                        destField.field = GlobalUpdateFieldType.ShowDomainAliasMenu;
                        destField.boolValue = Convert.ToBoolean(srcField.val);
                        break;
                    case "SHOWLISTMENU":
                        destField.field = GlobalUpdateFieldType.ShowListMenu;
                        destField.boolValue = Convert.ToBoolean(srcField.val);
                        break;
                    case "SHOWSPAMMENU":
                        destField.field = GlobalUpdateFieldType.ShowSpamMenu;
                        destField.boolValue = Convert.ToBoolean(srcField.val);
                        break;
                    case "SHOWSTATMENU":
                        destField.field = GlobalUpdateFieldType.ShowStatMenu;
                        destField.boolValue = Convert.ToBoolean(srcField.val);
                        break;
                    case "SMTPPORT":
                        destField.field = GlobalUpdateFieldType.SmtpPort;
                        destField.intValue = Convert.ToInt32(srcField.val);
                        break;
                    case "ALTERNATESMTPPORT":
                        destField.field = GlobalUpdateFieldType.AlternateSmtpPort;
                        destField.intValue = Convert.ToInt32(srcField.val);
                        break;
                    case "LDAPPORT":
                        destField.field = GlobalUpdateFieldType.LDAPPort;
                        destField.intValue = Convert.ToInt32(srcField.val);
                        break;
                    case "LDAPDISALLOWOPTOUT":
                        destField.field = GlobalUpdateFieldType.LDAPDisallowOptOut;
                        destField.boolValue = Convert.ToBoolean(srcField.val);
                        break;
                    case "SPAMFORWARDOPTION":
                        destField.field = GlobalUpdateFieldType.SpamForwardOption;
                        destField.strValue = srcField.val;
                        break;
                    case "SPAMRELAYOPTION":
                        destField.field = GlobalUpdateFieldType.SpamRelayOption;
                        destField.strValue = srcField.val;
                        break;
                    case "BYPASSFORWARDBLACKLIST":
                        destField.field = GlobalUpdateFieldType.BypassForwardBlacklist;
                        destField.boolValue = Convert.ToBoolean(srcField.val);
                        break;
                    case "ENABLESHAREDCALENDARS":
                        destField.field = GlobalUpdateFieldType.EnableSharedCalendars;
                        destField.boolValue = Convert.ToBoolean(srcField.val);
                        break;
                    case "ENABLESHAREDFOLDERS":
                        destField.field = GlobalUpdateFieldType.EnableSharedFolders;
                        destField.boolValue = Convert.ToBoolean(srcField.val);
                        break;
                    case "ENABLESHAREDTASKS":
                        destField.field = GlobalUpdateFieldType.EnableSharedTasks;
                        destField.boolValue = Convert.ToBoolean(srcField.val);
                        break;
                    case "ENABLESHAREDCONTACTS":
                        destField.field = GlobalUpdateFieldType.EnableSharedContacts;
                        destField.boolValue = Convert.ToBoolean(srcField.val);
                        break;
                    case "ENABLESHAREDGAL":
                        destField.field = GlobalUpdateFieldType.EnableSharedGAL;
                        destField.boolValue = Convert.ToBoolean(srcField.val);
                        break;
                    case "CARESTRICTIONLEVEL":
                        destField.field = GlobalUpdateFieldType.CaRestrictionLevel;
                        destField.boolValue = Convert.ToBoolean(srcField.val);
                        break;
                    // Names with no matching case are not sent.
                    default:
                        return false;
                }
            }
            catch
            {
                // Invalid field
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same login ladder as above; on success it copies the running flag and both counters from
        /// the remote status.
        /// </summary>
        [WebMethod(Description = "Changes the specified domain's name and/or path")]
        public GlobalUpdateStatusResult GetGlobalUpdateStatus(string AuthUserName, string AuthPassword)
        {
            GlobalUpdateStatusResult result = new GlobalUpdateStatusResult();
            result.Message = "";
            result.ResultCode = 0;
            result.Result = true;
            result.isRunning = false;
            result.totalUpdateCount = 0;
            result.finishedCount = 0;

            UserData rud = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (rud == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
            }
            else if (rud == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
            }
            else if (!rud.securityFlags.IsSystemAdmin)
            {
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;
            }
            else
            {
                try
                {
                    // A remote failure leaves the zero defaults in place and sets code -3.
                    GlobalUpdateStatus status = RemoteWrapper.GetGlobalUpdateStatus(rud);
                    result.isRunning = status.isRunning;
                    result.totalUpdateCount = status.totalUpdateCount;
                    result.finishedCount = status.finishedCount;
                }
                catch
                {
                    result.ResultCode = -3;
                    result.Message = "Failed to retrieve the global update status";
                    result.Result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Same login ladder; on success it copies name, type, description and default value for
        /// each field the remote side reports.
        /// </summary>
        [WebMethod(Description = "Changes the specified domain's name and/or path")]
        public GlobalUpdateFieldListResult ListGlobalUpdateFields(string AuthUserName, string AuthPassword)
        {
            GlobalUpdateFieldListResult result = new GlobalUpdateFieldListResult();
            result.fields = new GlobalUpdateFieldInfoResult[0];
            result.Message = "";
            result.ResultCode = 0;
            result.Result = true;

            UserData rud = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (rud == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
            }
            else if (rud == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
            }
            else if (!rud.securityFlags.IsSystemAdmin)
            {
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;
            }
            else
            {
                try
                {
                    GlobalUpdateField[] updateFields = RemoteWrapper.ListGlobalUpdateFields(rud);
                    // The array is sized to the remote list, so the result holds exactly one entry
                    // per reported field.
                    result.fields = new GlobalUpdateFieldInfoResult[updateFields.Length];
                    for (int i = 0; i < updateFields.Length; i++)
                    {
                        result.fields[i].name = updateFields[i].name;
                        result.fields[i].type = updateFields[i].type;
                        result.fields[i].description = updateFields[i].description;
                        result.fields[i].defaultValue = updateFields[i].defaultValue;
                    }
                }
                catch
                {
                    result.ResultCode = -3;
                    result.Message = "Failed to retrieve global update fields";
                    result.Result = false;
                }
            }

            return result;
        }
    }
}
