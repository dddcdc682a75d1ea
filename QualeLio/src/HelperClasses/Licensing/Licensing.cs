/*
 * Exposes license facts fetched from the server through RemoteServers.GetLicenseInfo, caching some
 * of them in static fields. The enterprise and lite flags are cached as TriState values that start
 * Unknown, and assigning anything to their setters resets them to Unknown so the next read fetches
 * again. ProductLicense builds a License object once and keeps it until ReloadProductLicense runs
 * or CurrentActivationKey is set. Functionality and IsLicenseActivated read through that cached
 * object, while CurrentLicenseKey and CurrentActivationKey call the server on every read.
 */
using System;
using System.Reflection;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.Licensing;

namespace QualeLio.HelperClasses.Licensing
{
    public class Licensing
    {
        public const string FreeKey = "7F1AA3-60508A-8B4926-B57AC5-FC9434-FD2F63";

        private static TriState _IsEnterprise = TriState.Unknown;
        private static TriState _IsLite = TriState.Unknown;
        private static License _instance;

        /// <summary>
        /// Determines if this install has Enterprise functionality, based on the current license
        /// </summary>
        public static bool HasEnterpriseFunctionality
        {
            get
            {
                if (_IsEnterprise == TriState.Unknown)
                {
                    LicenseData lic = RemoteServers.GetLicenseInfo();
                    // Enterprise is false for a Pro functionality type or any lite license, and
                    // true for everything else.
                    if (lic.functionalityType == FunctionalityType.Pro || lic.isLiteVersion)
                        _IsEnterprise = TriState.False;
                    else
                        _IsEnterprise = TriState.True;
                }
                return _IsEnterprise == TriState.True;
            }
            set
            {
                _IsEnterprise = TriState.Unknown;
            }
        }

        /// <summary>
        /// Determines if this install is the Lite version, based on the current license
        /// </summary>
        public static bool IsLiteVersion
        {
            get
            {
                if (_IsLite == TriState.Unknown)
                {
                    LicenseData lic = RemoteServers.GetLicenseInfo();
                    if (lic.isLiteVersion)
                        _IsLite = TriState.True;
                    else
                        _IsLite = TriState.False;
                }
                return _IsLite == TriState.True;
            }
            set
            {
                _IsLite = TriState.Unknown;
            }
        }

        /// <summary>
        /// Determines if this key is a Free key
        /// </summary>
        public static bool IsFreeKey(string key)
        {
            // A key counts as free when it equals FreeKey or the second literal exactly, with no
            // trimming or case folding, or when it is empty.
            return key == Licensing.FreeKey || key == "B443CF-1D8038-DB4408-9AB0DE-00A1A4-B3C63A" || key == "";
        }

        /// <summary>
        /// Reloads the license object
        /// </summary>
        public static void ReloadProductLicense()
        {
            _instance = null;
        }

        /// <summary>
        /// The server's license data as a license object
        /// </summary>
        public static License ProductLicense
        {
            get
            {
                // Several License properties share one source field: both product names come from
                // masterProductName, both versions from masterProductVersion, three user limits
                // from userLicenses, and both site limits from domainLicenses.
                if (_instance == null)
                {
                    LicenseData lic = RemoteServers.GetLicenseInfo();
                    _instance = new License(lic.activationString);
                    _instance.LicenseKey = lic.licenseKey;
                    _instance.MachineName = lic.machineName;
                    _instance.MasterProductName = lic.masterProductName;
                    _instance.ProductName = lic.masterProductName;
                    _instance.MasterVersion = lic.masterProductVersion;
                    _instance.ProductVersion = lic.masterProductVersion;
                    _instance.MaxUsers = lic.userLicenses;
                    _instance.MaxUsersPerServer = lic.userLicenses;
                    _instance.UserLicenses = lic.userLicenses;
                    _instance.MaxSites = lic.domainLicenses;
                    _instance.SiteLicenses = lic.domainLicenses;
                }
                return _instance;
            }
        }

        /// <summary>
        /// The functionality of the license key type. Enterprise / Professional
        /// </summary>
        public static FunctionalityKeyType Functionality
        {
            get
            {
                try
                {
                    // The functionality key is trimmed and compared case-insensitively with "ENT".
                    // Any other value, or any exception such as a null key, yields Professional.
                    string FunctionalityKey = ProductLicense.FunctionalityKey.ToUpperInvariant().Trim();
                    if (FunctionalityKey == "ENT")
                        return FunctionalityKeyType.Enterprise;
                    return FunctionalityKeyType.Professional;
                }
                catch
                {
                    return FunctionalityKeyType.Professional;
                }
            }
        }

        /// <summary>
        /// Determines if the license of this product has been activated
        /// </summary>
        public static bool IsLicenseActivated
        {
            get
            {
                // The checks run in order and the first failure returns false. The current key is
                // fetched from the server for each comparison, and the key comparison ignores
                // case. The master version must equal the first component of the executing
                // assembly's version, so an assembly at 5.x requires "5".
                if (Licensing.FreeKey == Licensing.CurrentLicenseKey)
                    return true;
                if (ProductLicense.LicenseKey.ToLowerInvariant() != Licensing.CurrentLicenseKey.ToLowerInvariant())
                    return false;
                if (!ProductLicense.IsActivated)
                    return false;
                if (ProductLicense.IsTrialKey && ProductLicense.IsExpired)
                    return false;
                if (ProductLicense.MasterProductName.Trim().ToUpperInvariant() != "SMARTERMAIL")
                    return false;
                if (ProductLicense.MasterVersion != Assembly.GetExecutingAssembly().GetName(false).Version.ToString(1))
                    return false;
                return true;
            }
        }

        /// <summary>
        /// Gets/sets the license key for this instance of smartermail
        /// </summary>
        public static string CurrentLicenseKey
        {
            get
            {
                LicenseData lic = RemoteServers.GetLicenseInfo();
                return lic.licenseKey;
            }
            set
            {
                // Setting the key does not clear the cached License, so ProductLicense keeps the
                // old key until ReloadProductLicense is called.
                RemoteServers.SetLicenseKey(value);
            }
        }

        /// <summary>
        /// Gets/sets the activation key for this instance of smartermail
        /// </summary>
        public static string CurrentActivationKey
        {
            get
            {
                LicenseData lic = RemoteServers.GetLicenseInfo();
                return lic.activationString;
            }
            set
            {
                RemoteServers.SetActivationKey(value);
                // Clearing the cached License makes the next ProductLicense read rebuild it from
                // the new activation string.
                _instance = null;
            }
        }
    }
}
