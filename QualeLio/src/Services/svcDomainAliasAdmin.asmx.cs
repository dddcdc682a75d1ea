/*
 * Web service methods that let a caller add, delete or list the aliases of a mail domain. Each
 * method logs in with the supplied credentials on every call through RemoteWrapper.Login, then
 * checks permissions, then calls the matching RemoteWrapper operation. A null login result means
 * too many recent attempts (-20), and UserData.Empty means bad credentials (-1). System admins may
 * act on any domain, and domain admins only on their own, except AddDomainAliasWithoutMxCheck,
 * which requires a system admin. Each result starts as success (true, 0, empty message), and every
 * failing branch overwrites all three fields, so exceptions from the remote calls come back as a
 * negative ResultCode with a Message.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Web.Security;

using EvbeDex.Common;

namespace QualeLio.Services {
    /// <summary>
    /// Summary description for svcDomainAliasAdmin.
    /// </summary>
    [
            WebService(Namespace = "http://tempuri.org/"),
            WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1),
            ToolboxItem(false)]
    public class svcDomainAliasAdmin : System.Web.Services.WebService {
        /// <summary>
        /// Shared reply for the add and delete methods; in this class Result is false exactly when
        /// ResultCode is nonzero, and Message holds the text shown to the caller.
        /// </summary>
        public struct GenericResult {
            public bool Result;
            public int ResultCode;
            public string Message;
        }

        /// <summary>
        /// Reply for GetAliases; DomainAliasNames is set only once the alias list has been fetched,
        /// so it stays null on login or permission failures.
        /// </summary>
        public struct DomainAliasInfoListResult {
            public bool Result;
            public int ResultCode;
            public string Message;
            public string[] DomainAliasNames;
        }

        /// <summary>
        /// Follows the same flow as AddDomainAlias, but only system admins may call it, and it
        /// passes false as the extra fourth argument to RemoteWrapper.AddDomainAlias.
        /// </summary>
        [WebMethod(Description = "Creates a new domain alias and adds it to the specified domain")]
        public GenericResult AddDomainAliasWithoutMxCheck(string AuthUserName, string AuthPassword, string DomainName, string DomainAliasName) {
            // Instantiate the result struct and set the default message and values
            GenericResult Result = new GenericResult();
            Result.Message = "";
            Result.ResultCode = 0;
            Result.Result = true;

            // Attempt to login using the supplied authentication credentials
            // Get the remote server object to allow us to query the server for the data we need
            EvbeDex.ZallaLio.Remoting.UserData UD = QualeLio.HelperClasses.RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            // Login signals two different failures: null for a lockout after repeated attempts and
            // UserData.Empty for rejected credentials, so both must be tested before UD is used.
            if (UD == null)
            {
                Result.ResultCode = -20;
                Result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                Result.Result = false;
            }
            else if (UD == EvbeDex.ZallaLio.Remoting.UserData.Empty)
            {
                Result.ResultCode = -1;
                Result.Message = "Failed to log in.";
                Result.Result = false;
            }
            else if (!Parser.VerifyEmail("bob@" + DomainAliasName))
            {
                Result.ResultCode = -6;
                Result.Message = "Invalid domain alias name.";
                Result.Result = false;
            }
            else
            {
                // Unlike the other methods, domain admins are not allowed here, even for their own
                // domain.
                if (UD.securityFlags.IsSystemAdmin)
                {
                    try
                    {
                        QualeLio.HelperClasses.RemoteWrapper.AddDomainAlias(UD, DomainAliasName, DomainName, false);
                    }
                    catch (EvbeDex.ZallaLio.Remoting.DomainLimitExceededException)
                    {
                        // The limit exception is caught before the general catch, which C#
                        // requires, so it gets its own code instead of falling into the message
                        // matching below.
                        Result.ResultCode = -2;
                        Result.Message = "Domain limit exceeded.";
                        Result.Result = false;
                    }
                    catch (Exception ex)
                    {
                        // Other failures are classified by searching the lower-cased exception
                        // message, with the spaces around " already " included; a message such as
                        // "Domain example.org already exists" gives -3, and a message that matches
                        // both tests also gives -3 because it is checked first.
                        if (ex.Message.ToLowerInvariant().IndexOf(" already ") > -1)
                        {
                            Result.ResultCode = -3;
                            Result.Message = "That domain name is already taken.";
                            Result.Result = false;
                        }
                        else if (ex.Message.ToLowerInvariant().IndexOf("mx record") > -1)
                        {
                            Result.ResultCode = -4;
                            Result.Message = "The MX record for the domain alias you attempted to create does not point to this machine.  You will need to update the MX record in DNS before you can create this domain alias.";
                            Result.Result = false;
                        }
                        else
                        {
                            Result.ResultCode = -5;
                            Result.Message = "Failed to add the domain alias.";
                            Result.Result = false;
                        }
                    }
                }
                else
                {
                    // -20 is reused for a permission failure, the same code as the login lockout,
                    // so callers can tell the two apart only by Message.
                    Result.ResultCode = -20;
                    Result.Message = "Invalid Permissions. Must have system administrator functions to test this function.";
                    Result.Result = false;
                }
            }

            // Return the result struct
            return Result;
        }

        /// <summary>
        /// Same error codes as AddDomainAliasWithoutMxCheck, but domain admins may also add aliases
        /// to their own domain, and the three-argument RemoteWrapper.AddDomainAlias overload is
        /// used.
        /// </summary>
        [WebMethod(Description = "Creates a new domain alias and adds it to the specified domain")]
        public GenericResult AddDomainAlias(string AuthUserName, string AuthPassword, string DomainName, string DomainAliasName) {
            // Instantiate the result struct and set the default message and values
            GenericResult Result = new GenericResult();
            Result.Message = "";
            Result.ResultCode = 0;
            Result.Result = true;

            // Attempt to login using the supplied authentication credentials
            // Get the remote server object to allow us to query the server for the data we need
            EvbeDex.ZallaLio.Remoting.UserData UD = QualeLio.HelperClasses.RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (UD == null)
            {
                Result.ResultCode = -20;
                Result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                Result.Result = false;
            }
            else if (UD == EvbeDex.ZallaLio.Remoting.UserData.Empty)
            {
                Result.ResultCode = -1;
                Result.Message = "Failed to log in.";
                Result.Result = false;
            }
            else if (!Parser.VerifyEmail("bob@" + DomainAliasName))
            {
                Result.ResultCode = -6;
                Result.Message = "Invalid domain alias name.";
                Result.Result = false;
            }
            else
            {
                // Domain names are compared case-insensitively, so a domain admin of "example.org"
                // passes when DomainName is "Example.ORG"; a domain admin of any other domain
                // falls through to -20.
                if (UD.securityFlags.IsSystemAdmin || (UD.securityFlags.IsDomainAdmin && UD.domain.ToLowerInvariant() == DomainName.ToLowerInvariant()))
                {
                    try
                    {
                        // Any exception here is turned into codes -2 to -5 by the catch blocks
                        // below, so the caller always gets a GenericResult back.
                        QualeLio.HelperClasses.RemoteWrapper.AddDomainAlias(UD, DomainAliasName, DomainName);
                    }
                    catch (EvbeDex.ZallaLio.Remoting.DomainLimitExceededException)
                    {
                        Result.ResultCode = -2;
                        Result.Message = "Domain limit exceeded.";
                        Result.Result = false;
                    }
                    catch (Exception ex)
                    {
                        if (ex.Message.ToLowerInvariant().IndexOf(" already ") > -1)
                        {
                            Result.ResultCode = -3;
                            Result.Message = "That domain name is already taken.";
                            Result.Result = false;
                        }
                        else if (ex.Message.ToLowerInvariant().IndexOf("mx record") > -1)
                        {
                            Result.ResultCode = -4;
                            Result.Message = "The MX record for the domain alias you attempted to create does not point to this machine.  You will need to update the MX record in DNS before you can create this domain alias.";
                            Result.Result = false;
                        }
                        else
                        {
                            Result.ResultCode = -5;
                            Result.Message = "Failed to add the domain alias.";
                            Result.Result = false;
                        }
                    }
                }
                else
                {
                    // This permission message is shorter than the one in
                    // AddDomainAliasWithoutMxCheck, but the code is the same -20.
                    Result.ResultCode = -20;
                    Result.Message = "Invalid Permissions.";
                    Result.Result = false;
                }
            }

            // Return the result struct
            return Result;
        }

        /// <summary>
        /// Removes an alias only after confirming that the named domain's alias list contains it.
        /// </summary>
        [WebMethod(Description = "Deletes the specified domain alias")]
        public GenericResult DeleteDomainAlias(string AuthUserName, string AuthPassword, string DomainName, string DomainAliasName) {
            // The alias is trimmed and lower-cased before the comparison below and the delete
            // call, so " Mail.Example.org " is matched and deleted as "mail.example.org";
            // DomainName is not normalized this way.
            DomainAliasName = DomainAliasName.Trim().ToLowerInvariant();

            // Instantiate the result struct and set the default message and values
            GenericResult Result = new GenericResult();
            Result.Message = "";
            Result.ResultCode = 0;
            Result.Result = true;

            // Attempt to login using the supplied authentication credentials
            // Get the remote server object to allow us to query the server for the data we need
            EvbeDex.ZallaLio.Remoting.UserData UD = QualeLio.HelperClasses.RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (UD == null)
            {
                Result.ResultCode = -20;
                Result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                Result.Result = false;
            }
            else if (UD == EvbeDex.ZallaLio.Remoting.UserData.Empty)
            {
                Result.ResultCode = -1;
                Result.Message = "Failed to log in.";
                Result.Result = false;
            }
            else
            {
                // Same rule as AddDomainAlias: a system admin, or a domain admin whose own domain
                // matches DomainName without regard to case.
                if (UD.securityFlags.IsSystemAdmin || (UD.securityFlags.IsDomainAdmin && UD.domain.ToLowerInvariant() == DomainName.ToLowerInvariant()))
                {
                    // Verify that the supplied domain alias name belongs to this domain
                    EvbeDex.ZallaLio.Remoting.DomainAliasData[] da = QualeLio.HelperClasses.RemoteWrapper.GetDomainAliases(UD, DomainName);
                    // RemoteWrapper.DeleteDomainAlias takes only the alias name, so this lookup is
                    // what ties the alias to DomainName and keeps a domain admin to aliases of
                    // their own domain.
                    bool Found = false;
                    foreach (EvbeDex.ZallaLio.Remoting.DomainAliasData d in da)
                    {
                        // Server names are lower-cased here because DomainAliasName was already
                        // lower-cased, so a stored "Mail.Example.Org" matches a request for
                        // "mail.example.org".
                        if (d.Name.ToLowerInvariant() == DomainAliasName)
                        {
                            Found = true;
                            break;
                        }
                    }

                    if (!Found)
                    {
                        // In this method -3 means the alias is not in the domain, not the "already
                        // taken" meaning it has in the add methods.
                        Result.ResultCode = -3;
                        Result.Message = "The specified domain alias was not found in the specified domain.";
                        Result.Result = false;
                    }
                    else
                    {
                        // Attempt to delete the domain alias, test for any errors that occur
                        try
                        {
                            // This runs only after the alias was found in the list fetched for
                            // DomainName.
                            QualeLio.HelperClasses.RemoteWrapper.DeleteDomainAlias(UD, DomainAliasName);
                        }
                        catch (Exception ex)
                        {
                            Result.ResultCode = -2;
                            // The normalized alias name and the exception text are both returned
                            // to the caller, so the caller sees the remote failure reason.
                            Result.Message = "Failed to delete the domain alias '" + DomainAliasName + "' (" + ex.Message + ")";
                            Result.Result = false;
                        }
                    }
                }
                else
                {
                    Result.ResultCode = -20;
                    Result.Message = "Invalid Permissions.";
                    Result.Result = false;
                }
            }

            // Return the result struct
            return Result;
        }

        /// <summary>
        /// Copies just the Name of each DomainAliasData returned for DomainName into a string
        /// array, using the same login and permission rules as the delete method.
        /// </summary>
        [WebMethod(Description = "Returns all domain aliases that belong to the specified domain")]
        public DomainAliasInfoListResult GetAliases(string AuthUserName, string AuthPassword, string DomainName) {
            // Instantiate the result struct and set the default message and values
            DomainAliasInfoListResult Result = new DomainAliasInfoListResult();
            Result.Message = "";
            Result.ResultCode = 0;
            Result.Result = true;

            // Attempt to login using the supplied authentication credentials
            // Get the remote server object to allow us to query the server for the data we need
            EvbeDex.ZallaLio.Remoting.UserData UD = QualeLio.HelperClasses.RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (UD == null)
            {
                Result.ResultCode = -20;
                Result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                Result.Result = false;
            }
            else if (UD == EvbeDex.ZallaLio.Remoting.UserData.Empty)
            {
                Result.ResultCode = -1;
                Result.Message = "Failed to log in.";
                Result.Result = false;
            }
            else
            {
                if (UD.securityFlags.IsSystemAdmin || (UD.securityFlags.IsDomainAdmin && UD.domain.ToLowerInvariant() == DomainName.ToLowerInvariant()))
                {
                    // Attempt to retrieve the list of domain aliases, test for any errors that occur
                    try
                    {
                        // The fetch happens inside the try, so a remote failure here becomes code
                        // -2 and no array is assigned.
                        EvbeDex.ZallaLio.Remoting.DomainAliasData[] daList = QualeLio.HelperClasses.RemoteWrapper.GetDomainAliases(UD, DomainName);
                        // The array is sized to the fetched list, so a domain with no aliases
                        // returns an empty array with Result true rather than a null array.
                        Result.DomainAliasNames = new string[daList.Length];
                        for (int i = 0; i < daList.Length; i++)
                        {
                            // Save the domain alias name.
                            Result.DomainAliasNames[i] = daList[i].Name;
                        }
                    }
                    catch
                    {
                        // On failure, exit with an error message.
                        Result.ResultCode = -2;
                        // The catch has no exception variable, so unlike DeleteDomainAlias the
                        // reason for the failure is not passed back; only the domain name appears
                        // in the message.
                        Result.Message = "Failed to retrieve the domain aliases for '" + DomainName + "'";
                        Result.Result = false;
                    }
                }
                else
                {
                    // A caller without rights to this domain gets -20 and DomainAliasNames stays
                    // null.
                    Result.ResultCode = -20;
                    Result.Message = "Invalid Permissions.";
                    Result.Result = false;
                }
            }

            // Return the result struct
            return Result;
        }
    }
}
