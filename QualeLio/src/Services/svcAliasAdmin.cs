/*
 * SOAP web service for managing mail aliases of a domain: create, update, delete, read one or all,
 * and set the catch-all. Each method authenticates the supplied credentials with
 * RemoteWrapper.Login on every call, checks the caller's rights and only then calls the matching
 * RemoteWrapper operation. System admins may act on any domain, domain admins only on their own.
 * Failures are not thrown to the caller; they come back as Result false with a ResultCode and
 * Message, while success leaves Result true, ResultCode 0 and an empty Message.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Web;
using System.Web.Services;
using QualeLio.HelperClasses;
using EvbeDex.ZallaLio.Remoting;

namespace QualeLio.Services
{
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [ToolboxItem(false)]
    public class svcAliasAdmin : System.Web.Services.WebService
    {
        #region Custom Structs
        /// <summary>
        /// Common reply shape. Codes used in this service: -1 login failed, -2 operation failed, -3
        /// domain alias limit reached, -4 name in use or reserved, -20 either too many login
        /// attempts or missing permissions.
        /// </summary>
        public struct GenericResult
        {
            public bool Result;
            public int ResultCode;
            public string Message;
        }
        /// <summary>
        /// Returned by GetAliases; AliasInfos stays null when the call fails.
        /// </summary>
        public struct AliasInfoListResult
        {
            public bool Result;
            public int ResultCode;
            public string Message;
            public AliasInfo[] AliasInfos;
        }
        /// <summary>
        /// Returned by GetAlias; AliasInfo keeps its default, with null fields, when the call
        /// fails.
        /// </summary>
        public struct AliasInfoResult
        {
            public bool Result;
            public int ResultCode;
            public string Message;
            public AliasInfo AliasInfo;
        }

        /// <summary>
        /// Wire form of an alias: its local name and its target addresses, copied from AliasData.
        /// </summary>
        public struct AliasInfo
        {
            public string Name;
            public string[] Addresses;
        }
        #endregion

        [WebMethod(Description = "Creates a new alias and adds it to the specified domain")]
        public GenericResult AddAlias(string AuthUserName, string AuthPassword, string DomainName, string AliasName, string[] Addresses)
        {
            AliasName = AliasName.Split('@')[0];
            GenericResult returnResult = new GenericResult();
            returnResult.Message = "";
            returnResult.ResultCode = 0;
            returnResult.Result = true;

            // Three outcomes are told apart below: null is reported as too many login attempts,
            // UserData.Empty as wrong credentials, anything else is the logged-in user.
            UserData authData = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);

            if (authData == null)
            {
                returnResult.ResultCode = -20;
                returnResult.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                returnResult.Result = false;
            }
            else if (authData == UserData.Empty)
            {
                returnResult.ResultCode = -1;
                returnResult.Message = "Failed to log in.";
                returnResult.Result = false;
            }
            else if (authData.securityFlags.IsSystemAdmin || (authData.securityFlags.IsDomainAdmin && authData.domain.ToLowerInvariant() == DomainName.ToLowerInvariant()))
            {
                try
                {
                    // Convert the array to an array list
                    ArrayList addr = new ArrayList();
                    foreach (string address in Addresses)
                    {
                        if (address.Length > 0 && EvbeDex.Common.Parser.VerifyEmail(address))
                            addr.Add(address);
                    }

                    AliasData data = new AliasData(AliasName, (string[])addr.ToArray(typeof(string)), false);
                    RemoteWrapper.AddAlias(authData, DomainName, data);
                }
                catch (DomainLimitExceededException)
                {
                    returnResult.ResultCode = -3;
                    returnResult.Message = string.Format("Failed to add the alias {0}. The maximum number of aliases for the domain has been reached.", AliasName);
                    returnResult.Result = false;
                }
                catch (NameInUseException)
                {
                    returnResult.ResultCode = -4;
                    returnResult.Message = string.Format("Failed to add the alias {0}. That name is already being used.", AliasName);
                    returnResult.Result = false;
                }
                catch (NameReservedException)
                {
                    returnResult.ResultCode = -4;
                    returnResult.Message = string.Format("Failed to add the alias {0}. That name is reserved for SmarterMail use.", AliasName);
                    returnResult.Result = false;
                }
                catch (Exception)
                {
                    returnResult.ResultCode = -2;
                    returnResult.Message = "Failed to add the alias '" + AliasName + "'";
                    returnResult.Result = false;
                }
            }
            else
            {
                // A logged-in user without rights gets -20, the same code as a throttled login, so
                // clients must read Message to tell them apart.
                returnResult.ResultCode = -20;
                returnResult.Message = "Invalid Permissions.";
                returnResult.Result = false;
            }

            return returnResult;
        }

        [WebMethod(Description = "Sets the specified alias to be the catch-all, or clears the catch-all if a blank alias name is provided.")]
        public GenericResult SetCatchAll(string AuthUserName, string AuthPassword, string DomainName, string AliasName)
        {
            // A null name is treated as blank, and a value such as "@example.com" also becomes ""
            // after the split; an empty name is what the method description uses to clear the
            // catch-all.
            if (AliasName == null)
                AliasName = string.Empty;
            AliasName = AliasName.Split('@')[0];
            
            GenericResult returnResult = new GenericResult();
            returnResult.Message = "";
            returnResult.ResultCode = 0;
            returnResult.Result = true;

            UserData authData = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);

            if (authData == null)
            {
                returnResult.ResultCode = -20;
                returnResult.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                returnResult.Result = false;
            }
            else if (authData == UserData.Empty)
            {
                returnResult.ResultCode = -1;
                returnResult.Message = "Failed to log in.";
                returnResult.Result = false;
            }
            else if (authData.securityFlags.IsSystemAdmin || (authData.securityFlags.IsDomainAdmin && authData.domain.ToLowerInvariant() == DomainName.ToLowerInvariant()))
            {
                try
                {
                    RemoteWrapper.SetCatchAll(authData, DomainName, AliasName);
                }
                catch
                {
                    // Any failure of the remote call, whatever its type, becomes code -2.
                    returnResult.ResultCode = -2;
                    returnResult.Message = "Failed to set the alias '" + AliasName + "' as catch-all.";
                    returnResult.Result = false;
                }
            }
            else
            {
                returnResult.ResultCode = -20;
                returnResult.Message = "Invalid Permissions.";
                returnResult.Result = false;
            }

            return returnResult;
        }
        
        [WebMethod(Description = "Updates the specified alias")]
        public GenericResult UpdateAlias(string AuthUserName, string AuthPassword, string DomainName, string AliasName, string[] Addresses)
        {
            // Same trimming as in AddAlias; the alias is identified by this local part within
            // DomainName.
            AliasName = AliasName.Split('@')[0];
            GenericResult returnResult = new GenericResult();
            returnResult.Message = "";
            returnResult.ResultCode = 0;
            returnResult.Result = true;

            UserData authData = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);

            if (authData == null)
            {
                returnResult.ResultCode = -20;
                returnResult.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                returnResult.Result = false;
            }
            else if (authData == UserData.Empty)
            {
                returnResult.ResultCode = -1;
                returnResult.Message = "Failed to log in.";
                returnResult.Result = false;
            }
            else if (authData.securityFlags.IsSystemAdmin || (authData.securityFlags.IsDomainAdmin && authData.domain.ToLowerInvariant() == DomainName.ToLowerInvariant()))
            {
                try
                {
                    // Convert the array to an array list
                    ArrayList addr = new ArrayList();
                    // The filtered list is what gets sent, so invalid or empty entries are dropped
                    // rather than reported.
                    foreach (string address in Addresses)
                    {
                        if (address.Length > 0 && EvbeDex.Common.Parser.VerifyEmail(address))
                            addr.Add(address);
                    }

                    AliasData data = new AliasData(AliasName, (string[])addr.ToArray(typeof(string)), false);
                    RemoteWrapper.UpdateAlias(authData, DomainName, data);
                }
                catch
                {
                    // Unlike AddAlias, no exception type is singled out here: every failure maps
                    // to -2.
                    returnResult.ResultCode = -2;
                    returnResult.Message = "Failed to update the alias '" + AliasName + "'";
                    returnResult.Result = false;
                }
            }
            else
            {
                returnResult.ResultCode = -20;
                returnResult.Message = "Invalid Permissions.";
                returnResult.Result = false;
            }

            return returnResult;
        }

        [WebMethod(Description = "Deletes the specified alias")]
        public GenericResult DeleteAlias(string AuthUserName, string AuthPassword, string DomainName, string AliasName)
        {
            AliasName = AliasName.Split('@')[0];
            GenericResult returnResult = new GenericResult();
            returnResult.Message = "";
            returnResult.ResultCode = 0;
            returnResult.Result = true;

            UserData authData = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);

            if (authData == null)
            {
                returnResult.ResultCode = -20;
                returnResult.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                returnResult.Result = false;
            }
            else if (authData == UserData.Empty)
            {
                returnResult.ResultCode = -1;
                returnResult.Message = "Failed to log in.";
                returnResult.Result = false;
            }
            else if (authData.securityFlags.IsSystemAdmin || (authData.securityFlags.IsDomainAdmin && authData.domain.ToLowerInvariant() == DomainName.ToLowerInvariant()))
            {
                try
                {
                    RemoteWrapper.DeleteAlias(authData, DomainName, AliasName);
                }
                catch (Exception)
                {
                    returnResult.ResultCode = -2;
                    returnResult.Message = "Failed to delete the alias '" + AliasName + "'";
                    returnResult.Result = false;
                }
            }
            else
            {
                returnResult.ResultCode = -20;
                returnResult.Message = "Invalid Permissions.";
                returnResult.Result = false;
            }

            return returnResult;

        }

        [WebMethod(Description = "Returns the specified alias")]
        public AliasInfoResult GetAlias(string AuthUserName, string AuthPassword, string DomainName, string AliasName)
        {
            AliasName = AliasName.Split('@')[0];
            AliasInfoResult returnResult = new AliasInfoResult();
            returnResult.Message = "";
            returnResult.ResultCode = 0;
            returnResult.Result = true;

            UserData authData = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);

            if (authData == null)
            {
                returnResult.ResultCode = -20;
                returnResult.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                returnResult.Result = false;
            }
            else if (authData == UserData.Empty)
            {
                returnResult.ResultCode = -1;
                returnResult.Message = "Failed to log in.";
                returnResult.Result = false;
            }
            else if (authData.securityFlags.IsSystemAdmin || (authData.securityFlags.IsDomainAdmin && authData.domain.ToLowerInvariant() == DomainName.ToLowerInvariant()))
            {
                try
                {
                    // Name and targets are copied from the returned AliasData into the AliasInfo
                    // struct; if the lookup throws, AliasInfo is left unset and code -2 is
                    // returned.
                    AliasData data = RemoteWrapper.GetAlias(authData, DomainName, AliasName);

                    AliasInfo aliasInfo = new AliasInfo();
                    aliasInfo.Addresses = data.aliasTargetList;
                    aliasInfo.Name = data.name;
                    returnResult.AliasInfo = aliasInfo;
                }
                catch (Exception)
                {
                    returnResult.ResultCode = -2;
                    returnResult.Message = "Failed to retrieve the alias '" + AliasName + "'";
                    returnResult.Result = false;
                }
            }
            else
            {
                returnResult.ResultCode = -20;
                returnResult.Message = "Invalid Permissions.";
                returnResult.Result = false;
            }

            return returnResult;
        }

        [WebMethod(Description = "Returns all aliases that belong to the specified domain")]
        public AliasInfoListResult GetAliases(string AuthUserName, string AuthPassword, string DomainName)
        {
            AliasInfoListResult returnResult = new AliasInfoListResult();
            returnResult.Message = "";
            returnResult.ResultCode = 0;
            returnResult.Result = true;

            UserData authData = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);

            if (authData == null)
            {
                returnResult.ResultCode = -20;
                returnResult.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                returnResult.Result = false;
            }
            else if (authData == UserData.Empty)
            {
                returnResult.ResultCode = -1;
                returnResult.Message = "Failed to log in.";
                returnResult.Result = false;
            }
            else if (authData.securityFlags.IsSystemAdmin || (authData.securityFlags.IsDomainAdmin && authData.domain.ToLowerInvariant() == DomainName.ToLowerInvariant()))
            {
                try
                {
                    // Names are listed first and each alias is then fetched with its own GetAlias
                    // call, so a domain with n aliases costs n + 1 remote calls.
                    string[] aliasNames = RemoteWrapper.ListAliases(authData, DomainName);

                    // The empty case is handled apart because the element type below is taken from
                    // list[0]; an empty domain returns a zero-length array, not null.
                    if (aliasNames.Length > 0)
                    {
                        ArrayList list = new ArrayList();

                        foreach (string name in aliasNames)
                        {
                            AliasData data = RemoteWrapper.GetAlias(authData, DomainName, name);
                            AliasInfo aliasInfo = new AliasInfo();
                            aliasInfo.Addresses = data.aliasTargetList;
                            aliasInfo.Name = data.name;
                            list.Add(aliasInfo);
                        }

                        // list[0] is an AliasInfo, so ToArray builds an AliasInfo[] that the cast
                        // accepts.
                        AliasInfo[] aliasInfoArray = (AliasInfo[])list.ToArray(list[0].GetType());
                        returnResult.AliasInfos = aliasInfoArray;
                    }
                    else
                    {
                        returnResult.AliasInfos = new AliasInfo[0];
                    }

                }
                catch (Exception)
                {
                    // One failing lookup aborts the whole listing: AliasInfos stays null and no
                    // partial list is returned.
                    returnResult.ResultCode = -2;
                    returnResult.Message = "Failed to retrieve the aliases for '" + DomainName + "'";
                    returnResult.Result = false;
                }
            }
            else
            {
                returnResult.ResultCode = -20;
                returnResult.Message = "Invalid Permissions.";
                returnResult.Result = false;
            }

            return returnResult;
        }
    }
}
