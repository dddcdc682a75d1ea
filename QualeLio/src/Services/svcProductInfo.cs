/*
 * SOAP web service for licensing: reading the license key, reading the product name and version,
 * setting a new key and activating it online. Every method is limited to system admins: after
 * RemoteWrapper.Login the caller must have IsSystemAdmin, and domain admins get -20 just like a
 * throttled login. License data is read and written through RemoteServers, while activation goes
 * through the Licensing helper class. Replies follow the Result, ResultCode, Message convention,
 * with Result true and code 0 on success.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.Services;
using QualeLio.HelperClasses;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.Common;

using QualeLio.HelperClasses.Licensing;

namespace QualeLio.Services
{
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [ToolboxItem(false)]
    public class svcProductInfo : System.Web.Services.WebService
    {
        #region Custom Structures
        /// <summary>
        /// Reply for SetLicenseKey and ActivateLicenseKey; ActivateLicenseKey may also carry codes
        /// 10 to 18, mapped from the activation answer, while Result stays true.
        /// </summary>
        public struct GenericResult
        {
            public bool Result;
            public int ResultCode;
            public string Message;
        }
        /// <summary>
        /// LicenseKey is filled only on success.
        /// </summary>
        public struct LicenseInfoResult
        {
            public bool Result;
            public int ResultCode;
            public string Message;
            public string LicenseKey;
        }
        /// <summary>
        /// Both product fields stay null if reading the license data fails.
        /// </summary>
        public struct ProductInfoResult
        {
            public bool Result;
            public int ResultCode;
            public string Message;
            public string ProductName;
            public string ProductVersion;
        }
        #endregion

        [WebMethod(Description = "Returns the license key")]
        public LicenseInfoResult GetLicenseInfo(string AuthUserName, string AuthPassword)
        {

            LicenseInfoResult returnResult = new LicenseInfoResult();
            returnResult.Message = "";
            returnResult.ResultCode = 0;
            returnResult.Result = true;

            // The login checks run in the same order in every method: null is reported as too many
            // attempts (-20), UserData.Empty as bad credentials (-1), and only a system admin
            // passes the third check.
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
                returnResult.Message = "Invalid login information";
                returnResult.Result = false;
            }
            else if (!authData.securityFlags.IsSystemAdmin)
            {
                returnResult.ResultCode = -20;
                returnResult.Message = "Invalid Permissions.";
                returnResult.Result = false;
            }
            else
            {
                try
                {
                    // Reads the license data anew on each call and returns only its key; any
                    // exception becomes -2.
                    LicenseData launchData = RemoteServers.GetLicenseInfo();
                    returnResult.LicenseKey = launchData.licenseKey;
                }
                catch (Exception)
                {
                    returnResult.ResultCode = -2;
                    returnResult.Message = "Failed to get license info";
                    returnResult.Result = false;
                }
            }

            return returnResult;
        }

        [WebMethod(Description = "Returns the product name and version")]
        public ProductInfoResult GetProductInfo(string AuthUserName, string AuthPassword)
        {
            ProductInfoResult returnResult = new ProductInfoResult();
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
                returnResult.Message = "Invalid login information";
                returnResult.Result = false;
            }
            else if (!authData.securityFlags.IsSystemAdmin)
            {
                returnResult.ResultCode = -20;
                returnResult.Message = "Invalid Permissions.";
                returnResult.Result = false;
            }
            else
            {
                try
                {
                    LicenseData launchData = RemoteServers.GetLicenseInfo();
                    returnResult.ProductName = launchData.masterProductName;
                    // The version is turned into text by its own ToString, so the format depends
                    // on that type.
                    returnResult.ProductVersion = launchData.masterProductVersion.ToString();
                }
                catch (Exception)
                {
                    returnResult.ResultCode = -2;
                    returnResult.Message = "Failed to get product info";
                    returnResult.Result = false;
                }
            }

            return returnResult;
        }

        [WebMethod(Description = "Sets the product license key")]
        public GenericResult SetLicenseKey(string AuthUserName, string AuthPassword, string Key)
        {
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
                returnResult.Message = "Invalid login information";
                returnResult.Result = false;
            }
            else if (!authData.securityFlags.IsSystemAdmin)
            {
                returnResult.ResultCode = -20;
                returnResult.Message = "Invalid Permissions.";
                returnResult.Result = false;
            }
            else
            {
                try
                {
                    // The key is passed on unchanged; a failure is reported as -3, not the -2 used
                    // by the two readers above.
                    RemoteServers.SetLicenseKey(Key);
                }
                catch (Exception)
                {
                    returnResult.ResultCode = -3;
                    returnResult.Message = "Failed to set license key";
                    returnResult.Result = false;
                }
            }

            return returnResult;

        }

        /// <summary>
        /// Activation takes the key from Licensing.CurrentLicenseKey, not from a parameter, so a
        /// key has to be set before this call; the account email is set on ProductLicense and the
        /// password is handed to Activate.
        /// </summary>
        [WebMethod(Description = "Activates the product with the previously set license key using the specified EvbeDex account credentials")]
        public GenericResult ActivateLicenseKey(string AuthUserName, string AuthPassword, string AccountEmailAddress, string AccountPassword)
        {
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
                returnResult.Message = "Invalid login information";
                returnResult.Result = false;
            }
            else if (!authData.securityFlags.IsSystemAdmin)
            {
                returnResult.ResultCode = -20;
                returnResult.Message = "Invalid Permissions.";
                returnResult.Result = false;
            }
            else
            {
                string result = "";
                // reachedServer becomes true only when every step in the try has returned; if any
                // step throws, the reply is -3 and the mapping below is skipped.
                bool reachedServer = false;
                try
                {
                    HelperClasses.Licensing.Licensing.ProductLicense.CustomerEmail = AccountEmailAddress;
                    HelperClasses.Licensing.Licensing.ProductLicense.LicenseKey = HelperClasses.Licensing.Licensing.CurrentLicenseKey;
                    HelperClasses.Licensing.Licensing.ProductLicense.ProductID = 3;
                    result = HelperClasses.Licensing.Licensing.ProductLicense.Activate("http://www.vendor.example/Billing/Services/Activation.asmx", AccountPassword);
                    // The activation string is copied into CurrentActivationKey only after
                    // Activate has returned without throwing.
                    HelperClasses.Licensing.Licensing.CurrentActivationKey = HelperClasses.Licensing.Licensing.ProductLicense.ActivationString;
                    reachedServer = true;
                }
                catch (Exception)
                {
                    returnResult.ResultCode = -3;
                    returnResult.Message = "Activation failed";
                    returnResult.Result = false;
                }

                // An empty answer counts as success: Result stays true and ResultCode 0. Any other
                // answer is matched after lowercasing, e.g. "No Key" becomes "no key" and gives
                // 14; Result is not changed in this block, so callers must read ResultCode for the
                // outcome.
                if (reachedServer && result.Length > 0)
                {
                    switch (result.ToLowerInvariant())
                    {
                        case "email not sent":
                            returnResult.Message = "A correct email address was not sent to the activation server.  Please verify that you have typed in an email address and that it is the same one used when you ordered the product.";
                            returnResult.ResultCode = 10;
                            break;
                        // Same message as "email not sent" but its own code, 11, so the two cases
                        // remain distinguishable.
                        case "customer not found":
                            returnResult.Message = "A correct email address was not sent to the activation server.  Please verify that you have typed in an email address and that it is the same one used when you ordered the product.";
                            returnResult.ResultCode = 11;
                            break;
                        case "bad boy":
                            returnResult.Message = "The password you specified is invalid for this account.  Please verify that CAPS LOCK is not on.";
                            returnResult.ResultCode = 12;
                            break;
                        case "no key matches":
                            returnResult.Message = "The license key you have entered is invalid.  Please click [cancel] then click [change key] on the licensing screen.";
                            returnResult.ResultCode = 13;
                            break;
                        case "no key":
                            returnResult.Message = "You need to set a license key before activating this product.  Please click [cancel] then click [change key] on the licensing screen.";
                            returnResult.ResultCode = 14;
                            break;
                        case "no activations remaining":
                            returnResult.Message = "You have already activated this product on another machine.  Please send a request to support@vendor.example and we will update your account allowing for another activation.  If you need to activate this product now, please set your machine name to what it was before you changed it and try activating again.";
                            returnResult.ResultCode = 15;
                            break;
                        case "key disabled":
                            returnResult.Message = "This license has been disabled.  Please contact EvbeDex at support@vendor.example.";
                            returnResult.ResultCode = 16;
                            break;
                        case "trial expired":
                            returnResult.Message = "This trial license has expired.  To obtain a trial extension, or to purchase the product, please contact EvbeDex at sales@vendor.example";
                            returnResult.ResultCode = 17;
                            break;
                        // Any answer not listed above falls back to code 18.
                        default:
                            returnResult.Message = "There was a problem with activation.  Please try again in a few minutes.";
                            returnResult.ResultCode = 18;
                            break;
                    }

                    // Appended after every mapped answer, the default included.
                    returnResult.Message += "  If you are having a problem activating this product, please contact EvbeDex Inc at support@vendor.example.";
                }


            }

            return returnResult;

        }
    }
}
