/*
 * Serializable bundle of server-wide spam and virus scanning settings: per-check enable flags for
 * incoming and outgoing mail, weights, one action per spam level, and connection details for
 * external scanners. The three level weights pair with the three level actions, each action
 * starting as "None". Nested objects and arrays are created at construction, so a new instance has
 * no null collections.
 */
namespace EvbeDex.ZallaLio.Remoting {
    using System;
    using System.Collections.Generic;
    
    [Serializable]
    public class SpamSettingsData {
        public bool spamOutgoingBlockingEnabled = false;
        public bool spamSmtpBlockingEnabled = false;
        public bool spamCheckDecludeEnabled = false;
        public bool spamCheckDecludeEnabledOut = false;
        public bool spamCheckSpamAssassinEnabled = false;
        public bool spamCheckSpamAssassinEnabledOut = false;
        public bool spamCheckReverseDnsSmtpEnabled = false;
        public bool spamCheckReverseDnsOutgoingSmtpEnabled = false;
        public bool spamCheckBayesianFilteringEnabled = false;
        public bool spamCheckOutBayesianFilteringEnabled = false;
        /// <summary>
        /// Obsolete with error set to true, so any code that reads or writes it fails to compile,
        /// while the field stays part of the serialized shape.
        /// </summary>
        [Obsolete("Verify Sender is no longer a supported option due to its ineffectiveness", true)]
        public bool spamCheckVerifySenderEnabled = false;
        public int dkMaxMessageSign;
        public bool spamCheckCustomHeaders = false;
        public bool spamCheckOutCustomHeaders = false;
        public bool spamCheckSpamAssassinMultithread = false;
        public bool spamCheckClamDEnabled = false;
        public bool spamCheckClamDRemote = false;
        public bool skipIntraDomainSpamCheck = false;
        public bool useProcFolder = false;
        public bool bounceOutgoingBlocks = false;
        public bool skipSmtpWhiteListedIPSpamCheck = false;

        public int timeOut = 2;
        public int spamOutgoingBlockThreshold = 30;
        public int spamSmtpBlockThreshold = 30;
        public int spamCheckSpamAssassinCheckTimeout = 60000;
        public int spamCheckSpamAssassinFailuresBeforeRestart = 5;
        public bool spamCheckReverseDnsEnabled = true;
        public int spamCheckReverseDnsWeight = 10;
        public int spamCheckBayesianFilteringWeight = 10;

        public bool spamCheckAllowDomainOverride = true;
        public bool spamCheckAllowUserOverride = true;

        /// <summary>
        /// The defaults of 10, 20 and 30 match the recommended low, medium and high weights further
        /// down.
        /// </summary>
        public int spamLevelLowWeight = 10;
        public int spamLevelMedWeight = 20;
        public int spamLevelHighWeight = 30;

        /// <summary>
        /// Each action is parsed from "None" at construction, so creating an instance throws if
        /// ContentFilterActionType has no None member.
        /// </summary>
        public ContentFilterAction2 spamLevelLowAction = new ContentFilterAction2("None", "");
        public ContentFilterAction2 spamLevelMedAction = new ContentFilterAction2("None", "");
        public ContentFilterAction2 spamLevelHighAction = new ContentFilterAction2("None", "");
        
        
        public int spamMaxMBForBayesianStats = 10;

        public int spamProcessBayesianStatsThreshold = 3000;
        public SPF_SettingsData spfSettings = new SPF_SettingsData();
        public DK_SettingsData dkSettings = new DK_SettingsData();

        public int dkMaxMessageVerify = 1;
        // Must be in bits
        public int dkMaxKeySize = 1024;

        /// <summary>
        /// Starts as an empty list, not null.
        /// </summary>
        public List<CustomHeaderRule> customHeadersRules = new List<CustomHeaderRule>();

        #region SpamAssassin Settings
        public int spamCheckDecludeRecommendedWeight_Low = 10;
        public int spamCheckDecludeRecommendedWeight_Medium = 20;
        public int spamCheckDecludeRecommendedWeight_High = 30;
        public int spamCheckSpamAssassinRecommendedWeight_Low = 10;
        public int spamCheckSpamAssassinRecommendedWeight_Medium = 20;
        public int spamCheckSpamAssassinRecommendedWeight_High = 30;

        public int spamCheckSpamAssassinTimeout = 10;
        public int spamCheckSpamAssassinAttempts = 5;
        public int spamCheckSpamAssassinMaxSize = 10;

        /// <summary>
        /// The defaults point at the local host.
        /// </summary>
        public string spamCheckSpamAssassinIP = "127.0.0.1";
        public int spamCheckSpamAssassinPort  = 783;
        /// <summary>
        /// An empty array rather than null, so callers can enumerate it without a check.
        /// </summary>
        public SpamAssassinServer[] SAServers = new SpamAssassinServer[0];
        #endregion

        #region ClamD Settings
        public string spamCheckClamDIP = "127.0.0.1";
        public int spamCheckClamDPort = 3310;
        public int spamCheckClamDTimeout = 10000;
        public int spamCheckClamDFailuresBeforeRestart = 5;
        /// <summary>
        /// Starts at DateTime.MinValue until it is set.
        /// </summary>
        public DateTime spamCheckClamDVirusDefs = DateTime.MinValue;
        #endregion

        /// <summary>
        /// Empty array by default.
        /// </summary>
        public SpamIp4rLookupData[] ip4rLookups = new SpamIp4rLookupData[0];
    }
}
