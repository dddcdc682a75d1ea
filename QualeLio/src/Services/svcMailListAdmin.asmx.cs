/*
 * Exposes mailing-list administration as SOAP web methods that forward to RemoteWrapper: listing,
 * creating and deleting lists, reading and changing list settings, reading and replacing the
 * subscriber, digest, poster and kill lists, and reading or setting a domain's list command
 * address. Each call signs in with the supplied credentials, then admits system admins, or domain
 * admins whose own domain matches DomainName ignoring case; only system admins may set the command
 * address. List names are resolved by keeping the part before '@' and appending DomainName.
 * Settings and single-subscriber changes read the current data, change it locally and write it
 * back whole, and exceptions inside each method's try become ResultCode -2.
 */
using System;
using System.Web;
using System.Collections;
using System.Collections.Generic;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Web.UI;
using System.ComponentModel;
using QualeLio.HelperClasses;
using EvbeDex.ZallaLio.Remoting;
using System.Net.Mime;
using EvbeDex.ZallaLio;


namespace QualeLio.Services
{
    /// <summary>
    /// Every web method signs in with the supplied credentials on each call and holds no session
    /// between calls.
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [ToolboxItem(false)]
    public class svcMailListAdmin : WebService
    {
        /// <summary>
        /// Shared result shape: Result is false on any failure, and ResultCode tells the kind. 0 is
        /// success, -1 is a failed sign-in, -20 is throttled sign-in or refused permission, -2 is a
        /// failed server call, and -3 is a duplicate or missing subscriber.
        /// </summary>
        public struct GenericResult
        {
            /// <summary>
            /// Each method starts this at true and sets it to false in the same branch that sets a
            /// failure code, so it is the one field that reliably tells success from failure.
            /// </summary>
            public bool Result;	
            /// <summary>
            /// Test Result rather than the sign of this field, because the subscriber helpers
            /// report a refused permission as positive 20 while the other methods use -20 for the
            /// same case.
            /// </summary>
            public int ResultCode;
            /// <summary>
            /// On success the subscriber helpers set this to "Success", while the list, settings
            /// and command-address methods leave it as the empty string they start with.
            /// </summary>
            public string Message;
        }
        /// <summary>
        /// listNames holds the list names the server returns for the domain.
        /// </summary>
        public struct MailingListResult
        {
            public bool Result;	
            public int ResultCode;
            public string Message;
            /// <summary>
            /// Holds one entry per item the server lists for the domain, taken from each item's
            /// name field, so its length matches the server's listing.
            /// </summary>
            public string[] listNames;
        }
        /// <summary>
        /// Result shape returned only by GetListCommandAddress; the Result, ResultCode and Message
        /// fields follow the same codes as GenericResult.
        /// </summary>
        public struct ListCommandResult
        {
            public bool Result;	
            public int ResultCode;
            public string Message;
            /// <summary>
            /// Copied straight from the domain settings with no check or change, so it carries
            /// whatever the server stores for the domain.
            /// </summary>
            public string commandAddress;
        }
        /// <summary>
        /// Subscribers stays null whenever the lookup does not succeed.
        /// </summary>
        public struct SubscriberListResult
        {
            public bool Result;	
            public int ResultCode;
            public string Message;
            /// <summary>
            /// On success this is the array RemoteWrapper returned, passed on with no filtering,
            /// sorting or case change here.
            /// </summary>
            public string[] Subscribers;
        }
        /// <summary>
        /// Each entry is "key=value", in the same order as the requested keys.
        /// </summary>
        public struct SettingsRequestResult
        {
            public bool Result;	
            public int ResultCode;
            public string Message;
            /// <summary>
            /// Built at the end of GetRequestedListSettings from the collected entries, so its
            /// length is the number of recognised keys requested, counting repeats.
            /// </summary>
            public string[] settingValues;
        }

        /// <summary>
        /// Reads the current settings, applies each "key=value" entry on top of them, and saves
        /// them all in one call. Keys that are not named here keep their stored values.
        /// </summary>
        [WebMethod(Description = "Sets the requested settings for the specified list")]
        public GenericResult SetRequestedListSettings(string AuthUserName, string AuthPassword, string DomainName, string ListName, string[] newSettings)
        {
            // The success path never touches these fields, so a call in which every entry is
            // skipped as unknown or unconvertible still saves and reports code 0.
            GenericResult result = new GenericResult() { Message = "", ResultCode = 0, Result = true };


            // Login returns null when sign-in is throttled and UserData.Empty when the credentials
            // are wrong. Those two checks must stay ahead of any use of ud.
            UserData ud = HelperClasses.RemoteWrapper.Login(AuthUserName, AuthPassword, this.Context);
            if (ud == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
            }
            else if (ud == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
            }


            else if (ud.securityFlags.IsSystemAdmin || (ud.securityFlags.IsDomainAdmin && ud.domain.ToLowerInvariant() == DomainName.ToLowerInvariant()))
            {
                // Reached only by a system admin, or a domain admin whose own domain equals
                // DomainName ignoring case; for example a domain admin of Example.com may change
                // lists of example.COM but gets -20 for other.com.
                try
                {
                    string listName = ListName.Split('@')[0] + "@" + DomainName;
                    // The loop below changes this object in place; nothing reaches the server
                    // until the single save after the loop, so reading first is what keeps unnamed
                    // settings at their stored values.
                    MailListBaseSettings mlSettings = HelperClasses.RemoteWrapper.GetMailListMainSettings(ud, listName);
                    // A null newSettings, or a null entry in it, throws outside the per-entry try
                    // and makes the whole call report -2 with nothing saved. Unknown keys such as
                    // "colour=red" match no case and change nothing. When a key repeats, the later
                    // entry wins: "subject=A" then "subject=B" saves "B".
                    foreach (string setting in newSettings)
                    {
                        // The split is limited to two parts so a value may itself contain '='. For
                        // example, "subject=[a=b]" gives the key "subject" and the value "[a=b]".
                        string[] settingData = setting.Split("=".ToCharArray(), 2);
                        // An entry with no '=' is skipped silently.
                        if (settingData.Length != 2) continue;

                        // A value that fails to convert, such as "maxmessagesize=abc", skips only
                        // that entry. The other entries are still applied and saved.
                        try
                        {
                            // Only the key is trimmed and lowercased. Values are used exactly as
                            // sent.
                            switch (settingData[0].Trim().ToLowerInvariant())
                            {
                                case "description":
                                    // An entry such as "description=" sets the description to the
                                    // empty string, since an empty value after '=' still gives two
                                    // parts.
                                    mlSettings.description = settingData[1];
                                    break;
                                case "disabled":
                                    // Convert.ToBoolean accepts "true" or "False" in any letter
                                    // case, with surrounding whitespace; "1" or "yes" throws a
                                    // FormatException, which the per-entry catch swallows so only
                                    // this entry is skipped.
                                    mlSettings.disabled = Convert.ToBoolean(settingData[1]);
                                    break;
                                case "moderator":
                                    mlSettings.moderator = settingData[1];
                                    break;
                                case "password":
                                    // Stored as sent, with no length or content check, and saved
                                    // together with the other settings in the single call after
                                    // the loop.
                                    mlSettings.password = settingData[1];
                                    break;
                                case "requirepassword":
                                    mlSettings.requirePassword = Convert.ToBoolean(settingData[1]);
                                    break;
                                case "whocanpost":
                                    // The value is not trimmed, so " anyone" is not matched and
                                    // falls through to the default.
                                    switch (settingData[1].ToLowerInvariant())
                                    {
                                        // The value is compared after lowercasing, so
                                        // "SubscribersOnly" matches. The names
                                        // GetRequestedListSettings writes for these four options,
                                        // such as "OnlyListCanSend", all lead back to the same
                                        // option here.
                                        case "subscribersonly":
                                        case "onlysubscriberscansend":
                                            mlSettings.postingPermissions = MailListPostOptions.SubscribersOnly;
                                            break;
                                        case "anyone":
                                        case "anyonecansend":
                                            mlSettings.postingPermissions = MailListPostOptions.Anyone;
                                            break;
                                        case "onlylistcansend":
                                            mlSettings.postingPermissions = MailListPostOptions.OnlyListCanSend;
                                            break;
                                        // Any value not recognised above, including an empty one,
                                        // sets moderator-only posting.
                                        default: //ModeratorOnly
                                            mlSettings.postingPermissions = MailListPostOptions.ModeratorOnly;
                                            break;
                                    }
                                    break;
                                case "subject":
                                    mlSettings.subject = settingData[1];
                                    break;
                                case "prependsubject":
                                    mlSettings.prependSubject = Convert.ToBoolean(settingData[1]);
                                    break;
                                case "maxmessagesize":
                                    // "1024" sets 1024, "abc" throws a FormatException and
                                    // "99999999999" an OverflowException, and either one skips
                                    // only this entry. No range check is made here, so "-5" is
                                    // stored as given.
                                    mlSettings.maxMessageSize = Convert.ToInt32(settingData[1]);
                                    break;
                                case "maxrecipients":
                                    // Several keys differ from the property they set:
                                    // maxrecipients goes to recipientsPerMessage, digestmode to
                                    // enableDigest, allowunsubscribe to allowUnsubscribeViaSubject
                                    // and disablesubscribecommand to disableSubscriptions.
                                    // GetRequestedListSettings uses the same key names, so both
                                    // methods must change together.
                                    mlSettings.recipientsPerMessage = Convert.ToInt32(settingData[1]);
                                    break;
                                case "replytolist":
                                    mlSettings.replyToList = Convert.ToBoolean(settingData[1]);
                                    break;
                                case "digestmode":
                                    mlSettings.enableDigest = Convert.ToBoolean(settingData[1]);
                                    break;
                                case "sendsubscribe":
                                    mlSettings.sendSubscribeEmail = Convert.ToBoolean(settingData[1]);
                                    break;
                                case "sendunsubscribe":
                                    mlSettings.sendUnsubscribeEmail = Convert.ToBoolean(settingData[1]);
                                    break;
                                case "allowunsubscribe":
                                    mlSettings.allowUnsubscribeViaSubject = Convert.ToBoolean(settingData[1]);
                                    break;
                                case "disablelistcommand":
                                    mlSettings.disableListCommand = Convert.ToBoolean(settingData[1]);
                                    break;
                                case "disablesubscribecommand":
                                    mlSettings.disableSubscriptions = Convert.ToBoolean(settingData[1]);
                                    break;
                            }
                        }
                        catch { }

                    }
                    // A failure here, or in reading the settings above, reports -2, and nothing is
                    // saved.
                    HelperClasses.RemoteWrapper.SetMailListMainSettings(ud, listName, mlSettings);
                }
                catch
                {
                    // Reached when reading the settings, splitting an entry or saving throws.
                    // Since the save is the last step, no partial set of changes is written.
                    result.ResultCode = -2;
                    result.Message = "Failed to set settings";
                    result.Result = false;
                }

            }
            else
            {
                // Covers plain users and domain admins of another domain. The code is the same -20
                // as a throttled sign-in, so only Message tells the two apart.
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;
            }
            return result;
        }
        /// <summary>
        /// Returns "key=value" strings for the requested keys. Unknown keys add no entry, so the
        /// result may be shorter than the request.
        /// </summary>
        [WebMethod(Description = "Gets the requested settings for the specified list")]
        public SettingsRequestResult GetRequestedListSettings(string AuthUserName, string AuthPassword, string DomainName, string ListName, string[] requestedSettings)
        {
            // Starts as success; settingValues is assigned just before returning on every path, so
            // it is not set here.
            SettingsRequestResult result = new SettingsRequestResult() { Message = "", ResultCode = 0, Result = true };

            // The collection is filled inside the branches and turned into an array once at the
            // end. Because of that, settingValues is never null, even when sign-in or permission
            // fails.
            ArrayList al = new ArrayList();

            // Same sign-in and permission sequence as SetRequestedListSettings, with the same
            // codes for throttling, failed sign-in and refused permission.
            UserData ud = HelperClasses.RemoteWrapper.Login(AuthUserName, AuthPassword, this.Context);
            if (ud == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
            }
            else if (ud == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
            }


            else if (ud.securityFlags.IsSystemAdmin || (ud.securityFlags.IsDomainAdmin && ud.domain.ToLowerInvariant() == DomainName.ToLowerInvariant()))
            {
                // This outer try only catches a failure to read the settings or a null
                // requestedSettings; per-key errors are swallowed by the inner catch and leave no
                // entry.
                try
                {
                    string listName = ListName.Split('@')[0] + "@" + DomainName;
                    MailListBaseSettings mlSettings = HelperClasses.RemoteWrapper.GetMailListMainSettings(ud, listName);
                    // Keys repeat as asked: ["subject", " Subject "] gives two "subject=..."
                    // entries. A null entry throws at Trim inside the inner try and is skipped, so
                    // the output simply gets shorter.
                    foreach (string setting in requestedSettings)
                    {

                        try
                        {
                            // Keys are matched after trimming and lowercasing, so " Subject " and
                            // "subject" both work. The returned key is always written in
                            // lowercase.
                            switch (setting.Trim().ToLowerInvariant())

                            {
                                case "description":
                                    // String concatenation turns a null description into
                                    // "description=", so the entry is still added with an empty
                                    // value.
                                    al.Add("description=" + mlSettings.description);
                                    break;
                                case "disabled":
                                    // Booleans are written as "True" or "False", which
                                    // Convert.ToBoolean in SetRequestedListSettings accepts, so
                                    // the output can be sent back as input.
                                    al.Add(string.Format("disabled={0}", mlSettings.disabled));
                                    break;
                                case "moderator":
                                    al.Add(string.Format("moderator={0}", mlSettings.moderator));
                                    break;
                                case "password":
                                    al.Add(string.Format("password={0}", mlSettings.password));
                                    break;
                                case "requirepassword":
                                    al.Add(string.Format("requirepassword={0}", mlSettings.requirePassword));
                                    break;
                                case "whocanpost":
                                    // The enum name is written out with its default formatting,
                                    // for example "whocanpost=ModeratorOnly".
                                    al.Add(string.Format("whocanpost={0}", mlSettings.postingPermissions));
                                    break;
                                case "subject":
                                    al.Add(string.Format("subject={0}", mlSettings.subject));
                                    break;
                                case "prependsubject":
                                    al.Add(string.Format("prependsubject={0}", mlSettings.prependSubject));
                                    break;
                                case "maxmessagesize":
                                    // Written as a plain decimal such as "maxmessagesize=1024",
                                    // which SetRequestedListSettings reads back with
                                    // Convert.ToInt32.
                                    al.Add(string.Format("maxmessagesize={0}", mlSettings.maxMessageSize));
                                    break;
                                case "maxrecipients":
                                    al.Add(string.Format("maxrecipients={0}", mlSettings.recipientsPerMessage));
                                    break;
                                case "replytolist":
                                    al.Add(string.Format("replytolist={0}", mlSettings.replyToList));
                                    break;
                                case "digestmode":
                                    al.Add(string.Format("digestmode={0}", mlSettings.enableDigest));
                                    break;
                                case "sendsubscribe":
                                    al.Add(string.Format("sendsubscribe={0}", mlSettings.sendSubscribeEmail));
                                    break;
                                case "sendunsubscribe":
                                    al.Add(string.Format("sendunsubscribe={0}", mlSettings.sendUnsubscribeEmail));
                                    break;
                                case "allowunsubscribe":
                                    al.Add(string.Format("allowunsubscribe={0}", mlSettings.allowUnsubscribeViaSubject));
                                    break;
                                case "disablelistcommand":
                                    al.Add(string.Format("disablelistcommand={0}", mlSettings.disableListCommand));
                                    break;
                                case "disablesubscribecommand":
                                    al.Add(string.Format("disablesubscribecommand={0}", mlSettings.disableSubscriptions));
                                    break;
                            }

                        }
                        catch { }

                    }
                }
                catch
                {
                    // Both ways into this catch fail before any entry is added, so settingValues
                    // comes out as an empty array, not a partial one.
                    result.ResultCode = -2;
                    result.Message = "Failed to get settings";
                    result.Result = false;
                }

            }
            else
            {
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;
            }
            // ToArray with the string type yields a string[] that can be cast directly; entries
            // keep the order in which the keys were requested.
            result.settingValues = (string[])al.ToArray(typeof(System.String));
            return result;
        }

        /// <summary>
        /// Lists every mailing list name in DomainName. Unlike the single-list methods, no list
        /// name is built here; DomainName goes to the server unchanged.
        /// </summary>
        [WebMethod(Description = "Returns all mailing lists for the specified domain")]
        public MailingListResult GetMailingListsByDomain(string AuthUserName, string AuthPassword, string DomainName)
        {
            // listNames starts as an empty array, so callers never receive null, even on failure.
            MailingListResult result = new MailingListResult() { Message = "", ResultCode = 0, Result = true, listNames = new string[0] };


            UserData ud = HelperClasses.RemoteWrapper.Login(AuthUserName, AuthPassword, this.Context);
            if (ud == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
            }
            else if (ud == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
            }


            else if (ud.securityFlags.IsSystemAdmin || (ud.securityFlags.IsDomainAdmin && ud.domain.ToLowerInvariant() == DomainName.ToLowerInvariant()))
            {

                // Reached only by a system admin or a domain admin of DomainName; sign-in and
                // permission failures leave listNames as the empty starting array.
                try
                {
                    // The names are returned as the server gives them, in its order.
                    MailListListingItem[] mlListing = HelperClasses.RemoteWrapper.GetMailListNames(ud, DomainName);
                    // A null listing throws here before the assignment, so the catch reports -2
                    // and listNames keeps its empty starting value.
                    result.listNames = new string[mlListing.Length];
                    for (int i = 0; i < mlListing.Length; i++)
                    {
                        result.listNames[i] = mlListing[i].name;
                    }
                }
                catch
                {
                    result.ResultCode = -2;
                    // The domain name is put into the message as the caller sent it, without
                    // lowercasing.
                    result.Message = string.Format("Failed to retrieve the lists for '{0}'", DomainName);
                    result.Result = false;
                }
            }
            else
            {
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;
            }
            return result;
        }


        /// <summary>
        /// Deletes lists one by one. If one deletion fails, the loop stops and reports -2, and the
        /// lists already deleted stay deleted.
        /// </summary>
        [WebMethod(Description = "Deletes all mailing lists that belong to the specified domain.")]
        public GenericResult DeleteAllLists(string AuthUserName, string AuthPassword, string DomainName)
        {
            // Starts as success; a domain with no lists skips the loop and returns this unchanged.
            GenericResult result = new GenericResult() { Message = "", ResultCode = 0, Result = true };


            UserData ud = HelperClasses.RemoteWrapper.Login(AuthUserName, AuthPassword, this.Context);
            if (ud == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
            }
            else if (ud == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
            }
            else if (ud.securityFlags.IsSystemAdmin || (ud.securityFlags.IsDomainAdmin && ud.domain.ToLowerInvariant() == DomainName.ToLowerInvariant()))
            {
                try
                {
                    // The listing is taken once, before any deletion, so the loop works from that
                    // snapshot of names.
                    MailListListingItem[] mlListing = HelperClasses.RemoteWrapper.GetMailListNames(ud, DomainName);
                    foreach (MailListListingItem mlli in mlListing)
                    {
                        // The domain part of each returned name is replaced with DomainName before
                        // the delete, in the same way as for single-list calls.
                        HelperClasses.RemoteWrapper.DeleteMailList(ud, mlli.name.Split('@')[0] + "@" + DomainName);
                    }
                }
                catch
                {
                    // The message does not say how many lists were removed before the failure;
                    // calling GetMailingListsByDomain shows what remains.
                    result.ResultCode = -2;
                    result.Message = "Failed to delete the lists";
                    result.Result = false;
                }
            }
            else
            {
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;
            }
            return result;

        }
        /// <summary>
        /// The list is always looked up within DomainName, whatever domain ListName carries.
        /// </summary>
        [WebMethod(Description = "Deletes a mailing list that belongs to the specified domain.")]
        public GenericResult DeleteList(string AuthUserName, string AuthPassword, string DomainName, string ListName)
        {
            // Starts as success, changed only by a failed sign-in, a refused permission or a
            // failed deletion.
            GenericResult result = new GenericResult() { Message = "", ResultCode = 0, Result = true };


            UserData ud = HelperClasses.RemoteWrapper.Login(AuthUserName, AuthPassword, this.Context);
            if (ud == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
            }
            else if (ud == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
            }
            else if (ud.securityFlags.IsSystemAdmin || (ud.securityFlags.IsDomainAdmin && ud.domain.ToLowerInvariant() == DomainName.ToLowerInvariant()))
            {
                string listName = ListName.Split('@')[0] + "@" + DomainName;
                try
                {
                    // No check is made beforehand that the list exists; any exception
                    // RemoteWrapper raises becomes -2.
                    HelperClasses.RemoteWrapper.DeleteMailList(ud, listName);

                }
                catch
                {
                    result.ResultCode = -2;
                    result.Message = "Failed to delete the list";
                    result.Result = false;
                }
            }
            else
            {
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;
            }
            return result;
        }


        /// <summary>
        /// Reads the command address from the domain settings. commandAddress stays null on
        /// failure.
        /// </summary>
        [WebMethod(Description = "Gets the command list address for the specified domain")]
        public ListCommandResult GetListCommandAddress(string AuthUserName, string AuthPassword, string DomainName)
        {
            // commandAddress is not set here, so every failure path leaves it null.
            ListCommandResult result = new ListCommandResult() { Message = "", ResultCode = 0, Result = true };


            UserData ud = HelperClasses.RemoteWrapper.Login(AuthUserName, AuthPassword, this.Context);
            if (ud == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
            }
            else if (ud == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
            }
            else if (ud.securityFlags.IsSystemAdmin || (ud.securityFlags.IsDomainAdmin && ud.domain.ToLowerInvariant() == DomainName.ToLowerInvariant()))
            {
                try
                {
                    // Reading follows the usual permission rule, so a domain admin can read the
                    // address for their own domain even though SetListCommandAddress refuses them.
                    DomainSettingsData domainSettings = HelperClasses.RemoteWrapper.GetDomainSettings(ud, DomainName);
                    result.commandAddress = domainSettings.listCommandAddress;
                }
                catch
                {
                    result.ResultCode = -2;
                    result.Message = "Failed to get the list address";
                    result.Result = false;
                }
            }
            else
            {
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;
            }
            return result;

        }
        /// <summary>
        /// Only system admins may set the command address. Domain admins are refused here, unlike
        /// the other methods.
        /// </summary>
        [WebMethod(Description = "Sets the command list address for the specified domain")]
        public GenericResult SetListCommandAddress(string AuthUserName, string AuthPassword, string DomainName, string commandAddress)
        {
            GenericResult result = new GenericResult() { Message = "", ResultCode = 0, Result = true };


            UserData ud = HelperClasses.RemoteWrapper.Login(AuthUserName, AuthPassword, this.Context);
            if (ud == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
            }
            else if (ud == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
            }
            else if (ud.securityFlags.IsSystemAdmin)
            {
                // No domain comparison is made for system admins, and DomainName goes to the
                // server as sent, without lowercasing or rewriting.
                try
                {
                    // Read-modify-write: the whole domain settings object is fetched and written
                    // back, so that every other domain setting keeps its stored value.
                    DomainSettingsData domainSettings = HelperClasses.RemoteWrapper.GetDomainSettings(ud, DomainName);
                    // The new address is stored as given, with no format check; a null or empty
                    // value is passed on unchanged.
                    domainSettings.listCommandAddress = commandAddress;
                    HelperClasses.RemoteWrapper.SetDomainSettings(ud, DomainName, domainSettings);
                }
                catch
                {
                    result.ResultCode = -2;
                    result.Message = "Failed to set the list address";
                    result.Result = false;
                }
            }
            else
            {
                // Domain admins land here even for their own domain, and receive the same -20 as a
                // throttled sign-in.
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;
            }
            return result;

        }

        /// <summary>
        /// Creates a list in DomainName with the given moderator and description.
        /// </summary>
        [WebMethod(Description = "Adds a mailing list to the specified domain.")]
        public GenericResult AddList(string AuthUserName, string AuthPassword, string DomainName, string ListName, string Moderator, string Description)
        {
            // Starts as success, changed only by a failed sign-in, a refused permission or a
            // failed creation.
            GenericResult result = new GenericResult() { Message = "", ResultCode = 0, Result = true };


            UserData ud = HelperClasses.RemoteWrapper.Login(AuthUserName, AuthPassword, this.Context);
            if (ud == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
            }
            else if (ud == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
            }
            else if (ud.securityFlags.IsSystemAdmin || (ud.securityFlags.IsDomainAdmin && ud.domain.ToLowerInvariant() == DomainName.ToLowerInvariant()))
            {
                string listName = ListName.Split('@')[0] + "@" + DomainName;
                Moderator = Moderator.Split('@')[0] + "@" + DomainName;
                try
                {
                    // No existence check is made beforehand, unlike the duplicate check in
                    // AddSubscriberToList; any exception from creation becomes -2.
                    HelperClasses.RemoteWrapper.AddMailList(ud, DomainName, ListName, Moderator, Description);

                }
                catch
                {
                    result.ResultCode = -2;
                    result.Message = "Failed to add the list";
                    result.Result = false;
                }
            }
            else
            {
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;
            }
            return result;
        }
        /// <summary>
        /// Adds to the regular subscriber list.
        /// </summary>
        [WebMethod(Description = "Adds a subscriber to the specified list.")]
        public GenericResult AddSubscriber(string AuthUserName, string AuthPassword, string DomainName, string ListName, string Subscriber)
        {
            // The shared helper called here is public but has no WebMethod attribute, so ASMX does
            // not expose it as an operation; only these wrappers are reachable over SOAP.
            return AddSubscriberToList(AuthUserName, AuthPassword, DomainName, ListName, Subscriber, HelperClasses.ListTypes.ListSubscribers);
        }

        /// <summary>
        /// Adds to the digest subscriber list.
        /// </summary>
        [WebMethod(Description = "Adds a digest subscriber to the specified list.")]
        public GenericResult AddDigestSubscriber(string AuthUserName, string AuthPassword, string DomainName, string ListName, string Subscriber)
        {
            return AddSubscriberToList(AuthUserName, AuthPassword, DomainName, ListName, Subscriber, HelperClasses.ListTypes.DigestSubscribers);
        }

        /// <summary>
        /// Adds one address to the chosen list type by reading the whole list, appending the
        /// address, and writing the whole list back.
        /// </summary>
        public GenericResult AddSubscriberToList(string AuthUserName, string AuthPassword, string DomainName, string ListName, string Subscriber, HelperClasses.ListTypes listType)
        {
            // Message is set to "Success" only after the write, so a success code with an empty
            // message cannot come from this helper.
            GenericResult result = new GenericResult() { Message = "", ResultCode = 0, Result = true };


            UserData ud = HelperClasses.RemoteWrapper.Login(AuthUserName, AuthPassword, this.Context);
            if (ud == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
            }
            else if (ud == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
            }
            else if (ud.securityFlags.IsSystemAdmin || (ud.securityFlags.IsDomainAdmin && ud.domain.ToLowerInvariant() == DomainName.ToLowerInvariant()))
            {

                try
                {
                    // ListName has its domain replaced with DomainName, in the same way as when
                    // the list is written back, so the read and the write address the same list.
                    string[] subscribers = HelperClasses.RemoteWrapper.GetMailListSubscribers(ud, ListName.Split('@')[0] + "@" + DomainName, (QualeLio.HelperClasses.ListTypes)listType);
                    foreach (string s in subscribers)
                    {
                        // The check ignores case: with [a@x, B@x], adding "b@X" returns -3 before
                        // any write, while adding "c@x" goes on. A null entry in the stored list
                        // throws here and becomes -2.
                        if (s.ToLowerInvariant() == Subscriber.ToLowerInvariant())
                        {
                            result.ResultCode = -3;
                            result.Message = "Subscriber already exists";
                            result.Result = false;
                            return result;
                        }
                    }
                    // The new address goes last and keeps the casing the caller sent.
                    string[] newSubscribers = new string[subscribers.Length + 1];

                    // CopyTo keeps the existing entries in their stored order at the front of the
                    // larger array.
                    subscribers.CopyTo(newSubscribers, 0);
                    newSubscribers[subscribers.Length] = Subscriber;
                    // The whole array replaces the stored list of this type. The subscriber's
                    // address keeps its own domain; only the list name is rewritten to DomainName.
                    HelperClasses.RemoteWrapper.SetMailListSubscribers(ud, ListName.Split('@')[0] + "@" + DomainName, newSubscribers, (QualeLio.HelperClasses.ListTypes)listType);
                    result.Message = "Success";
                }
                catch
                {
                    result.ResultCode = -2;
                    result.Message = "Failed to add the subscriber";
                    result.Result = false;
                }
            }
            else
            {
                // A refused permission here reports a ResultCode of 20.
                result.ResultCode = 20;
                result.Message = "Invalid Permissions.";
                result.Result = false;
            }
            return result;
        }

        /// <summary>
        /// Removes from the regular subscriber list.
        /// </summary>
        [WebMethod(Description = "Removes a subscriber to the specified list.")]
        public GenericResult RemoveSubscriber(string AuthUserName, string AuthPassword, string DomainName, string ListName, string Subscriber)
        {
            // The public remove methods differ only in the ListTypes value they pass to the shared
            // helper.
            return RemoveSubscriberFromList(AuthUserName, AuthPassword, DomainName, ListName, Subscriber, HelperClasses.ListTypes.ListSubscribers);
        }

        /// <summary>
        /// Removes from the digest subscriber list.
        /// </summary>
        [WebMethod(Description = "Removes a digest subscriber to the specified list.")]
        public GenericResult RemoveDigestSubscriber(string AuthUserName, string AuthPassword, string DomainName, string ListName, string Subscriber)
        {
            return RemoveSubscriberFromList(AuthUserName, AuthPassword, DomainName, ListName, Subscriber, HelperClasses.ListTypes.DigestSubscribers);
        }

        /// <summary>
        /// Removes one address, ignoring case, and writes the rest of the list back in its original
        /// order.
        /// </summary>
        public GenericResult RemoveSubscriberFromList(string AuthUserName, string AuthPassword, string DomainName, string ListName, string Subscriber, HelperClasses.ListTypes listType)
        {
            // Starts as success; the helper either writes a list exactly one entry shorter, or
            // shorter by all case-insensitive copies of the address, or returns a failure code
            // without writing.
            GenericResult result = new GenericResult() { Message = "", ResultCode = 0, Result = true };


            UserData ud = HelperClasses.RemoteWrapper.Login(AuthUserName, AuthPassword, this.Context);
            if (ud == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
            }
            else if (ud == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
            }
            else if (ud.securityFlags.IsSystemAdmin || (ud.securityFlags.IsDomainAdmin && ud.domain.ToLowerInvariant() == DomainName.ToLowerInvariant()))
            {
                try
                {
                    // The stored order is read here and kept in the write, since kept entries are
                    // copied in sequence.
                    string[] subscribers = HelperClasses.RemoteWrapper.GetMailListSubscribers(ud, ListName.Split('@')[0] + "@" + DomainName, (QualeLio.HelperClasses.ListTypes)listType);

                    // The output has room for exactly one fewer entry. If the list is empty, the
                    // negative size throws, and the call reports -2.
                    string[] newSubscribers = new string[subscribers.Length - 1];
                    // i counts the entries kept so far and is also the index of the next free slot
                    // in newSubscribers.
                    int i = 0;
                    foreach (string s in subscribers)
                    {
                        if (s.ToLowerInvariant() != Subscriber.ToLowerInvariant())
                        {
                            // Filling the last free slot while another non-matching address still
                            // remains means the target was never seen. For example, removing "c"
                            // from [a, b]: "a" fills the only slot, "b" finds it full, and the
                            // call returns -3 without writing.
                            if (i == newSubscribers.Length)
                            {
                                result.ResultCode = -3;
                                result.Message = "Subscriber is not in this list";
                                result.Result = false;
                                return result;
                            }
                            // Removing "B@x" from [a@x, b@x, c@x]: the new array has two slots,
                            // "a@x" fills slot 0, "b@x" matches and is skipped, "c@x" fills slot
                            // 1, so i ends at 2.
                            newSubscribers[i++] = s;
                        }
                    }
                    // An address listed more than once (in another case) leaves slots unfilled.
                    Array.Resize(ref newSubscribers, i);

                    // The shortened array replaces the stored list of this type; only the list
                    // name is rewritten to DomainName.
                    HelperClasses.RemoteWrapper.SetMailListSubscribers(ud, ListName.Split('@')[0] + "@" + DomainName, newSubscribers, (QualeLio.HelperClasses.ListTypes)listType);
                    result.Message = "Success";
                }
                catch
                {
                    result.ResultCode = -2;
                    result.Message = "Failed to remove the subscriber";
                    result.Result = false;
                }
            }
            else
            {
                // A refused permission here reports a ResultCode of 20.
                result.ResultCode = 20;
                result.Message = "Invalid Permissions.";
                result.Result = false;
            }
            return result;

        }

        /// <summary>
        /// Returns the regular subscribers.
        /// </summary>
        [WebMethod(Description = "Returns the subscribers for the given list")]
        public SubscriberListResult GetSubscriberList(string AuthUserName, string AuthPassword, string DomainName, string ListName)
        {
            // All four getters differ only in the ListTypes value they pass: regular subscribers,
            // digest subscribers, the poster list or the kill list.
            return GetSubscriberListFromList(AuthUserName, AuthPassword, DomainName, ListName, HelperClasses.ListTypes.ListSubscribers);
        }
        /// <summary>
        /// Returns the list of addresses allowed to post.
        /// </summary>
        [WebMethod(Description = "Returns the Poster Whitelist for the given list")]
        public SubscriberListResult GetPosterWhiteList(string AuthUserName, string AuthPassword, string DomainName, string ListName)
        {
            return GetSubscriberListFromList(AuthUserName, AuthPassword, DomainName, ListName, HelperClasses.ListTypes.PosterList);
        }
        /// <summary>
        /// Returns the list of addresses blocked from posting.
        /// </summary>
        [WebMethod(Description = "Returns the Kill List the given list")]
        public SubscriberListResult GetPosterKillList(string AuthUserName, string AuthPassword, string DomainName, string ListName)
        {
            return GetSubscriberListFromList(AuthUserName, AuthPassword, DomainName, ListName, HelperClasses.ListTypes.KillList);
        }
        /// <summary>
        /// Returns the digest subscribers.
        /// </summary>
        [WebMethod(Description = "Returns the digest subscribers for the given list")]
        public SubscriberListResult GetDigestSubscriberList(string AuthUserName, string AuthPassword, string DomainName, string ListName)
        {
            return GetSubscriberListFromList(AuthUserName, AuthPassword, DomainName, ListName, HelperClasses.ListTypes.DigestSubscribers);
        }
        /// <summary>
        /// Shared reader for all four list types. The list name is always resolved within
        /// DomainName.
        /// </summary>
        public SubscriberListResult GetSubscriberListFromList(string AuthUserName, string AuthPassword, string DomainName, string ListName, HelperClasses.ListTypes listType)
        {
            // Subscribers is not set here, so every failure path leaves it null.
            SubscriberListResult result = new SubscriberListResult() { Message = "", ResultCode = 0, Result = true };


            UserData ud = HelperClasses.RemoteWrapper.Login(AuthUserName, AuthPassword, this.Context);
            if (ud == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
            }
            else if (ud == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
            }
            else if (ud.securityFlags.IsSystemAdmin || (ud.securityFlags.IsDomainAdmin && ud.domain.ToLowerInvariant() == DomainName.ToLowerInvariant()))
            {

                try
                {
                    // The array is assigned as returned, and "Success" is set only after it, so a
                    // failed read leaves both Subscribers and the success message unset.
                    result.Subscribers = HelperClasses.RemoteWrapper.GetMailListSubscribers(ud, ListName.Split('@')[0] + "@" + DomainName, (QualeLio.HelperClasses.ListTypes)listType);
                    result.Message = "Success";
                }
                catch
                {
                    result.ResultCode = -2;
                    result.Message = "Failed to get the subscriber list";
                    result.Result = false;
                }
            }
            else
            {
                // A refused permission here reports a ResultCode of 20.
                result.ResultCode = 20;
                result.Message = "Invalid Permissions.";
                result.Result = false;
            }
            return result;

        }
        /// <summary>
        /// Replaces the regular subscriber list.
        /// </summary>
        [WebMethod(Description = "Sets the subscribers for the given list")]
        public GenericResult SetSubscriberList(string AuthUserName, string AuthPassword, string DomainName, string ListName, string[] Subscribers)
        {
            // All four setters differ only in the ListTypes value they pass, so each replaces
            // exactly one of the four stored lists.
            return SetSubscriberListToList(AuthUserName, AuthPassword, DomainName, ListName, Subscribers, HelperClasses.ListTypes.ListSubscribers);
        }
        /// <summary>
        /// Replaces the digest subscriber list.
        /// </summary>
        [WebMethod(Description = "Sets the digest subscribers for the given list")]
        public GenericResult SetDigestSubscriberList(string AuthUserName, string AuthPassword, string DomainName, string ListName, string[] Subscribers)
        {
            return SetSubscriberListToList(AuthUserName, AuthPassword, DomainName, ListName, Subscribers, HelperClasses.ListTypes.DigestSubscribers);
        }
        /// <summary>
        /// Replaces the list of allowed posters.
        /// </summary>
        [WebMethod(Description = "Sets the Poster White List for the given list")]
        public GenericResult SetPosterWhiteList(string AuthUserName, string AuthPassword, string DomainName, string ListName, string[] Subscribers)
        {
            return SetSubscriberListToList(AuthUserName, AuthPassword, DomainName, ListName, Subscribers, HelperClasses.ListTypes.PosterList);
        }
        /// <summary>
        /// Replaces the list of blocked posters.
        /// </summary>
        [WebMethod(Description = "Sets the Kill List for the given list")]
        public GenericResult SetPosterKillList(string AuthUserName, string AuthPassword, string DomainName, string ListName, string[] Subscribers)
        {
            return SetSubscriberListToList(AuthUserName, AuthPassword, DomainName, ListName, Subscribers, HelperClasses.ListTypes.KillList);
        }
        /// <summary>
        /// Replaces the whole list of the chosen type with Subscribers as given. No duplicate or
        /// case checks are made here, unlike AddSubscriberToList.
        /// </summary>
        public GenericResult SetSubscriberListToList(string AuthUserName, string AuthPassword, string DomainName, string ListName, string[] Subscribers, HelperClasses.ListTypes listType)
        {
            // Starts as success; Message becomes "Success" only after the write returns without an
            // exception.
            GenericResult result = new GenericResult() { Message = "", ResultCode = 0, Result = true };


            UserData ud = HelperClasses.RemoteWrapper.Login(AuthUserName, AuthPassword, this.Context);
            if (ud == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
            }
            else if (ud == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
            }
            else if (ud.securityFlags.IsSystemAdmin || (ud.securityFlags.IsDomainAdmin && ud.domain.ToLowerInvariant() == DomainName.ToLowerInvariant()))
            {

                try
                {
                    // Subscribers is forwarded exactly as sent, so repeated or mixed-case
                    // addresses are stored together, and no existing entries are read or kept;
                    // only the list name is rewritten to DomainName.
                    HelperClasses.RemoteWrapper.SetMailListSubscribers(ud, ListName.Split('@')[0] + "@" + DomainName, Subscribers, (QualeLio.HelperClasses.ListTypes)listType);
                    result.Message = "Success";
                }
                catch
                {
                    result.ResultCode = -2;
                    result.Message = "Failed to set the subscriber list";
                    result.Result = false;
                }
            }
            else
            {
                // A refused permission here reports a ResultCode of 20.
                result.ResultCode = 20;
                result.Message = "Invalid Permissions.";
                result.Result = false;
            }
            return result;

        }
    }
}
